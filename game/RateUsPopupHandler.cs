/*
 * Rating prompt that returns a string result: Send closes the popup with "RATE", and escape and
 * NoThanks close it with "CANCEL". The having-fun popup opens the store only on "RATE".
 */
using UnityEngine;

public class RateUsPopupHandler : MonoBehaviour, IPopupWnd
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
        Scene.ClosePopup("RateUsPopup", "CANCEL");
    }

    // button actions
    void OnClickSend()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("RateUsPopup", "RATE");
    }

    void OnClickNoThanks()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("RateUsPopup", "CANCEL");
    }
}
