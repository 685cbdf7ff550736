/*
 * Builds an 8x8 grid of pooled tiles and runs its play rules and effects: finding and clearing
 * full rows and columns, previewing lines a held block would complete, hint pulses, shaking and
 * removing a 4x4 area, and diagonal sweep animations. Every lookup goes through the shared tiles
 * list in row-major order, so a tile's index is always y * width + x. Clearing a line changes tile
 * data at once, then a coroutine per line plays the visuals and launches a star flight for each
 * star tile. StarAnimCount rises per star and falls as each pooled star finishes its tween and
 * returns to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class Board : MonoBehaviour
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    Transform boardContainer;
    [SerializeField]
    Transform rotateRoot;
    [SerializeField]
    TutorialManager tutorialManager;

    /// <summary>
    /// Raised by each star flight when it reaches its destination, before StarAnimCount is lowered
    /// and the star goes back to the pool.
    /// </summary>
    public static System.Action OnArrivedStarPoint;
    private const int width = 8;
    private const int height = 8;
    /// <summary>
    /// Holds all 64 tiles in row-major order, so column 3, row 2 is index 2 * 8 + 3 = 19; every
    /// loop and index formula in this class depends on that layout.
    /// </summary>
    private List<BoardTile> tiles;
    /// <summary>
    /// Tiles given a line highlight by SetHighlightRemoveableLines, kept so the next call can clear
    /// them before highlighting again.
    /// </summary>
    private List<BoardTile> highlightTiles;
    private List<BlockTile> highlightBlockTiles;
    private List<List<int>> prevMatchableLines;
    private List<MatchLine> matchLines;
    private IEnumerator hintCoroutine;
    private bool isShowTileIndex;

    public List<BoardTile> Tiles
    {
        get
        {
            return tiles;
        }
    }

    public int Width
    {
        get
        {
            return width;
        }
    }

    public int Height
    {
        get
        {
            return height;
        }
    }

    /// <summary>
    /// Count of star flights in progress: incremented for each star tile in a cleared line,
    /// decremented when that star's tween completes, and reset to 0 by both GenerateBoard
    /// overloads.
    /// </summary>
    public int StarAnimCount { get; set; }

    /// <summary>
    /// Extra seconds added to tutorial star flights so successive stars arrive staggered; it grows
    /// by 0.2 per star in the first tutorial mode and by 0.5 in the second.
    /// </summary>
    float starSequence;

    #region Func

    /// <summary>
    /// The lists must exist before GenerateBoard, AbandonTiles or any loop over tiles runs, so
    /// board methods depend on Awake having run first.
    /// </summary>
    void Awake()
    {
        tiles = new List<BoardTile>();
        highlightTiles = new List<BoardTile>();
        highlightBlockTiles = new List<BlockTile>();
        prevMatchableLines = new List<List<int>>();
    }

    /// <summary>
    /// Builds a fresh board of BASIC tiles with their backgrounds hidden, ready for
    /// AnimateBoardInit to reveal them.
    /// </summary>
    public void GenerateBoard()
    {
        this.gameObject.SetActive(true);
        // Acts on the tiles still in the list, which are the previous board's tiles, just before
        // they go back to the pool.
        BoardTileColliderSetActive(true);

        // Returns the old tiles and empties the list, so the index counter below starting at 0
        // matches each tile's list position.
        AbandonTiles();

        StarAnimCount = 0;

        int index = 0;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                BoardTile tile = BMPool.GetItem<BoardTile>("boardTile", boardContainer);
                // Column x runs along local X and row y along local Y, so index 0 sits at the
                // container origin and row 7 is the highest.
                tile.transform.localPosition = new Vector3(HexaConst.TILE_GAP * x, HexaConst.TILE_GAP * y, 0f);
                tile.transform.localScale = Vector3.one * HexaConst.TILE_SCALE;
                tile.Init(HexaConst.BOARD_TYPE.BASIC);
                tile.Index = index;
                tile.name = string.Format("Tile{0}({1},{2})", index, x, y);
                tiles.Add(tile);

                index++;

                // Only the background is hidden; AnimateBoardInit switches them on again in a
                // diagonal sweep.
                tile.tileBG.gameObject.SetActive(false);
            }
        }

        // Runs after every tile is placed, because AlignBoard measures the container's bounds.
        AlignBoard();
    }

    /// <summary>
    /// Rebuilds the board from saved state: one int[4] per tile, in row-major order from index 0 to
    /// 63. The fields are type, color index, block flag and star flag; a flag counts as true only
    /// when it is exactly 1. EMPTY tiles are created but left inactive, so the index-to-position
    /// mapping stays intact.
    /// </summary>
    public void GenerateBoard(int[][] _boardState)
    {
        AbandonTiles();

        StarAnimCount = 0;

        int index = 0;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                BoardTile tile = BMPool.GetItem<BoardTile>("boardTile", boardContainer);
                tile.transform.localPosition = new Vector3(HexaConst.TILE_GAP * x, HexaConst.TILE_GAP * y, 0f);
                tile.transform.localScale = Vector3.one * HexaConst.TILE_SCALE;
                HexaConst.BOARD_TYPE type = (HexaConst.BOARD_TYPE)_boardState[index][0];
                int colorIndex = _boardState[index][1];
                bool hasBlock = _boardState[index][2] == 1;
                bool hasStar = _boardState[index][3] == 1;
                tile.Init(type, colorIndex, hasBlock, hasStar);
                tile.Index = index;
                tile.name = string.Format("Tile{0}({1},{2})", index, x, y);
                tiles.Add(tile);
                index++;

                tile.gameObject.SetActive(type != HexaConst.BOARD_TYPE.EMPTY);
            }
        }

        AlignBoard();
    }


    /// <summary>
    /// Toggles the BoxCollider on every tile, so each pooled tile is expected to carry one.
    /// </summary>
    public void BoardTileColliderSetActive(bool _enable)
    {
        foreach (BoardTile bt in tiles)
        {
            bt.GetComponent<BoxCollider>().enabled = _enable;
        }
    }

    public void HideAllShadows()
    {
        foreach (BoardTile bt in tiles)
        {
            bt.HideShadow();
        }
    }

    /// <summary>
    /// True only when both have the same number of lines and each line holds the same ints in the
    /// same order; [[1,2]] against [[2,1]] gives false.
    /// </summary>
    private bool IsSameList(List<List<int>> _matchableLines, List<List<int>> _prevMatchableLines)
    {
        if (_matchableLines.Count != _prevMatchableLines.Count)
        {
            return false;
        }

        for (int i = 0; i < _matchableLines.Count; i++)
        {
            if (_matchableLines[i].Count != _prevMatchableLines[i].Count)
            {
                return false;
            }

            for (int j = 0; j < _matchableLines[i].Count; j++)
            {
                if (_matchableLines[i][j] != _prevMatchableLines[i][j])
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Only forgets the tracked tiles; the tiles themselves are not told to clear their highlight
    /// here.
    /// </summary>
    public void ClearHighlightMatchableLines()
    {
        highlightTiles.Clear();
        highlightBlockTiles.Clear();
    }

    /// <summary>
    /// Both scans finish before any block is removed, so a tile where a full row crosses a full
    /// column counts for both lines. Returns a one-element list holding the total number of lines
    /// cleared, e.g. 2 rows and 1 column give [3].
    /// </summary>
    public List<int> CheckAndRemoveEachLines()
    {
        List<int> removeLines = new List<int>();
        List<int> horizonRemoveableLines = GetRemoveableHorizonLines();
        List<int> verticalRemoveableLines = GetRemoveableVerticalLines();

        for (int i = 0; i < horizonRemoveableLines.Count; i++)
        {
            for (int j = 0; j < width; j++)
            {
                BoardTile bt = tiles[horizonRemoveableLines[i] * width + j];
                
                // The star flag moves from HasStar to IsAnimateOn for the line coroutine to act
                // on; clearing HasStar here keeps a crossing tile from being counted a second time
                // by the column pass.
                if (bt.HasStar)
                {
                    StarAnimCount++;
                    bt.HasStar = false;
                    bt.IsAnimateOn = true;
                } 

                // Block data goes at once, so later scans already see the line as empty; the
                // visible removal waits for the coroutine.
                bt.RemoveBlock();
            }

            // Each line gets its own coroutine, so several cleared lines animate side by side.
            StartCoroutine(coRemoveHorizonLine(horizonRemoveableLines[i]));
        }

        for (int i = 0; i < verticalRemoveableLines.Count; i++)
        {
            for (int j = 0; j < height; j++)
            {
                BoardTile bt = tiles[j * width + verticalRemoveableLines[i]];
                
                if (bt.HasStar)
                {
                    StarAnimCount++;
                    bt.HasStar = false;
                    bt.IsAnimateOn = true;
                } 

                bt.RemoveBlock();
            }     
            
            StartCoroutine(coRemoveVerticalLine(verticalRemoveableLines[i]));
        }

        removeLines.Add(horizonRemoveableLines.Count + verticalRemoveableLines.Count);
        return removeLines;
    }

    /// <summary>
    /// Walks the row left to right with 0.05 s between tiles, so a row takes about 0.4 s; a star
    /// flight starts when its tile's turn comes, and at a crossing the first coroutine to reach the
    /// tile launches it while the other finds IsAnimateOn already false.
    /// </summary>
    IEnumerator coRemoveHorizonLine(int row)
    {
        for(int i = 0; i < width; i++)
        {
            BoardTile bt = tiles[row * width + i];

            if (bt.IsAnimateOn)
            {
                GainStar(bt);
                bt.IsAnimateOn = false;
            }

            bt.RemoveBlockUI();

            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Same as the row version but walks the column from row 0 upward, stepping by width through
    /// the list.
    /// </summary>
    IEnumerator coRemoveVerticalLine(int column)
    {
        for(int i = 0; i < height; i++)
        {
            BoardTile bt = tiles[i * width + column];

            if (bt.IsAnimateOn)
            {
                GainStar(bt);
                bt.IsAnimateOn = false;
            }
                
            bt.RemoveBlockUI();

            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Reports full lines without changing the board: element 0 holds full row numbers, element 1
    /// full column numbers.
    /// </summary>
    public List<int>[] GetRemoveableAllLines()
    {
        List<int> horizonRemoveableLines = GetRemoveableHorizonLines();
        List<int> verticalRemoveableLines = GetRemoveableVerticalLines();

        return new List<int>[2] { horizonRemoveableLines, verticalRemoveableLines };
    }

    /// <summary>
    /// Treats shadowed tiles as filled, so it finds the lines that placing the previewed block
    /// would complete and tints them in the block's color, skipping the shadowed tiles themselves.
    /// Previous highlights are always cleared, but the list is only reset when some line qualifies,
    /// so with none the same tiles are cleared again on the next call.
    /// </summary>
    public void SetHighlightRemoveableLines(Block block)
    {
        bool isHighlight = true;
        List<int> horizonRemoveableLines = GetRemoveableHorizonLines(isHighlight);
        List<int> verticalRemoveableLines = GetRemoveableVerticalLines(isHighlight);

        if (highlightTiles.Count > 0)
        {
            for( int i = 0; i < highlightTiles.Count; i++)
            {
                highlightTiles[i].ClearHighlightBlock();
            }
        }

        if (horizonRemoveableLines.Count > 0 || verticalRemoveableLines.Count > 0)
        {
            highlightTiles.Clear();
        }

        for (int i = 0; i < horizonRemoveableLines.Count; i++)
        {
            for (int j = 0; j < width; j++)
            {
                BoardTile bt = tiles[horizonRemoveableLines[i] * width + j];
                if (!bt.HasShadow)
                {
                    bt.HighlightBlock(block.ColorIndex);
                    highlightTiles.Add(bt);
                }
            }
        }

        for (int i = 0; i < verticalRemoveableLines.Count; i++)
        {
            for (int j = 0; j < height; j++)
            {
                BoardTile bt = tiles[j * width + verticalRemoveableLines[i]];
                if (!bt.HasShadow)
                {
                    bt.HighlightBlock(block.ColorIndex);
                    highlightTiles.Add(bt);
                }
            }
        }
    }

    /// <summary>
    /// A row counts only when each of its 8 tiles has a block, or in highlight mode a shadow; the
    /// first gap breaks out with hasLine false. Rows come back in ascending order, e.g. rows 0 and
    /// 5 full give [0, 5].
    /// </summary>
    private List<int> GetRemoveableHorizonLines(bool isHighlight = false)
    {
        List<int> removeableLines = new List<int>();

        for (int i = 0; i < height; i++)
        {
            bool hasLine = false;
            for(int j = 0; j < width; j++)
            {
                BoardTile bt = tiles[i * width + j];

                if (bt.HasBlock || (isHighlight && bt.HasShadow))
                {
                    hasLine = true;
                }
                else
                {
                    hasLine = false;
                    break;
                }
            }

            if (hasLine)
            {
                removeableLines.Add(i);
            }
        }

        return removeableLines;
    }

    /// <summary>
    /// Column counterpart of the row scan: column i reads indices i, i + 8, ..., i + 56.
    /// </summary>
    private List<int> GetRemoveableVerticalLines(bool isHighlight = false)
    {
        List<int> removeableLines = new List<int>();

        for (int i = 0; i < width; i++)
        {
            bool hasLine = false;
            for (int j = 0; j < height; j++)
            {
                BoardTile bt = tiles[j * width + i];

                if (bt.HasBlock || (isHighlight && bt.HasShadow))
                {
                    hasLine = true;
                }
                else
                {
                    hasLine = false;
                    break;
                }
            }

            if (hasLine)
            {
                removeableLines.Add(i);
            }
        }

        return removeableLines;
    }

    /// <summary>
    /// Reveals backgrounds one anti-diagonal every 0.03 s after a 0.2 s wait, covering all 64 tiles
    /// in 15 steps.
    /// </summary>
    public IEnumerator AnimateBoardInit()
    {
        yield return new WaitForSeconds(0.2f);
        // First half: diagonal z holds tiles where x + (7 - y) = z; index 56 + z - 9i steps one
        // right and one down per i, e.g. z = 1 gives 57 at (1,7) and 48 at (0,6).
        for (int z = 0; z < 8; z++)
        {
            for (int i = 0; i <= z; i++)
            {
                int boardTileIndex = 56 + z - i * 9;
                tiles[boardTileIndex].tileBG.gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(0.03f);
        }

        // Second half: 8z - 1 - 9i starts at the right edge of row z - 1, e.g. z = 7 gives 55 at
        // (7,6) down to 1 at (1,0); z = 1 ends with only index 7, the corner (7,0).
        for (int z = 7; z > 0; z--)
        {
            for (int i = 0; i < z; i++)
            {
                int boardTileIndex = 8 * z - 1 - i * 9;
                tiles[boardTileIndex].tileBG.gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(0.03f);
        }
    }

    /// <summary>
    /// Hands every tile back to the pool and empties the list, so the next generation starts
    /// indexing from 0.
    /// </summary>
    private void AbandonTiles()
    {
        for(int i = 0; i < tiles.Count; i++)
        {
            BMPool.Abandon(tiles[i].gameObject);
        }

        tiles.Clear();
    }


    public void ToGrayTiles()
    {
        StartCoroutine(coTileToGray());
    }

    public void ClearEffectTiles()
    {
        StartCoroutine(coTileClearEffect());
    }

    /// <summary>
    /// Same diagonal sweep as AnimateBoardInit, but only tiles holding a block turn gray; empty
    /// tiles are skipped without delaying the step.
    /// </summary>
    private IEnumerator coTileToGray()
    {
        for (int z = 0; z < 8; z++)
        {
            for (int i = 0; i <= z; i++)
            {
                int boardTileIndex = 56 + z - i * 9;

                if (!tiles[boardTileIndex].HasBlock)
                {
                    continue;
                }

                tiles[boardTileIndex].AnimateTileToGray();
            }
            yield return new WaitForSeconds(0.03f);
        }

        for (int z = 7; z > 0; z--)
        {
            for (int i = 0; i < z; i++)
            {
                int boardTileIndex = 8 * z - 1 - i * 9;

                if (!tiles[boardTileIndex].HasBlock)
                {
                    continue;
                }

                tiles[boardTileIndex].AnimateTileToGray();
            }

            yield return new WaitForSeconds(0.03f);
        }
    }

    /// <summary>
    /// Same diagonal sweep, glowing every tile whether or not it holds a block.
    /// </summary>
    private IEnumerator coTileClearEffect()
    {
        for (int z = 0; z < 8; z++)
        {
            for (int i = 0; i <= z; i++)
            {
                int boardTileIndex = 56 + z - i * 9;

                tiles[boardTileIndex].AnimateGlow();
            }
            yield return new WaitForSeconds(0.03f);
        }


        for (int z = 7; z > 0; z--)
        {
            for (int i = 0; i < z; i++)
            {
                int boardTileIndex = 8 * z - 1 - i * 9;

                tiles[boardTileIndex].AnimateGlow();
            }
            yield return new WaitForSeconds(0.03f);
        }
    }

    /// <summary>
    /// Shows the hint on the given indices at once and keeps the coroutine handle so HideHintBlock
    /// can stop it.
    /// </summary>
    public void ShowHintBlock(List<int> indices)
    {
        for(int i = 0; i < indices.Count; i++)
        {
            tiles[indices[i]].ShowHint();
        }

        hintCoroutine = coAnimateHint(indices);
        StartCoroutine(hintCoroutine);
    }

    /// <summary>
    /// Does nothing if no hint was ever started; otherwise stops the repeat and hides the hint on
    /// every tile, not only the hinted ones.
    /// </summary>
    public void HideHintBlock()
    {
        if (hintCoroutine == null)
        {
            return;
        }

        StopCoroutine(hintCoroutine);

        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].HideHint();
        }
    }

    /// <summary>
    /// Runs every frame until stopped: any key or mouse button held resets the idle timer, and
    /// after more than 20 s without input the hint is shown again and the timer restarts.
    /// </summary>
    private IEnumerator coAnimateHint(List<int> indices)
    {
        float noInputTime = 0;
        while (true)
        {
            if (Input.anyKey)
            {
                noInputTime = 0;
            }
            else
            {
                noInputTime += Time.deltaTime;

                if (noInputTime > 20)
                {
                    for (int i = 0; i < indices.Count; i++)
                    {
                        tiles[indices[i]].ShowHint();
                    }
                    noInputTime = 0;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Plays the shine only on tiles that hold both a block and a star.
    /// </summary>
    public void PlayShine()
    {
        foreach (BoardTile bt in tiles)
        {
            if (bt.HasBlock && bt.HasStar)
            {
                bt.PlayShine();
            }
        }
    }

    /// <summary>
    /// Tries the 25 top-left corners with x and y from 0 to 4, since a 4x4 window starting at 4
    /// ends at 7. Keeps the window with the most filled tiles; a tie keeps the earlier one in
    /// y-then-x order, and an empty board gives an empty list.
    /// </summary>
    public List<BoardTile> GetMaxSquareTiles()
    {
        List<BoardTile> squareTiles = new List<BoardTile>();
        List<BoardTile> checkSquareTiles;
        for (int y = 0; y < 5; y++)
        {
            for (int x = 0; x < 5; x++)
            {
                checkSquareTiles = GetSquareTiles(x, y);

                if (checkSquareTiles.Count > squareTiles.Count)
                {
                    squareTiles = checkSquareTiles;
                }
            }
        }

        return squareTiles;
    }

    /// <summary>
    /// Collects filled tiles in the 4x4 window whose lower-left corner is (_x, _y); both must be at
    /// most 4 to stay inside the grid.
    /// </summary>
    public List<BoardTile> GetSquareTiles(int _x, int _y)
    {
        List<BoardTile> squareTiles = new List<BoardTile>();
        for (int y = _y; y < _y + 4; y++)
        {
            for (int x = _x; x < _x + 4; x++)
            {
                BoardTile bt = tiles[y * width + x];
                if (bt.HasBlock)
                {
                    squareTiles.Add(bt);
                }
            }
        }

        return squareTiles;
    }

    /// <summary>
    /// Each tile's running tween is completed first so its resting position is captured; since
    /// every shake path ends 0.05 away from where it began, the sequence's OnComplete puts the tile
    /// back there.
    /// </summary>
    public void ShakeTiles(List<BoardTile> _tiles)
    {
        foreach(BoardTile bt in _tiles)
        {
            HOTween.Complete(bt.transform);
           var  completePosition = bt.transform.localPosition;
            var sequence = new Sequence(new SequenceParms()
                .OnComplete((TweenDelegate.TweenCallback)delegate
                {
                    bt.transform.localPosition = completePosition;
                }));
            // Fourteen segments of 4 x 0.2 s, 4 x 0.1 s and 6 x 0.05 s play back to back, 1.5 s in
            // all, quickening toward the end.
            Shake(bt.gameObject, 0.2f, ref sequence);
            Shake(bt.gameObject, 0.2f, ref sequence);
            Shake(bt.gameObject, 0.2f, ref sequence);
            Shake(bt.gameObject, 0.2f, ref sequence);

            Shake(bt.gameObject, 0.1f, ref sequence);
            Shake(bt.gameObject, 0.1f, ref sequence);
            Shake(bt.gameObject, 0.1f, ref sequence);
            Shake(bt.gameObject, 0.1f, ref sequence);

            Shake(bt.gameObject, 0.05f, ref sequence);
            Shake(bt.gameObject, 0.05f, ref sequence);
            Shake(bt.gameObject, 0.05f, ref sequence);
            Shake(bt.gameObject, 0.05f, ref sequence);
            Shake(bt.gameObject, 0.05f, ref sequence);
            Shake(bt.gameObject, 0.05f, ref sequence);
            sequence.Play();
        }
    }

    /// <summary>
    /// Picks one of eight three-point zigzags with 0.05 steps, built around the position at call
    /// time rather than where the previous segment ends, and appends it so segments play in turn.
    /// With a single loop the Yoyo setting gives no return trip.
    /// </summary>
    public void Shake(GameObject go, float dur, ref Sequence seq)
    {
        List<Vector3[]> vectorList = new List<Vector3[]>();
        float size = 0.05f;

        vectorList.Add(new Vector3[] { Vector3.up, Vector3.right, Vector3.down });
        vectorList.Add(new Vector3[] { Vector3.up, Vector3.left, Vector3.down });
        vectorList.Add(new Vector3[] { Vector3.down, Vector3.right, Vector3.up });
        vectorList.Add(new Vector3[] { Vector3.down, Vector3.left, Vector3.up });
        vectorList.Add(new Vector3[] { Vector3.right, Vector3.up, Vector3.left });
        vectorList.Add(new Vector3[] { Vector3.right, Vector3.down, Vector3.left });
        vectorList.Add(new Vector3[] { Vector3.left, Vector3.up, Vector3.right });
        vectorList.Add(new Vector3[] { Vector3.left, Vector3.down, Vector3.right });

        var directions = vectorList[Random.Range(0, vectorList.Count)];
        Vector3[] path = new Vector3[3]
        {
            go.transform.localPosition + directions[0] * size,
            go.transform.localPosition + directions[1] * size,
            go.transform.localPosition + directions[2] * size
        };

        TweenParms parms = new TweenParms().Prop("localPosition", new PlugVector3Path(path, PathType.Curved))
                .Ease(EaseType.Linear).Loops(1, LoopType.Yoyo);
        seq.Append(HOTween.To(go.transform, dur, parms));
    }


    /// <summary>
    /// Removes block data and plays the square removal UI for each tile at once, with no stagger.
    /// </summary>
    public void RemoveRandomSquare(List<BoardTile> _tiles)
    {
        foreach (BoardTile bt in _tiles)
        {
            bt.RemoveBlock();
            bt.RemoveBlockSquareUI();
        }
    }

    /// <summary>
    /// For each group of indices returns the ones whose tile holds a block, keeping group count and
    /// order; a group with no blocks gives an empty list.
    /// </summary>
    private List<List<int>> GetTargetLines(int[][] _lines)
    {
        List<List<int>> targetLines = new List<List<int>>();
        foreach (int[] eachLine in _lines)
        {
            List<int> filledIndices = new List<int>();
            foreach (int i in eachLine)
            {
                if (tiles[i].HasBlock)
                {
                    filledIndices.Add(i);
                }
            }
            targetLines.Add(filledIndices);
        }
        return targetLines;
    }

    /// <summary>
    /// Takes a star from the pool under the board at the tile's world position, then picks the
    /// flight by tutorial mode: 1 and 2 get their own variants, any other case the normal one.
    /// </summary>
    private void GainStar(BoardTile bt)
    {
        GameObject starGO = BMPool.GetItem("star", transform);
        starGO.transform.position = bt.transform.position;

        if (tutorialManager.IsOn && tutorialManager.SlowGainStar == 1)
        {
            AnimateGainStarTutorial1(starGO);
        }
        else if (tutorialManager.IsOn && tutorialManager.SlowGainStar == 2)
        {
            AnimateGainStarTutorial2(starGO);
        }
        else
        {
            AnimateGainStar(starGO);
        }
    }

    /// <summary>
    /// Re-projects the star from the scene camera's screen space into cam's world space, so it
    /// appears over the tile in the view cam renders, then flies it toward a point 5 units back
    /// from rotateRoot.
    /// </summary>
    private void AnimateGainStar(GameObject go)
    {
        Vector3 screenPos = Scene.SceneCamera.WorldToScreenPoint(go.transform.position);
        Vector3 worldPos = cam.ScreenToWorldPoint(screenPos);

        Vector3 destination = rotateRoot.position + Vector3.back * 5f;
        // The star keeps a z 2 units lower than the destination's along the way.
        worldPos.z = destination.z - 2;
        go.transform.position = worldPos;

        Vector3 originalScale = go.transform.localScale;
        var sequence = new Sequence(new SequenceParms()
            .OnComplete((TweenDelegate.TweenCallback)delegate
            {
                go.transform.localScale = originalScale;
            }));

        // The curve's middle point is 0.5 to 2 units to a random side and, because a negative
        // value is subtracted, 1 to 1.5 units higher than the start.
        float randomXPoint = UnityEngine.Random.Range(0.5f, 2f);
        float randomYPoint = UnityEngine.Random.Range(-1f, -1.5f);
        bool isRight = UnityEngine.Random.Range(0, 2) == 0;
        if (!isRight)
        {
            randomXPoint *= -1f;
        }

        Vector3[] path = new Vector3[2];
        path[0] = new Vector3(worldPos.x + randomXPoint, worldPos.y - randomYPoint, worldPos.z);
        path[1] = destination;

        // A random start delay of up to 0.1 s keeps stars from the same clear out of lockstep.
        float insertTweenTime = UnityEngine.Random.Range(0f, 0.1f);

        TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))
            .Ease(EaseType.Linear).OnComplete((TweenDelegate.TweenCallback)delegate
            {
                if (OnArrivedStarPoint != null)
                {
                    OnArrivedStarPoint();
                }
                // The arrival callback runs before the count drops, so a listener still sees this
                // flight as pending.
                StarAnimCount--;
                BMPool.Abandon(go);
            });

        float duration = UnityEngine.Random.Range(1.2f, 1.5f);
        sequence.Insert(insertTweenTime, HOTween.To(go.transform, duration,
            parms));
        sequence.Play();
    }

    /// <summary>
    /// Same flight as the normal one, but each star's duration is stretched by starSequence, which
    /// then grows by 0.2: three stars get 0, 0.2 and 0.4 s extra. Completion of any flight here
    /// resets it to 0.
    /// </summary>
    private void AnimateGainStarTutorial1(GameObject go)
    {
        Vector3 screenPos = Scene.SceneCamera.WorldToScreenPoint(go.transform.position);
        Vector3 worldPos = cam.ScreenToWorldPoint(screenPos);

        Vector3 destination = rotateRoot.position + Vector3.back * 5f;
        worldPos.z = destination.z - 2;
        go.transform.position = worldPos;

        Vector3 originalScale = go.transform.localScale;
        var sequence = new Sequence(new SequenceParms()
            .OnComplete((TweenDelegate.TweenCallback)delegate
            {
                go.transform.localScale = originalScale;
            }));

        float randomXPoint = UnityEngine.Random.Range(0.5f, 2f);
        float randomYPoint = UnityEngine.Random.Range(-1f, -1.5f);
        bool isRight = UnityEngine.Random.Range(0, 2) == 0;
        if (!isRight)
        {
            randomXPoint *= -1f;
        }

        Vector3[] path = new Vector3[2];
        path[0] = new Vector3(worldPos.x + randomXPoint, worldPos.y - randomYPoint, worldPos.z);
        path[1] = destination;

        float insertTweenTime = UnityEngine.Random.Range(0f, 0.1f);

        TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))
            .Ease(EaseType.Linear).OnComplete((TweenDelegate.TweenCallback)delegate
            {
                if (OnArrivedStarPoint != null)
                {
                    OnArrivedStarPoint();
                }
                StarAnimCount--;
                BMPool.Abandon(go);
                starSequence = 0f;
            });

        float duration = UnityEngine.Random.Range(1.2f, 1.5f);
        sequence.Insert(insertTweenTime, HOTween.To(go.transform, duration + starSequence,
            parms));
        sequence.Play();
        starSequence += 0.2f;
    }

    /// <summary>
    /// Starts each flight after 0.5 to 0.6 s and stretches it by starSequence, which grows by 0.5
    /// per star; completion here leaves starSequence unchanged.
    /// </summary>
    private void AnimateGainStarTutorial2(GameObject go)
    {
        Vector3 screenPos = Scene.SceneCamera.WorldToScreenPoint(go.transform.position);
        Vector3 worldPos = cam.ScreenToWorldPoint(screenPos);

        Vector3 destination = rotateRoot.position + Vector3.back * 5f;
        worldPos.z = destination.z - 2;
        go.transform.position = worldPos;

        Vector3 originalScale = go.transform.localScale;
        var sequence = new Sequence(new SequenceParms()
            .OnComplete((TweenDelegate.TweenCallback)delegate
            {
                go.transform.localScale = originalScale;
            }));

        float randomXPoint = UnityEngine.Random.Range(0.5f, 2f);
        float randomYPoint = UnityEngine.Random.Range(-1f, -1.5f);
        bool isRight = UnityEngine.Random.Range(0, 2) == 0;
        if (!isRight)
        {
            randomXPoint *= -1f;
        }

        Vector3[] path = new Vector3[2];
        path[0] = new Vector3(worldPos.x + randomXPoint, worldPos.y - randomYPoint, worldPos.z);
        path[1] = destination;

        float insertTweenTime = UnityEngine.Random.Range(0.5f,0.6f);

        TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))
             .Ease(EaseType.Linear).OnComplete((TweenDelegate.TweenCallback)delegate
            {
                if (OnArrivedStarPoint != null)
                {
                    OnArrivedStarPoint();
                }
                StarAnimCount--;
                BMPool.Abandon(go);
            });

        float duration = UnityEngine.Random.Range(1.2f, 1.5f);
        sequence.Insert(insertTweenTime, HOTween.To(go.transform, duration + starSequence,
            parms));
        sequence.Play();
        starSequence += 0.5f;
    }

    /// <summary>
    /// Shifts the container left by its half width minus half a tile gap. If each tile spans one
    /// gap, the board covers 8 gaps, halfWidth is 4 gaps and the shift of 3.5 gaps centers tile
    /// columns 0 to 7 on the parent. When the aspect (width over height) exceeds 0.6, only 0.18 gap
    /// is subtracted, moving the board a further 0.32 gap left.
    /// </summary>
    private void AlignBoard()
    {
        Bounds bd = Scene.GetBound(boardContainer.gameObject);
        float halfWidth = bd.extents.x;

        if(Camera.main.aspect > 0.6f)
        {
            boardContainer.localPosition = Vector3.left * (halfWidth - HexaConst.TILE_GAP * 0.5f * 0.36f);
        }
        else
        {
            boardContainer.localPosition = Vector3.left * (halfWidth - HexaConst.TILE_GAP * 0.5f);
        }
    }
    #endregion
}
