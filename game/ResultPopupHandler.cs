/*
 * End-of-game result screen. The entry parameter is an object array: index 0 is the score counted
 * up on the current label, index 1 is the value shown as the high score, and index 2 is a flag
 * that flashes a dark background fading out over half a second. The retry button stays hidden for
 * COUNT_ANIMATION_SEC, the length of the score count, then appears with a wobble. Retry and escape
 * both close the popup with "RETRY". Sharing and the ad-free purchase follow the same steps as the
 * pause menu.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class ResultPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    [SerializeField]
    tk2dTextMesh currentScoreLabel;
    [SerializeField]
    tk2dTextMesh highScoreLabel;

    [SerializeField]
    GameObject retryButton;
    [SerializeField]
    RenderTextureCamera renderTextureCamera;

    [SerializeField]
    private tk2dSlicedSprite bg;

    /// <summary>
    /// Used both as the count-up duration and as the delay before retry appears, so the two finish
    /// together.
    /// </summary>
    private const float COUNT_ANIMATION_SEC = 1.4f;

    private void Update()
    {
    }

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("score");
        UpdateData(param);
        StartCoroutine(coMakeADInterstitialTime());
        StartCoroutine(coShowCountAnimation(param));
    }

    public void OnLeavePopup()
    {
    }

    void OnEscape()
    {
        Scene.ClosePopup("ResultPopup", "RETRY");
    }

    // button actions
    void OnClickRetry()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("ResultPopup", "RETRY");
    }

    void OnClickRate()
    {
        BMSoundHelper.Play("button");
        PriveLio.Store.UncleBill.OpenStore();
    }

    void OnClickShare()
    {
        BMSoundHelper.Play("button");

        renderTextureCamera.gameObject.SetActive(true);

        Texture2D texture2d = renderTextureCamera.BuildTexture2D();
        if (null == texture2d)
        {            
            Debug.Log("Fail to Build Texture2D");
        }
        else
            BMCommon.BMTool.ConvertToNonTransparent(texture2d);

        string subject = "Block Puzzle!";
        string body = string.Empty;
        if (PriveLio.Context.UncleBill.storeType == PlatformContext.StoreType.GoogleStore)
            body = "https://play.google.com/store/apps/details?id=com.privelio.go.blockpuzzlejewelhexamaster";
        else
            body = "amzn://apps/android?p=com.privelio.go.blockpuzzlejewelhexamaster";
        // The shared score is read back from the high-score label after removing a "Best  "
        // prefix. UpdateData writes only the number, so in that case the text is used as it is.
        string score = highScoreLabel.text.Replace("Best  ", string.Empty);
        body = string.Format("I scored {0} points with Block Puzzle : Jewel Star! Can you beat this? Join this game and score high! #BlockPuzzle {1}", score, body);

        PriveLio.NativeInterface.ShowShare(subject, body, texture2d, null);

        renderTextureCamera.gameObject.SetActive(false);

    }
        
    void OnClickAdFree()
    {
        BMSoundHelper.Play("button");

        var shop = PriveLio.Context.UncleBill.GetShopItemByID("adfree");
        PriveLio.Diagnostics.Debugger.Assert(shop != null);
        Scene.Lock("Loading...");
        PriveLio.Store.UncleBill.AskForBuy(shop.GetPriceID(), shop.consumable, (success) =>
        {
            Scene.Unlock();
            if (success)
            {
				// Unlike the pause menu, no store items UI is updated after a successful purchase.
				PriveLio.Context.AdManager.Stop();
                PriveLio.Wallet.Gain(shop.id, shop.rewards[0].count, null);
                PriveLio.Wallet.Save();
            }
        });
    }

    void OnClickHelp()
    {
        BMSoundHelper.Play("button");
        BMCommon.Share.SendFeedback();
    }

    // members
    void UpdateData(object _param)
    {
        // The casts below throw unless the parameter is an object array whose index 1 holds a
        // boxed int and index 2 a boxed bool.
        PriveLio.Diagnostics.Debugger.Assert(_param != null, "UpdateData : parameter _param is null");

        object[] param = (object[])_param;
        highScoreLabel.text = string.Format("{0}", (int)param[1]);

        if ((bool)param[2])
        {
            // Starts at alpha 200 of 255 and tweens the same color down to alpha 0, then hides the
            // object when the tween completes.
            bg.color = new Color32(0x11, 0x01, 0x01, 200);
            bg.gameObject.SetActive(true);

            Color color = new Color32(0x11, 0x01, 0x01, 0);
            TweenParms tp = new TweenParms()
                .Prop("color", color)
                .Ease(EaseType.Linear)
                .OnComplete(() => { bg.gameObject.SetActive(false); });
            
            HOTween.To(bg, 0.5f, tp);
        }
    }

    IEnumerator coMakeADInterstitialTime()
    {
        // Hidden first so retry cannot be pressed while the score is still counting up.
        retryButton.SetActive(false);
        
        yield return new WaitForSeconds(COUNT_ANIMATION_SEC);
        
        retryButton.SetActive(true);
        AnimateRetryButton();
    }

    private void AnimateRetryButton()
    {
        // Resetting the rotation first makes the wobble always start from rest.
        retryButton.transform.localRotation = Quaternion.identity;

        // Two steps play in order: a 0.3-second EaseOutQuad turn toward a 5-unit rotation about
        // the forward axis, then a 0.5-second elastic return to identity.
        var sequence = new Sequence(new SequenceParms().IntId(retryButton.transform.GetInstanceID()));
        var tp = new TweenParms()
            .Prop("localRotation", Vector3.forward * 5f)
            .Ease(EaseType.EaseOutQuad);
        sequence.Append(HOTween.To(retryButton.transform, 0.3f, tp));

        tp = new TweenParms()
            .Prop("localRotation", Quaternion.identity)
            .Ease(EaseType.EaseOutElastic);
        sequence.Append(HOTween.To(retryButton.transform, 0.5f, tp));

        sequence.Play();
    }

    IEnumerator coShowCountAnimation(object _param)
    {
        object[] param = (object[])_param;

        // The label is set to "0" and the animation reset before counting, so each showing counts
        // up from zero.
        currentScoreLabel.text = "0";

        var ca = currentScoreLabel.GetComponent<CountAnimation>();
        ca.Reset();
        yield return StartCoroutine(ca.Do((int)param[0], COUNT_ANIMATION_SEC).WaitForCompletion());
    }
}
