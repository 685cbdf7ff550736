/*
 * Feedback prompt that reports the player's choice as a string result. Send closes the popup with
 * "CRM", while escape and NoThanks close it with "CANCEL". The having-fun popup sends feedback
 * only on "CRM".
 */
using UnityEngine;

public class GiveUsFeedbackPopupHandler : MonoBehaviour, IPopupWnd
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
        Scene.ClosePopup("GiveUsFeedbackPopup", "CANCEL");
    }

    // button actions
    void OnClickSend()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("GiveUsFeedbackPopup", "CRM");
    }

    void OnClickNoThanks()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("GiveUsFeedbackPopup", "CANCEL");
    }
}
