/*
 * Builds a playable piece from a 0/1 shape grid: one pooled tile per filled cell, laid out around
 * the piece's origin, with star-marked cells randomly turned into star tiles. The piece tracks its
 * current grid and a quarter-turn counter, and the two always move together. Each rotation turns
 * the grid at once and swings the transform -90 degrees with a tween. Mouse handlers only forward
 * input to static callbacks, so outside code drives grabbing and placement. Abandon returns the
 * tiles and then the piece to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class Block : BMRecycler {
	public enum ROTATION {
		NONE = -1,
		A0 = 0,
		A90 = 1,
		A180 = 2,
		A270 = 3,

		COUNT
	};

	public List<BlockTile> Tiles {
		get {
			return this.tiles;
		}
	}

	public int[,] Matrix {
		get {
			return this.matrix;
		}
	}

	public ROTATION Rotation {
		get {
			return this.rotation;
		}
	}

	public HexaConst.BLOCK_TYPE Type {
		get {
			return this.type;
		}
	}

	public int ColorIndex {
		get {
			return this.colorIndex;
		}
	}

	public bool IsSnapping {
		get {
			return this.isSnapping;
		}
	}

	/// <summary>
	/// Hides the inherited Index member, so code holding the object as its base type reads the base
	/// member, not this one.
	/// </summary>
	public new int Index {
		get;
		set;
	}

	public bool IsGrabbed {
		get;
		set;
	}

	[SerializeField]
	private Transform blockContainer;
	[SerializeField]
	private tk2dSprite indicator;
	[SerializeField]
	private ParticleSystem indicatorAppear;
	[SerializeField]
	private ParticleSystem indicatorRing;

	/// <summary>
	/// Static and shared by every block, so one subscriber handles input from all pieces; each
	/// handler checks for null before calling.
	/// </summary>
	public static Action<Block> OnMouseDownEvent = null;
	public static Action OnMouseDragEvent = null;
	public static Action OnMouseUpEvent = null;
	public static Action OnRotateEvent = null;

	private List<BlockTile> tiles;
	private int[,] matrix;
	private ROTATION rotation;
	private HexaConst.BLOCK_TYPE type;
	private int colorIndex;
	private bool isSnapping;
	/// <summary>
	/// Percentage threshold for star tiles: a draw below this value makes a star, so 80 yields
	/// stars more often than 60.
	/// </summary>
	private int starGenRate;

	private void Awake ()
	{
		this.tiles = new List<BlockTile> ();
		this.isSnapping = false;

		if (DataContainer<Data.Root>.GetPostfix () == "A") {
			this.starGenRate = 60;
		} else {
			this.starGenRate = 80;
		}
	}

    /// <summary>
    /// Picks the shape, colour and sprites from the HexaConst tables by type, then creates the
    /// tiles. Tiles are centred by half the grid span: for a width of 3 and gap g, offsetX is g, so
    /// columns sit at -g, 0 and g. The matrix field holds a reference to the shared table entry;
    /// rotation always builds a new array, so that table is never overwritten.
    /// </summary>
    public void GenerateBlock(HexaConst.BLOCK_TYPE _type, ROTATION _rotation = ROTATION.NONE)
    {
        this.tiles.Clear();
		this.type = _type;
		this.IsGrabbed = false;
		this.rotation = _rotation;

		// NONE is turned into A0 so the modulo step in Rotate never starts from -1.
		if(this.rotation == ROTATION.NONE)
			this.rotation = ROTATION.A0;

        int[,] shape = HexaConst.BLOCK_SHAPES[(int)_type];
		this.colorIndex = (int)_type;

		string tileSprite = string.Format ("block_{0}", HexaConst.COLOR [this.colorIndex]);
		string starSprite = string.Format ("star_{0}", HexaConst.COLOR [this.colorIndex]);

		int height = shape.GetLength (0);
        int width = shape.GetLength(1);
		float offsetX = (width-1) * HexaConst.TILE_GAP * 0.5f;
		float offsetY = (height-1) * HexaConst.TILE_GAP * 0.5f;

        for (int h = 0; h < height; ++h)
        {
            for (int w = 0; w < width; ++w)
            {
                if (shape[h, w] == 0)
                    continue;

                BlockTile newTile = BMPool.GetItem<BlockTile>("blockTile", this.transform);
                newTile.Init();

                newTile.transform.localPosition = new Vector3 (HexaConst.TILE_GAP * w - offsetX, 
					HexaConst.TILE_GAP * h - offsetY, 0f);
                newTile.transform.localRotation = Quaternion.identity;
                newTile.transform.localScale = Vector3.one * HexaConst.TILE_SCALE;

				newTile.HasStar = false;

				//check star exist
				if (HexaConst.BLOCK_STAR [(int)_type] [h, w] == 1) {
					// Star generation
					int rand = BMCommon.BMTool.Rand (0, 100);
					if (rand < this.starGenRate) {
						newTile.SetSprite (starSprite);
						newTile.HasStar = true;
					} else {
						newTile.SetSprite (tileSprite);
					}
				} else {
					newTile.SetSprite (tileSprite);
				}

				newTile.SetColor (Color.white);
				newTile.name = string.Format("Tile({0},{1})", w, h);
				newTile.ActiveDropShadow(false);

				this.tiles.Add (newTile);
            }
        }

		// The matrix is assigned only after every tile is created; until then it still holds the
		// previous shape.
		this.matrix = shape;
    }

	/// <summary>
	/// Tiles go back to the pool before the block, because they are children of the block's
	/// transform.
	/// </summary>
	public void Abandon() {
		this.AbandonBlockTiles ();
		BMPool.Abandon (this.gameObject);
	}

	private void AbandonBlockTiles() {
		foreach (BlockTile item in this.tiles)
		{
			BMPool.Abandon(item.gameObject);
		}
	}

	/// <summary>
	/// The argument is relative to the base tile size, so 1 restores TILE_SCALE and 1.2 makes each
	/// tile 20% larger.
	/// </summary>
	public void AnimateTileScale(float scale) {
		scale *= HexaConst.TILE_SCALE;

		foreach (BlockTile item in this.tiles)
		{
			item.AnimateScale(scale);
		}
	}

	public void ActiveTilesDropShadow(bool active) {
		foreach (BlockTile item in this.tiles)
		{
			item.ActiveDropShadow(active);
		}
	}

	public void SetTilesColor(Color color) {
		foreach (BlockTile item in this.tiles)
		{
			item.SetColor(color);
		}
	}

	public void SetEnableCollider(bool _enable) {
		this.GetComponent<BoxCollider> ().enabled = _enable;
	}

	/// <summary>
	/// GetComponentsInChildren also returns the block's own BoxCollider, so this toggles it as well
	/// as the tiles' colliders.
	/// </summary>
	public void SetEnableChildCollider(bool _enable) {
		BoxCollider[] colliders = this.GetComponentsInChildren<BoxCollider>();

		for (int i = 0; i < colliders.Length; i++) {
			colliders[i].enabled = _enable;
		}
	}

	/// <summary>
	/// Moves to z = -3 over 0.2 s. IsSnapping stays true until the tween ends, and only then are
	/// the colliders turned back on.
	/// </summary>
	public Tweener SnapTo(Vector2 pos) {
		this.isSnapping = true;
		Vector3 to = new Vector3 (pos.x, pos.y, -3f);

		TweenParms p = new TweenParms()
			.Prop("position", to)
			.IntId(this.transform.GetInstanceID())
				.Ease(EaseType.EaseOutQuart)
			.OnComplete(()=> {
				this.isSnapping = false;
				this.SetEnableChildCollider(true);
				});
		return HOTween.To(this.transform, 0.2f, p);
	}

	/// <summary>
	/// Maps new[r, c] = old[c, W-1-r], which swaps the dimensions. For example, a 1x3 row [a, b, c]
	/// becomes a 3x1 column holding c, b, a from top to bottom.
	/// </summary>
	private int[,] RotateMatrixCounterClockwise(int[,] oldMatrix) {
		int[,] newMatrix = new int[oldMatrix.GetLength(1), oldMatrix.GetLength (0)];
		int newColumn, newRow = 0;
		for (int oldColumn = oldMatrix.GetLength(1) - 1; oldColumn >= 0; oldColumn--) {
			newColumn = 0;
			for(int oldRow = 0; oldRow < oldMatrix.GetLength(0); oldRow++) {
				newMatrix[newRow, newColumn] = oldMatrix[oldRow, oldColumn];
				newColumn++;
			}
			newRow++;
		}

		return newMatrix;
	}

	/// <summary>
	/// Same update as Rotate, but with no tween: the counter wraps A270 (3) back to A0 through %
	/// COUNT.
	/// </summary>
	public void RotateMatrix() {
		rotation = (ROTATION)((((int) rotation) + 1) % (int)ROTATION.COUNT);
		this.matrix = this.RotateMatrixCounterClockwise(this.matrix);
	}

	public void Rotate(Action<Block> callback)
	{
		BMSoundHelper.Play("rotate");


		string tweenId = string.Format("{0}_Rot", this.transform.GetInstanceID());
		// Finishing a running rotation first makes the new -90 target start from a settled angle,
		// so quick taps can't leave the piece between quarter turns.
		HOTween.Complete(tweenId);

		Vector3 to = new Vector3 (this.transform.localEulerAngles.x, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z - 90f);

		TweenParms p = new TweenParms()
			.Id(tweenId)
			.Prop("localEulerAngles", to)
				.Ease(EaseType.Linear)
				.OnComplete(()=> {
					// The tiles turn +90 as the piece turns -90, so their sprites end up with the
					// same world orientation as before.
					this.RotateTiles();

					callback(this);

                    if (Block.OnRotateEvent != null)
                        Block.OnRotateEvent();
                });

		HOTween.To (this.transform, 0.2f, p);

		// The counter and matrix change at once rather than in OnComplete, so game logic sees the
		// new shape while the animation is still playing.
		this.rotation = (Block.ROTATION)((((int) this.rotation) + 1) % (int)ROTATION.COUNT);
		this.matrix = this.RotateMatrixCounterClockwise(this.matrix);
	}
	
	private void RotateTiles() {
		// Rotate tiles immediately
		foreach(BlockTile tile in this.tiles) {
			tile.transform.localEulerAngles = new Vector3 (tile.transform.localEulerAngles.x, tile.transform.localEulerAngles.y, tile.transform.localEulerAngles.z + 90f);
		}
	}


	/// <summary>
	/// Returns an endlessly looping sequence: show at 0 s, spin a full -360 degrees over 2 s, hide
	/// at 2 s. The sequence is returned without a Play call here.
	/// </summary>
	public Sequence AnimateIndicator()
	{
		if (this.indicator == null)
			return null;

		float delaySec = 0f;
		float durationSec = 2f;
		string tweenId = string.Format("{0}indicator", this.GetInstanceID());
		this.StopAnimationIndicator();

		//ready appear effect
		indicatorAppear.gameObject.SetActive(true);
		

		Sequence seq = new Sequence (new SequenceParms ().Loops (-1).Id (tweenId));

		//Insert delayed active indicator object in sequence
		seq.InsertCallback(delaySec, ()=>{
			this.indicator.gameObject.SetActive(true);
		});

		TweenParms parms = new TweenParms()
		.Prop("localEulerAngles", new Vector3(0, 0, -360)).Ease(EaseType.Linear);
				
		seq.Insert(delaySec, HOTween.To(this.indicator.gameObject.transform, durationSec, parms));
		seq.InsertCallback (durationSec+delaySec, () => {
			this.indicator.gameObject.SetActive(false);
		});
		
		return seq;
	}

	public void StopAnimationIndicator()
	{
		indicatorAppear.gameObject.SetActive(false);

		this.indicator.gameObject.transform.localEulerAngles = Vector3.zero;
		this.indicator.gameObject.SetActive(false);

		// This id string must match the one built in AnimateIndicator, or the looping sequence
		// keeps running.
		HOTween.Kill(string.Format("{0}indicator", this.GetInstanceID()));
	}

	public void PlayIndicatorRing() {
		this.indicatorRing.Stop ();
		this.indicatorRing.Play ();
	}

	private void OnMouseDown() {
		// Only left-button presses start a grab.
		if (!Input.GetMouseButton (0)) {
			return;
		}

		if(Block.OnMouseDownEvent != null)
			Block.OnMouseDownEvent(this);
	}

	private void OnMouseDrag() {
		if(Block.OnMouseDragEvent != null)
			Block.OnMouseDragEvent();
	}

	private void OnMouseUp() {
		// Only a left-button release that happened this frame raises the up event.
		if (!Input.GetMouseButtonUp (0)) {
			return;
		}

		if(Block.OnMouseUpEvent != null)
			Block.OnMouseUpEvent();
	}
}
