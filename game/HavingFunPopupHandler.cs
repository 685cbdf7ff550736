/*
 * Asks whether the player is having fun and sends each answer to a follow-up popup: NoReally opens
 * the feedback popup, and Yes opens the rate popup. Each follow-up's callback acts on its result
 * and then closes this popup, so this popup stays open underneath until the follow-up is
 * dismissed.
 */
using UnityEngine;
using System;

public class HavingFunPopupHandler : MonoBehaviour, IPopupWnd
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
        Scene.ClosePopup("HavingFunPopup", "CANCEL");
    }

    // button actions
    void OnClickNoReally()
    {
        BMSoundHelper.Play("button");

        Scene.ShowPopup("GiveUsFeedbackPopup", String.Empty, (result) =>
        {
            if (result == (object)"CRM")
            {
                BMCommon.Share.SendFeedback();
            }
            // This popup closes whatever the feedback popup returned.
            Scene.ClosePopup("HavingFunPopup");
        });
    }

    void OnClickYes()
    {
        BMSoundHelper.Play("button");

        Scene.ShowPopup("RateUsPopup", String.Empty, (result) =>
        {
            // Only the "RATE" result opens the store and writes the saved counter; "CANCEL" just
            // closes both popups.
            if (result == (object)"RATE")
            {
                PriveLio.Store.UncleBill.OpenStore();
                PlayerPrefs.SetInt("HAVINGFUN_SHOW_COUNT", 3);
                PlayerPrefs.Save();
            }
            Scene.ClosePopup("HavingFunPopup");
        });
    }

}
