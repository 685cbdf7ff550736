/*
 * Static helpers for the UI and the store. They convert the banner height to world units, run fade
 * and bounce tweens, and restore or buy purchases. After a successful purchase or a non-null
 * restore they grant rewards, save the wallet, stop ads and mark the banner inactive. Store calls
 * lock the scene until their callback arrives.
 */
using System;
using UnityEngine;
using PriveLio;
using PriveLio.Store;
using PriveLio.Diagnostics;

public class CommonFunc : MonoBehaviour
{
	static Action<string[]> agh;
	public static float BannerHeightInWorld(tk2dCamera tk2dCam)
	{
		return BannerHeightInWorld(tk2dCam.ScreenCamera);
	}

	/// <summary>
	/// Gets the banner height in world.
	/// </summary>
	public static float BannerHeightInWorld(Camera cam)
	{
		float bannerHeightInPixel = 0;
		float bannerHeightInWorld = 0;
		if (BannerAnchor.BannerActive) {
			bannerHeightInPixel = AdManager.GetBannerHeightInPixel ();
			bannerHeightInWorld = BMCommon.BMTool.ConvertPixelToWorldLength(cam, bannerHeightInPixel);
		}
		return bannerHeightInWorld;
	}

	public static Holoville.HOTween.Tweener FadeInBackground(tk2dSlicedSprite bg, float duration, float toAlpha = 1f)
	{
		Debugger.Assert(bg != null);
		// Alpha is forced to 0 with RGB unchanged, so the tween always runs from fully transparent
		// to toAlpha.
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0f);
			return Holoville.HOTween.HOTween.To(bg, duration,
				new Holoville.HOTween.TweenParms().Prop("color", new Color(bg.color.r, bg.color.g, bg.color.b, toAlpha)));
	}

	public static Holoville.HOTween.Tweener FadeOut(GameObject go, float duration, float toAlpha = 0f)
	{
		Debugger.Assert(go != null);
		object obj = CommonFunc.FindColoredObject(go);
		if(obj != null) {
			// Finishing earlier tweens on the same target stops them from fighting this fade over
			// the colour.
			Holoville.HOTween.HOTween.Complete(obj);
			Color color = obj.GetPropValue<Color>("color");
			// The fade always starts from fully opaque, whatever the current alpha is.
			color.a = 1f;
			obj.SetPropValue<Color>("color", color);
			color.a = toAlpha;
			Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("color", color);
			return Holoville.HOTween.HOTween.To(obj, duration, parms);
		}
		return null;
	}

	/// <summary>
	/// Needs a Renderer with a shared material. It prefers a tk2d sprite, then a tk2d text mesh,
	/// then any material with a _Color property. Reading .material gives that renderer its own
	/// material instance.
	/// </summary>
	public static object FindColoredObject(GameObject go)
	{
		if(go.GetComponent<Renderer>() == null) {
			return null;
		}
		if(go.GetComponent<Renderer>().sharedMaterial == null) {
			return null;
		}
		//check sprite
		tk2dBaseSprite sp = go.GetComponent<tk2dBaseSprite>();
		if(sp != null)
			return sp;

		//check text label
		tk2dTextMesh label = go.GetComponent<tk2dTextMesh>();
		if(label != null)
			return label;

		//check any other meshes
		if(go.GetComponent<Renderer>().sharedMaterial.HasProperty("_Color"))
			return go.GetComponent<Renderer>().material;

		return null;
	}
	
    public static Holoville.HOTween.Tweener BounceAnimation(Transform target, float duration, float scaleValue)
    {
        Debugger.Assert(target != null);

        Vector3 to = new Vector3(scaleValue, scaleValue, 1f);
        if (!target.gameObject.activeSelf)
        {
            target.gameObject.SetActive(true);
        }
        // Starts at 80% of the target, so a scaleValue of 2 begins at 1.6 and springs elastically
        // to 2.
        target.localScale = new Vector3(scaleValue*0.8f, scaleValue*0.8f, 1f);
        Holoville.HOTween.TweenParms p = new Holoville.HOTween.TweenParms();
        p.Prop("localScale", to);
        p.Ease(Holoville.HOTween.EaseType.EaseOutElastic, 1.5f);
        return Holoville.HOTween.HOTween.To(target, duration, p);
	}

	public static void RestorePurchase()
	{
		Scene.Lock ("Loading...");
        UncleBill.RestoreAllPurchases(delegate(string[] items)
		{
			Scene.Unlock ();
			if(items != null) {
				foreach (string name in items){
					ShopItem shopItem = Context.UncleBill.GetShopItemByID(name);
					// Unknown IDs and consumable items are skipped, so only non-consumable rewards
					// are granted again.
					if(shopItem == null || shopItem.consumable == true)
						continue;

					//restore rewards
					foreach(ShopItem.Package pack in shopItem.rewards) {
						Wallet.Gain(pack.itemId, pack.count, "restore");
						Wallet.Save ();
					}
				}

				// Ads stop whenever the item list is non-null, even when it is empty.
				Context.AdManager.Stop();
				if(BannerAnchor.BannerActive)
				{
					BannerAnchor.BannerActive = false;
				}
			}

        });
    }

    public static void RemoveAd(System.Action<bool> callback = null)
    {
        ShopItem shopItem = Context.UncleBill.GetShopItemByID("adfree");
        Debugger.Assert(shopItem != null);

		Scene.Lock ("Loading...");
        UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, delegate(bool success)
		{
			Scene.Unlock ();
            if (success)
            {
                Context.AdManager.Stop();
				if(BannerAnchor.BannerActive)
				{
					BannerAnchor.BannerActive = false;
				}

				//award
                foreach (ShopItem.Package pack in shopItem.rewards)
                {
                    Wallet.Gain(pack.itemId, pack.count, "iap");
					Wallet.Save ();
                }
			}

			// The callback runs on both success and failure, after the screen is unlocked.
			if (callback != null) {
				callback (success);
			}
		});
    }

    public static void ShowIndicator()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();
    }

    public static void HideIndicator()
    {
        Handheld.StopActivityIndicator();
    }
}
