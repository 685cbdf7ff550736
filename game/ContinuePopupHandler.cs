/*
 * Runs a timed continue offer. On entry it shows the passed score, starts the ticking sound, and
 * starts a ten-second coroutine that closes the popup with false, so the offer lapses unless the
 * player answers first. OnLeavePopup stops the ticking sound however the popup closes. PlayOn
 * closes the popup with true; escape and NoThanks close it with false.
 */
using System.Collections;
using UnityEngine;

public class ContinuePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    [SerializeField]
    GameObject nothanks;

    [SerializeField]
    tk2dTextMesh score;

  
    [SerializeField]
    Renderer progress;
    int progressIndex = 0;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        // The parameter must be a boxed int; any other type throws here.
        var score = (int)param;
        if (BMSoundHelper.EnableSFX)
        {
            BMSound.Instance.Play("ticking_timer", 0.4f);
        }
        Init(score);
        StartCoroutine("CoTimer");  
            
            DWATTHelper.logEvent("VideoAds", new object[]{"Show","Continue"});
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Stop("ticking_timer");
    }

    void OnEscape()
    {
        Scene.ClosePopup("ContinuePopup", false);
            
            DWATTHelper.logEvent("VideoAds", new object[]{"Hide","Continue"});
    }

    void Init(int _score)
    {
        score.text = string.Format("{0}", _score);

        nothanks.SetActive(true);

        // The 10f span passed here matches the ten-second wait in CoTimer, so the progress
        // animation runs for the life of the offer.
        this.progress.GetComponent<AngleAnimation>().Do(this.progress, 0f, 100f, 10f);
    }

    IEnumerator CoTimer()
    {
        // When the wait ends the popup closes with false, the same result as declining.
        yield return new WaitForSeconds(10f);
        Scene.ClosePopup("ContinuePopup", false);
    }

    // button actions
    void OnClickPlayOn()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("ContinuePopup", true);
    }

    void OnClickNoThanks()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("ContinuePopup", false);
            DWATTHelper.logEvent("VideoAds", new object[]{"Hide","Continue"});
    }
}
