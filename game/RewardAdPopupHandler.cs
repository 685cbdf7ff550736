/*
 * Asks whether to watch a rewarded ad and returns a bool: Watch closes the popup with true, while
 * NoThanks and escape close it with false. Showing the ad is left to whoever opened the popup.
 */
using UnityEngine;

public class RewardAdPopupHandler : MonoBehaviour, IPopupWnd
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
        Scene.ClosePopup("RewardAdPopup", false);
    }

    // button actions
    void OnClickNoThanks()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("RewardAdPopup", false);
    }

    void OnClickWatch()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("RewardAdPopup", true);
    }
}
