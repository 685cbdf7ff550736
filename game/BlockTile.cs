/*
 * Drives one tile of a block: a tk2d sprite for image and colour, a drop shadow that tweens in and
 * out, and a shine particle object. Abandon returns the tile to BMPool. Init should run before the
 * shadow is shown, because it sets the offset that ActiveDropShadow moves the shadow to; without
 * it that offset stays at zero.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BlockTile : BMRecycler
{

	#region SerializeField
	[SerializeField]
    private tk2dSprite tile;
	
	[SerializeField]
	private tk2dSprite dropShadow;

    [SerializeField]
    private ParticleSystem blockShine;
    #endregion

	#region variable
    Vector3 shadowPosition;
	#endregion

    #region property
    public bool HasStar { get; set; }
    #endregion

    #region Public Method
    public void Init() {

        // The shine starts hidden; AnimateBlockShine and StopBlockShine only toggle its
        // GameObject.
        blockShine.gameObject.SetActive(false);

        shadowPosition = new Vector3(0.10f, -0.2f, 0.1f);
	}
    
	/// <summary>
    /// 블록 타일을 반환하는 메서드
    /// </summary>
	public void Abandon() {
		BMPool.Abandon(gameObject);
	}
	
	/// <summary>
	/// 이미지 설정 메서드
	/// </summary>
	public void SetSprite(string spriteName) {
		tile.SetSprite(spriteName);
	}
	
	// 컬러 설정 메서드
	public void SetColor(Color color) {
		tile.color = color;
    }

    // 드롭섀도우 활성화 설정..
    public void ActiveDropShadow( bool active ) {
		if ( active ) {
			// A hide tween still running would slide the shadow back and disable it.
			HOTween.Kill( dropShadow.transform );
			dropShadow.transform.localPosition = this.shadowPosition;
			dropShadow.gameObject.SetActive( true );
		} else {
			// Hiding slides the shadow back under the tile over 0.2 s and disables it only when
			// that tween completes.
			TweenParms moveTweenParms = new TweenParms().Prop( "localPosition", new Vector3( 0f, 0f, 0.1f) ).Ease(EaseType.EaseOutQuart).OnComplete(
			delegate() {
				dropShadow.gameObject.SetActive( false );
			});
			
			HOTween.To( dropShadow.transform, 0.2f, moveTweenParms );
		}
	}
    
	public void AnimateScale(float scale) {
		// The tween ID is the parent's instance ID, so all tiles under one parent share a single
		// ID.
		TweenParms scaleTweenParms = new TweenParms().Prop("localScale", Vector3.one * scale).IntId(transform.parent.GetInstanceID());

		HOTween.To( transform, 0.2f, scaleTweenParms );
	}
    
    public void AnimateBlockShine()
    {
        blockShine.gameObject.SetActive(true);
    }

    public void StopBlockShine()
    {
        blockShine.gameObject.SetActive(false);
    }
    #endregion
}
