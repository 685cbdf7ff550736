/*
 * Holds the state and visuals of one board cell: its board type, the color of any block in it,
 * whether that block has a star, and the sprites and effects drawn over it. Init sets the cell up,
 * PlaceBlock and RemoveBlock change the logical state, and the *UI methods play the matching
 * effects. RemoveBlockUI and RemoveBlockSquareUI only act once hasBlock is already false, so
 * RemoveBlock has to be called before them. Sprite names are built from spriteType ("star" or
 * "block") and the HexaConst.COLOR entry at a color index, so HasStar must be set before a name is
 * built. The fade-out tween is given an id made from the object name so that a later PlaceBlock
 * can stop it.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class BoardTile : BMRecycler
{
    public tk2dSprite tileBG;

    [SerializeField] private tk2dSprite tile;
    [SerializeField] private tk2dSprite gray;
    [SerializeField] private tk2dSprite shadow;
    [SerializeField] private tk2dSprite hint;

    [SerializeField] private Transform crashContainer;
    [SerializeField] private ParticleSystem blockShine;
    [SerializeField] private ParticleSystem blockStarShine;
    [SerializeField] private ParticleSystem glowParticle;

    [SerializeField] private GameObject crash;

    public HexaConst.BOARD_TYPE boardType;

    /// <summary>
    /// Color of the block in the cell, or -1 after an Init without a color.
    /// </summary>
    private int colorIndex;
    /// <summary>
    /// Color used for the crash effect. It equals colorIndex except while HighlightBlock has set
    /// another value, so a highlighted block crashes in the highlight color.
    /// </summary>
    private int matchedColorIndex;
    private bool hasBlock = false;
    private bool hasStar = false;

    /// <summary>
    /// Prefix of every tile and shadow sprite name; it is only set through the HasStar setter.
    /// </summary>
    private string spriteType;

    /// <summary>
    /// True from the start of the fade-out tween until the tween completes or PlaceBlock kills it.
    /// </summary>
    private bool isFadeOutAnimationPlaying;

    public HexaConst.BOARD_TYPE BoardType
    {
        get { return boardType; }
    }

    public BlockTile OwnerBlock { get; set; }

    public int ColorIndex
    {
        get { return colorIndex; }
    }

    public int MatchedColorIndex
    {
        get
        {
            return matchedColorIndex;
        }
    }

    public int Index { get; set; }

    public bool HasBlock
    {
        get { return hasBlock; }
    }

    public bool HasStar
    {
        get { return hasStar; }
        // Setting the flag also picks the sprite prefix, so later sprite names match the star
        // state.
        set
        {
            hasStar = value;
            if (hasStar)
            {
                spriteType = "star";
            }
            else
            {
                spriteType = "block";
            }
        }
    }

    public bool IsAnimateOn { get; set; }

    public bool IsEnable
    {
        get { return boardType != HexaConst.BOARD_TYPE.NONE && boardType != HexaConst.BOARD_TYPE.DISABLE; }
    }

    public bool CanPlaceBlock
    {
        get
        {
            // 블록이 존재하면 배치 x

            if (this.hasBlock) return false;

            // 기본 보드 타입만 배치 가능
            if (boardType != HexaConst.BOARD_TYPE.BASIC) return false;

            return true;
        }
    }

    /// <summary>
    /// True while the placement preview shown by ShowShadow is visible.
    /// </summary>
    public bool HasShadow
    {
        get
        {
            return shadow.gameObject.activeSelf;
        }
    }

    public Sequence Seq { get; set; }

    public void Init(HexaConst.BOARD_TYPE _boardType)
    {
        Init(_boardType, -1, false, false);
    }

    /// <summary>
    /// Resets the cell for a new board and clears the gray overlay and crash container left from
    /// earlier play.
    /// </summary>
    public void Init(HexaConst.BOARD_TYPE _boardType, int _colorIndex, bool _hasBlock, bool _hasStar)
    {
        this.boardType = _boardType;

        this.colorIndex = _colorIndex;
        this.matchedColorIndex = _colorIndex;

        this.hasBlock = _hasBlock;
        // Set through the property so spriteType is correct before the sprite name below is built.
        this.HasStar = _hasStar;

        this.tile.gameObject.SetActive(_hasBlock);
        this.tile.color = Color.white;

        // -1 means no color; it would be out of range for HexaConst.COLOR, so the old sprite is
        // kept and only its visibility follows _hasBlock.
        if (colorIndex != -1)
        {
            string spriteName = string.Format("{0}_{1}", spriteType, HexaConst.COLOR[colorIndex]);
            tile.SetSprite(spriteName);
        }

        InActiveGrayTile();

        crashContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows a half-transparent preview of block b's color, using this cell's own star or block
    /// prefix.
    /// </summary>
    public void ShowShadow(Block b)
    {
        string spriteName = string.Format("{0}_{1}", spriteType, HexaConst.COLOR[b.ColorIndex]);
        shadow.SetSprite(spriteName);
        shadow.color = new Color(255, 255, 255, 0.5f);
        shadow.gameObject.SetActive(true);
    }

    public void HideShadow()
    {
        shadow.gameObject.SetActive(false);
        tile.color = Color.white;
    }

    /// <summary>
    /// Fills the cell with block b's color. A fade-out still running from an earlier clear is
    /// killed first, because otherwise its OnComplete would hide the tile that is shown here.
    /// </summary>
    public void PlaceBlock(Block b)
    {
        if (isFadeOutAnimationPlaying)
        {
            // The id must match the one given in AnimateFadeOutBlock, which is built from the
            // object name, so cells need distinct names.
            HOTween.Kill("FadeOut" + this.name);
            isFadeOutAnimationPlaying = false;
        }

        this.colorIndex = b.ColorIndex;
        this.matchedColorIndex = b.ColorIndex;

        string spriteName = string.Format("{0}_{1}", spriteType, HexaConst.COLOR[colorIndex]);
        tile.SetSprite(spriteName);
        tile.gameObject.SetActive(true);
        tile.color = Color.white;

        this.hasBlock = true;
    }

    /// <summary>
    /// Changes only the logical state. The tile stays visible, and colorIndex and matchedColorIndex
    /// are kept so the *UI methods can still fade it and pick the crash color.
    /// </summary>
    public void RemoveBlock()
    {
        this.hasBlock = false;
        // Cleared through the property so spriteType goes back to "block" with the star.
        this.HasStar = false;
    }

    /// <summary>
    /// Single-cell clear: fades the tile out and takes a crash effect from BMPool keyed by
    /// matchedColorIndex. The effect is placed at the container origin at unit scale, and its "big"
    /// child particle is played.
    /// </summary>
    public void RemoveBlockUI()
    {
        // 보드에 블록이 없으면..
        if (!this.hasBlock)
        {
            crashContainer.gameObject.SetActive(true);
            AnimateFadeOutBlock();

            BlockCrash crash =
                BMPool.GetItem<BlockCrash>("crash_" + HexaConst.COLOR[matchedColorIndex] + "01", crashContainer);

            crash.transform.localPosition = Vector3.zero;
            crash.transform.localScale = Vector3.one;

            crash.transform.Find("big").GetComponent<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// Same as RemoveBlockUI but uses the "_continue" crash variant and plays no child particle.
    /// blockShine is hidden whether or not the cell was cleared.
    /// </summary>
    public void RemoveBlockSquareUI()
    {
        // 보드에 블록이 없으면..
        if (!this.hasBlock)
        {
            crashContainer.gameObject.SetActive(true);
            AnimateFadeOutBlock();

            BlockCrash crash =
                BMPool.GetItem<BlockCrash>("crash_" + HexaConst.COLOR[matchedColorIndex] + "_continue", crashContainer);

            crash.transform.localPosition = Vector3.zero;
            crash.transform.localScale = Vector3.one;
        }
        blockShine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Recolors the tile without touching colorIndex, so ClearHighlightBlock can restore the real
    /// color.
    /// </summary>
    public void HighlightBlock(int _colorIndex)
    {
        this.matchedColorIndex = _colorIndex;
        string spriteName = string.Format("{0}_{1}", spriteType, HexaConst.COLOR[_colorIndex]);
        tile.SetSprite(spriteName);
    }

    public void ClearHighlightBlock()
    {
        this.matchedColorIndex = this.colorIndex;
        string spriteName = string.Format("{0}_{1}", spriteType, HexaConst.COLOR[colorIndex]);
        tile.SetSprite(spriteName);
    }

    /// <summary>
    /// Tweens the gray overlay from the transparent white set by InActiveGrayTile to opaque white
    /// over 0.8 s.
    /// </summary>
    public void AnimateTileToGray()
    {
        gray.gameObject.SetActive(true);
        var parms = new TweenParms()
            .Prop("color", Color.white)
            .Ease(EaseType.Linear)
            ;
        HOTween.To(gray, 0.8f, parms);
    }

    public void PlayShine()
    {
        blockStarShine.Play();
    }

    private void InActiveGrayTile()
    {
        gray.gameObject.SetActive(false);
        gray.color = new Color32(255, 255, 255, 0);
    }

    /// <summary>
    /// The hint is first set fully transparent, then its alpha is tweened to 1 in three yoyo loops
    /// of 0.8 s each.
    /// </summary>
    public void ShowHint()
    {
        hint.gameObject.SetActive(true);
        Color endColor = Color.white;
        endColor.a = 0;
        hint.color = endColor;
        endColor.a = 1;
        var parms = new TweenParms()
            .Prop("color", endColor)
            .Ease(EaseType.Linear)
            .Loops(3, LoopType.Yoyo)
            ;

        HOTween.To(hint, 0.8f, parms);
    }

    public void HideHint()
    {
        Color endColor = Color.white;
        endColor.a = 0;
        hint.color = endColor;
        hint.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets local z to -1; SetPositionBack puts it back to 0.
    /// </summary>
    public void SetPositionForward()
    {
        var temp = this.transform.localPosition;
        temp.z = -1;
        this.transform.localPosition = temp;
    }

    public void SetPositionBack()
    {
        var temp = this.transform.localPosition;
        temp.z = 0.0f;
        this.transform.localPosition = temp;
    }

    /// <summary>
    /// Fades the tile alpha to 0 over 0.3 s and then hides the tile. The tween id is what
    /// PlaceBlock passes to HOTween.Kill.
    /// </summary>
    private void AnimateFadeOutBlock()
    {
        isFadeOutAnimationPlaying = true;
        var propColor = Color.white;
        propColor.a = 0f;
        var parms = new TweenParms()
            .Id("FadeOut" + this.name)
            .Prop("color", propColor)
            .Ease(EaseType.Linear)
            .OnComplete(() =>
            {
                tile.gameObject.SetActive(false);
                isFadeOutAnimationPlaying = false;
            })
            ;

        HOTween.To(tile, 0.3f, parms);
    }

    public void AnimateGlow()
    {
        // Started by name, so the coroutine method must keep the name CoAnimateGlow.
        StartCoroutine("CoAnimateGlow");
    }

    /// <summary>
    /// Shows glowParticle for 0.4 s, then hides it again.
    /// </summary>
    private IEnumerator CoAnimateGlow()
    {
        glowParticle.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        glowParticle.gameObject.SetActive(false);
    }
}
