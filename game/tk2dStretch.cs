/*
 * Scales an object evenly so its rendered bounds cover the whole tk2d screen. For ten ticks 0.05 s
 * apart, it rescales whenever the screen width differs from the last value measured.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class tk2dStretch : MonoBehaviour {

	public tk2dCamera cam;
	float sizeX;

	private void Start () {    
        StartCoroutine(CoStretchScale());
    }

	IEnumerator CoStretchScale () {
        for (int i = 0; i < 10; i++) {
            if (this.sizeX != cam.ScreenExtents.width) {
                this.StretchScale ();
                this.sizeX = cam.ScreenExtents.width;
            }
            
            yield return new WaitForSeconds (0.05f);
        }
    }
	
	public void StretchScale () {
		// Scale is reset to 1 first, so the bounds measure the unscaled object and repeated calls
		// don't compound.
		this.gameObject.transform.localScale = Vector3.one;

		Bounds bound = this.GetRenderBound (this.gameObject);
		Rect screenSize = cam.ScreenExtents;

		float ratioBound = bound.size.x / bound.size.y;
		float ratioScreen = screenSize.width / screenSize.height;

		// The side that fits more tightly decides the scale. A 4x2 image (ratio 2) on a 3x2 screen
		// (ratio 1.5) scales by height (2/2 = 1), so its width of 4 still covers the width of 3.
		if (ratioBound > ratioScreen) {
            this.transform.localScale = this.transform.localScale * (screenSize.height / bound.size.y);
        } else {
            this.transform.localScale = this.transform.localScale * (screenSize.width / bound.size.x);
        }
	}

	private Bounds GetRenderBound(GameObject go) {
		// Bounds start at the object's position with zero size, so that point is always inside the
		// result, even with no renderers.
		Bounds bounds = new Bounds (go.transform.position, Vector3.zero);
		
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();

		foreach (Renderer r in renderers) {
			bounds.Encapsulate(r.bounds);
		}

		return bounds;
	} 
}
