/*
 * Pause menu with sound and notice settings, sharing, purchases and restart. On entry it sets the
 * three toggles from the stored settings, shows the bundle version, and shows the privacy notice
 * label only when the EU check returns true. The toggle handlers write the settings back, using
 * the same PlayerPrefs key and default that entry reads. Restart goes through the static OnRestart
 * action. Resume, restart and escape all close the popup, and the play scene's callback then sets
 * the game back to PLAY.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class PausePopupHandler : MonoBehaviour, IPopupWnd
{

    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;
    [SerializeField]
    RenderTextureCamera renderTextureCamera;

    public tk2dUIToggleButton bgmToggle;
    public tk2dUIToggleButton sfxToggle;
    public tk2dUIToggleButton noticeToggle;

    public TextMesh version;
    public TextMesh privacyNotice;

    Tweener bounceAnimation;
    int achievedCount = 0;

    /// <summary>
    /// Static, so every instance shares it and it lasts between openings. When it is null, restart
    /// only closes the popup.
    /// </summary>
    public static Action OnRestart;
    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        UpdateUI();

        //setting
        bgmToggle.IsOn = BMSoundHelper.EnableBGM;
        sfxToggle.IsOn = BMSoundHelper.EnableSFX;
        // A missing key defaults to 1, so notices count as enabled until the player turns them
        // off.
        noticeToggle.IsOn = PlayerPrefs.GetInt("Setting.enableNotice", 1) != 0;

        this.version.text = string.Format("v{0}", PriveLio.NativeInterface.GetBundleVersion());
    }

    public void OnLeavePopup()
    {
    }

    void OnEscape()
    {
        Scene.ClosePopup("PausePopup");
    }

    void UpdateUI()
    {
        privacyNotice.gameObject.SetActive(BMGDPR.IsEU());
    }

    void UpdateStoreItemsUI()
    {
        var hasNoads = false;

        hasNoads = PriveLio.Wallet.GetItemCount ("adfree") > 0;
    }
    #region Toggle
    void OnToggleBGM(tk2dUIToggleButton button)
    {
        BMSoundHelper.Play("button");
        BMSoundHelper.EnableBGM = button.IsOn;

        // Turning music on starts the "bgm" track again; turning it off only clears the flag here.
        if (button.IsOn)
        {
            BMSoundHelper.PlayBGM("bgm", 0);
        }
    }

    void OnToggleSFX(tk2dUIToggleButton button)
    {
        BMSoundHelper.Play("button");
        BMSoundHelper.EnableSFX = button.IsOn;
    }

    void OnToggleNotice(tk2dUIToggleButton button)
    {
        BMSoundHelper.Play("button");
        PlayerPrefs.SetInt("Setting.enableNotice", button.IsOn ? 1 : 0);
        PlayerPrefs.Save();
    }
    #endregion

    #region Buttons

    void OnClickShare()
    {
        BMSoundHelper.Play("button");

        // The render-texture camera is enabled only while the screenshot is built, and it is
        // turned off again at the end of the method.
        renderTextureCamera.gameObject.SetActive(true);

        Texture2D texture2d = renderTextureCamera.BuildTexture2D();
        // When no texture can be built, the share still goes ahead and passes a null image.
        if (null == texture2d)
        {
            Debug.Log("Fail to Build Texture2D");
        }
        else
            BMCommon.BMTool.ConvertToNonTransparent(texture2d);

        string subject = "Block Puzzle!";
        string body = string.Empty;
        // The link added to the message depends on the store type; every store type other than
        // GoogleStore gets the alternative link.
        if (PriveLio.Context.UncleBill.storeType == PlatformContext.StoreType.GoogleStore)
            body = "https://play.google.com/store/apps/details?id=com.privelio.go.blockpuzzlejewelhexamaster";
        else
            body = "amzn://apps/android?p=com.privelio.go.blockpuzzlejewelhexamaster";
        
        // The shared score is the stored best score, not the score of the game in progress.
        body = string.Format("I scored {0} points with Block Puzzle : Jewel Star! Can you beat this? Join this game and score high! #BlockPuzzle {1}", DataContainer<Data.Root>.Data.gameData.record.bestScore, body);
        
        PriveLio.NativeInterface.ShowShare(subject, body, texture2d, null);

        renderTextureCamera.gameObject.SetActive(false);
    }

    void OnClickHelp()
    {
        BMSoundHelper.Play("button");
        BMCommon.Share.SendFeedback();
    }

    void OnClickAdFree()
    {		
        BMSoundHelper.Play("button");
        
        var shop = PriveLio.Context.UncleBill.GetShopItemByID("adfree");
        PriveLio.Diagnostics.Debugger.Assert(shop != null);
        // The scene stays locked until the purchase callback runs, which unlocks it whether or not
        // the purchase succeeded.
        Scene.Lock("Loading...");
        PriveLio.Store.UncleBill.AskForBuy(shop.GetPriceID(), shop.consumable, (success) =>
        {
            Scene.Unlock();
            if (success)
            {
				PriveLio.Context.AdManager.Stop();
                // Only the first reward package's count is credited, under the shop item's own id.
                PriveLio.Wallet.Gain(shop.id, shop.rewards[0].count, null);
                PriveLio.Wallet.Save();
                this.UpdateStoreItemsUI();
            }
        });

    }

    void OnClickRestore()
    {
        BMSoundHelper.Play("button");

        Scene.Lock("Loading...");
        PriveLio.Store.UncleBill.RestoreAllPurchases((items) =>
        {
            Scene.Unlock();
            // A null list restores nothing. Unknown ids and consumable items are skipped, so only
            // rewards from non-consumable purchases are granted again.
            if (items != null)
            {
                foreach (string item in items)
                {
                    var si = PriveLio.Context.UncleBill.GetShopItemByID(item);
                    if (si == null || si.consumable) continue;
                    foreach (PriveLio.ShopItem.Package package in si.rewards)
                    {
                        PriveLio.Wallet.Gain(package.itemId, package.count, "restore");
                        // The wallet is saved after each package, not once at the end.
                        PriveLio.Wallet.Save();
                    }
                }
            }
        });
    }

    void OnClickResume()
    {
        BMSoundHelper.Play("button");
        
        Scene.ClosePopup("PausePopup");
    }

    void OnClickRestart()
    {
        BMSoundHelper.Play("button");
        // The stage-end event is logged only when a restart handler is assigned.
        if (null != OnRestart)
        {
            // play log : 재시작
            DWATTHelper.endStageEvent(true);
            OnRestart();
        }
        
        Scene.ClosePopup("PausePopup");
    }

    void OnClickPrivacyNotice()
    {
        BMCommon.Share.ShowPrivacyPolicyNotice();
    }
        
    #endregion
  
}
