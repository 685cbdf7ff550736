/*
 * Simple warning popup that can only be closed: OK and escape both close it with no result, and
 * entering or leaving does nothing.
 */
using UnityEngine;

public class WarningPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }

    void OnEscape()
    {
        Scene.ClosePopup("WarningPopup");
    }

    // button actions
    void OnClickOK()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("WarningPopup");
    }
}
