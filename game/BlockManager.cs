/*
 * Builds the tray of blocks the player places, choosing DEFAULT_BLOCK_COUNT types either from a
 * preset sequence string or by weighted random draws from a difficulty table. It takes Block
 * instances from BMPool and moves them onto seat positions that are computed once in Awake.
 * GenerateBlocks and GenerateList rebuild the tray instantly. UpdateList rebuilds it the same way
 * but returns a playing HOTween sequence that slides the blocks into their seats. Every rebuild
 * first returns the previous blocks to the pool through ClearBlocks. The level used for table rows
 * and type unlocks is placedBlockCount / 3 + 1 from the saved record.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Data;
using BMCommon;
using Holoville.HOTween;

public class BlockManager : MonoBehaviour {

    #region SerializeField
    [SerializeField]
    private Camera cam;

    [SerializeField]
    private Transform blockContainer;
	#endregion

    #region const
    private const int DEFAULT_BLOCK_COUNT = 3;
    #endregion

    #region variable
    /// <summary>
    /// Current tray in seat order; entry i is moved to seatPositions[i].
    /// </summary>
    private List<Block> blocks;
	private int occupancyRate = 0;
    /// <summary>
    /// Weight rows by level band: row 0 for levels 1–2, row 1 for levels 3–15 and row 2 after that,
    /// each holding one weight per BLOCK_DIFFICULTY index.
    /// </summary>
    private byte[][] difficulty;
    /// <summary>
    /// Four local positions: indices 0–2 are the tray seats, and index 3 is where every new block
    /// is first placed before alignment moves it.
    /// </summary>
    private List<Vector3> seatPositions;
    /// <summary>
    /// Preset sequence from GetBlockData: dash-separated groups, each holding one tray's two-digit
    /// type codes. It is refreshed only for the "A" data postfix and otherwise keeps its last
    /// value.
    /// </summary>
    private string blockData;
    #endregion

    #region property
    public List<Block> Blocks
    {
        get { return blocks; }
    }

    public bool IsRotateMode { get; set; }
    #endregion

    #region MonoBehavior Function
    /// <summary>
    /// Seats are computed once here from the camera viewport, so cam must be assigned before Awake
    /// runs.
    /// </summary>
    private void Awake() {
		blocks = new List<Block> ();
        InitSeatPositions();
    }
    #endregion

    #region Public Method
    public void GenerateBlocks()
    {
        // Always resets to the normal table; a new preset is drawn only when the data postfix is
        // "A".
        difficulty = DataContainer<Data.Root>.Data.gameData.difficulty_normal;

        if(DataContainer<Data.Root>.GetPostfix() == "A")
        {
            blockData = GetBlockData();
        }

        GenerateList(difficulty);
    }

    /// <summary>
    /// Restores a saved tray of {type, rotation} pairs through the int[][] overload of
    /// GenerateList.
    /// </summary>
    public void GenerateBlocks(int[][] _blockManagerState)
    {
        GenerateList(_blockManagerState);
    }

    /// <summary>
    /// Each entry is {type, rotation}; a block comes back turned as Block.Rotate leaves it, and a
    /// NONE type still takes a slot so later seats keep their indices.
    /// </summary>
    private void GenerateList(int[][] _blockManagerState)
    {
        ClearBlocks();

        for (int i = 0; i < _blockManagerState.Length; i++)
        {
            var type = (HexaConst.BLOCK_TYPE)_blockManagerState[i][0];
            var rotation = (Block.ROTATION)_blockManagerState[i][1];

            if (type == HexaConst.BLOCK_TYPE.NONE)
            {
                blocks.Add(GetEmptyBlock());
            }
            else
            {
                var block = GetBlock(type);
                // RotateMatrix runs once per quarter turn so the tile layout matches the drawn
                // angle; for example, rotation 2 turns the matrix twice and sets the block to -180
                // degrees about z.
                for (int r = 0; r < (int)rotation; r++)
                {
                    block.RotateMatrix();
                }
                block.transform.localEulerAngles = Vector3.back * 90f * (int)rotation;
                foreach (BlockTile tile in block.Tiles)
                {
                    // Tiles get the opposite z angle so their sprites stay upright; for rotation 1
                    // the block sits at -90 and each tile at +90.
                    tile.transform.localEulerAngles = Vector3.forward * 90f * (int)rotation;
                }
                blocks.Add(block);
            }
        }

        AlignBlocks();
    }

    /// <summary>
    /// Builds a fresh tray from the given table: a preset group when IsEditedBlock allows it,
    /// otherwise three random blocks that are not all one type and hold at most one T9_1. The
    /// blocks then snap into their seats.
    /// </summary>
    public void GenerateList(byte[][] _difficulty)
    {
        // Stored first so that the GetRandomBlockTileCount calls made inside GetBlock below read
        // this table.
        difficulty = _difficulty;
        ClearBlocks();

        if(IsEditedBlock())
        {
            EditedBlocks();
        }
        else
        {
            for (int i = 0; i < DEFAULT_BLOCK_COUNT; i++)
            {
                blocks.Add(GetBlock());
                // Called after each Add, but it acts only once three blocks are in the list.
                ExceptSameBlock();
            }

            CheckValidateBlock();
        }
        AlignBlocks();
    }

    /// <summary>
    /// Returns a random entry of gameData.blocks, or null when that array is null or empty.
    /// </summary>
    private string GetBlockData()
    {
        if (DataContainer<Data.Root>.Data.gameData.blocks == null)
            return null;

        if (DataContainer<Data.Root>.Data.gameData.blocks.Length == 0)
            return null;

        var index = BMTool.Rand(0, DataContainer<Data.Root>.Data.gameData.blocks.Length);
        var data = DataContainer<Data.Root>.Data.gameData.blocks[index];

        //중복 방지
        if (DataContainer<Data.Root>.Data.gameData.blocks.Length > 1 &&
            data == blockData)
        {
            // When the draw equals the current preset, the neighbouring entry is used instead:
            // index 4 falls back to 3, and index 0 moves up to 1.
            if (index > 0)
            {
                data = DataContainer<Data.Root>.Data.gameData.blocks[index - 1];
            }
            else
            {
                data = DataContainer<Data.Root>.Data.gameData.blocks[index + 1];
            }
        }
        return data;
    }

    /// <summary>
    /// Same selection as GenerateList(byte[][]), but blocks tween from the spawn point to their
    /// seats. The caller gets the sequence already playing and can wait on it.
    /// </summary>
    public Sequence UpdateList(byte[][] _difficulty)
    {
        difficulty = _difficulty;
        ClearBlocks();

        if (IsEditedBlock())
        {
            EditedBlocks();
        }
        else
        {
            for (int i = 0; i < DEFAULT_BLOCK_COUNT; i++)
            {
                blocks.Add(GetBlock());
                ExceptSameBlock();
            }

            CheckValidateBlock();
        }

        return AnimateAlignBlocks();
    }

    /// <summary>
    /// 모든 블록을 반환하는 메서드
    /// </summary>
    private void ClearBlocks()
    {
        // Each block goes back to BMPool before the list is emptied, so the next fill starts from
        // an empty tray.
        foreach (Block b in blocks)
        {
            b.Abandon();
        }
        blocks.Clear();
    }
    #endregion

    #region Private Method
    /// <summary>
    /// A preset applies only while it still has a group for the current level. With
    /// placedBlockCount 7 the level is 7 / 3 + 1 = 3, so at least three dash-separated groups are
    /// needed.
    /// </summary>
    private bool IsEditedBlock()
    {
        if (DataContainer<Data.Root>.Data.gameData.blocks == null)
            return false;

        if (DataContainer<Data.Root>.Data.gameData.blocks.Length <= 0)
            return false;

        if (blockData == string.Empty || blockData == null)
            return false;

        if (blockData.Split('-').Length <= 0)
            return false;

        if (blockData.Split('-').Length < DataContainer<Data.Root>.Data.gameData.record.placedBlockCount / 3 + 1)

            return false;

        return true;
    }

    private void EditedBlocks()
    {
        int placedBlockCount = DataContainer<Data.Root>.Data.gameData.record.placedBlockCount;
        // Takes group placedBlockCount / 3, counted from zero, and parses three two-digit codes
        // from it. For example, group "010203" yields types 1, 2 and 3. Preset trays skip the
        // duplicate and T9_1 checks.
        string blockSet = blockData.Split('-')[placedBlockCount/3];

        for (int i = 0; i<DEFAULT_BLOCK_COUNT; i++)
        {
            var type = (HexaConst.BLOCK_TYPE)Int32.Parse(blockSet.Substring(i * 2, 2));
            blocks.Add(GetBlock(type));
        }
    }

    private Block GetEmptyBlock()
    {
        HexaConst.BLOCK_TYPE randType;
        // Fills a NONE slot with a random-type block that is parked at the spawn point and handed
        // back to BMPool before being returned.
        var block = BMPool.GetItem<Block>("block", blockContainer);
        HexaConst.BLOCK_DIFFICULTY randBlockTileCount = GetRandomBlockTileCount();
        randType = GetRandomBlockType(randBlockTileCount);
        block.GenerateBlock(randType, Block.ROTATION.NONE);
        block.transform.localPosition = seatPositions[3];
        block.transform.localScale = HexaConst.BLOCK_GEN_SIZE;
        block.Abandon();
        return block;
    }

    /// <summary>
    /// 블록을 가져오는 메서드
    /// </summary>
    /// <returns>블록 인스턴스</returns>
    private Block GetBlock()
    {
        return GetBlock(HexaConst.BLOCK_TYPE.NONE);
    }

    private Block GetBlock(HexaConst.BLOCK_TYPE _type)
    {
        // NONE means "draw a weighted random type": a tile-count tier first, then a shape within
        // that tier.
        HexaConst.BLOCK_TYPE randType = _type;

        var block = BMPool.GetItem<Block>("block", blockContainer);

        if (randType == HexaConst.BLOCK_TYPE.NONE)
        {
            HexaConst.BLOCK_DIFFICULTY randBlockTileCount = GetRandomBlockTileCount(); //1, 2, 3, 4, 5갯수 중 (유저난이도에 따라)랜덤하게 뽑음
            randType = GetRandomBlockType(randBlockTileCount); //(유저난이도에 따라)해당 갯수의 블록 중 랜덤하게 뽑음
        }

        block.GenerateBlock(randType, Block.ROTATION.NONE);
		block.transform.localPosition = seatPositions[3];
        // Rotation is reset because a pooled block may keep the angle given to it by a restored
        // tray.
        block.transform.localRotation = Quaternion.identity;
		block.transform.localScale = HexaConst.BLOCK_GEN_SIZE;

        // Child colliders are switched on for every block built here.
        block.SetEnableChildCollider(true);

        return block;
    }

    /// <summary>
    /// 블록 각 좌석 위치 초기화 하는 메서드
    /// </summary>
    private void InitSeatPositions() {
        // 카메라 뷰포트 활용한 1번째 x값 지정
        Vector3 vRightEdge = cam.ViewportToWorldPoint(new Vector3(1f, 1f, 1f));

        // 각 좌석의 x값 설정..
        seatPositions = new List<Vector3>
        {
            Vector3.right * -2,
            Vector3.right * (1.4f),
            Vector3.right * (4.8f),
            Vector3.right * (vRightEdge.x + 3 - 50)
        };
    }
    /// <summary>
    /// 블록의 타일 갯수를 가져오는 메서드
    /// </summary>
    /// <returns>블록 난이도</returns>
    HexaConst.BLOCK_DIFFICULTY GetRandomBlockTileCount()
    {
        // The roll is compared against running sums of the table row. With weights {40, 30, 20,
        // 10, 0}, a roll of 75 passes 40 and 70 and stops at 90, giving index 2.
        int roll = BMCommon.BMTool.Rand(0, 100);

        // COUNT stays as the result only if the roll is not below the total of all weights.
        HexaConst.BLOCK_DIFFICULTY bd = HexaConst.BLOCK_DIFFICULTY.COUNT;

        int sum = 0;


        byte[] table = null;

        // Falls back to the normal table when nothing set one, for example when GetEmptyBlock runs
        // during a restore.
        if (difficulty == null)
        {
            difficulty = DataContainer<Data.Root>.Data.gameData.difficulty_normal;
        }

        // Levels 1–2 (placedBlockCount 0–5) use row 0, levels 3–15 (6–44) use row 1, and later
        // levels use row 2.
        if (DataContainer<Data.Root>.Data.gameData.record.placedBlockCount/3 + 1 <= 2)
        {
            table = difficulty[0];
        }
        else if (DataContainer<Data.Root>.Data.gameData.record.placedBlockCount/3 + 1 <= 15)
        {
            table = difficulty[1];
        }
        else
        {
            table = difficulty[2];
        }
        for (int i = 0; i < table.Length; i++)
        {
            sum += table[i];

            if (roll < sum)
            {
                bd = (HexaConst.BLOCK_DIFFICULTY)i;
                break;
            }
        }

        return bd;
    }

    /// <summary>
    /// (유저난이도에 따라)블록의 타입에 해당 갯수를 넘겨줬을때 타입(HexaConst.BLOCK_TYPE)을 리턴해주는 함수
    /// </summary>
    HexaConst.BLOCK_TYPE GetRandomBlockType(HexaConst.BLOCK_DIFFICULTY bd)
    {
        /// 유저 난이도에 따라..
        int level = DataContainer<Data.Root>.Data.gameData.record.placedBlockCount/3 + 1;

        // Each tier has a fixed base shape and unlocks extra shapes by level. For example, at
        // level 5 an L3 draw chooses from T5_2, T4_5 and T4_3.
        List<HexaConst.BLOCK_TYPE> candidates = new List<HexaConst.BLOCK_TYPE>();

        switch (bd)
        {
            case HexaConst.BLOCK_DIFFICULTY.L1:
                {
                    candidates.Add(HexaConst.BLOCK_TYPE.T1_1);

                    candidates.Add(HexaConst.BLOCK_TYPE.T2_1);

                    candidates.Add(HexaConst.BLOCK_TYPE.T2_2);

                }
                break;
            case HexaConst.BLOCK_DIFFICULTY.L2:
                {
                    candidates.Add(HexaConst.BLOCK_TYPE.T3_1);
                    candidates.Add(HexaConst.BLOCK_TYPE.T3_2);
                    candidates.Add(HexaConst.BLOCK_TYPE.T3_3);
                    candidates.Add(HexaConst.BLOCK_TYPE.T3_4);

                    candidates.Add(HexaConst.BLOCK_TYPE.T4_1);
                    candidates.Add(HexaConst.BLOCK_TYPE.T4_2);
                }
                break;
            case HexaConst.BLOCK_DIFFICULTY.L3:
                {
                    candidates.Add(HexaConst.BLOCK_TYPE.T5_2);
                    if (level >= 3)
                        candidates.Add(HexaConst.BLOCK_TYPE.T4_5);

                    if (level >= 5)
                        candidates.Add(HexaConst.BLOCK_TYPE.T4_3);

                    if (level >= 7)
                        candidates.Add(HexaConst.BLOCK_TYPE.T4_4);
                }
                break;
            case HexaConst.BLOCK_DIFFICULTY.L4:
                {
                    candidates.Add(HexaConst.BLOCK_TYPE.T9_1);
                    if (level >= 3)
                        candidates.Add(HexaConst.BLOCK_TYPE.T5_3);
                }
                break;
            case HexaConst.BLOCK_DIFFICULTY.L5:
                {
                    candidates.Add(HexaConst.BLOCK_TYPE.T5_1);

                    if (level >= 16)
                        candidates.Add(HexaConst.BLOCK_TYPE.T4_6);

                    if (level >= 20)
                        candidates.Add(HexaConst.BLOCK_TYPE.T4_7);
                }
                break;
        }

        // Every candidate in the tier has the same chance.
        return candidates[BMCommon.BMTool.Rand(0, candidates.Count)];
    }

    /// <summary>
    /// BlockManager의 bock 중 3개가 모두 같은 타입이면 3개의 블록 다른 타입으로 발생시키는 함수
    /// </summary>
    private void ExceptSameBlock()
    {
        // With fewer than three blocks there is nothing to compare yet.
        if (blocks.Count < DEFAULT_BLOCK_COUNT)
            return;

        int same_cnt = blocks.FindAll(b => b.Type == blocks[0].Type).Count;

        if (same_cnt == DEFAULT_BLOCK_COUNT)
        {
            // Only the last block is redrawn, and the check recurses until the three types no
            // longer all match. Each redraw is independent, so the recursion depth is random.
            int index = blocks.Count - 1;
            blocks[index].Abandon();
            blocks.RemoveAt(index);
            blocks.Add(GetBlock());

            ExceptSameBlock();
        }
    }

    /// <summary>
    /// 블록생성 후 GetRandomBlockTileCount();, GetRandomBlockType(randBlockTileCount);이 옳바르지 않을 경우 블록을 바꿔주는 메서드
    /// </summary>
    private void CheckValidateBlock()
    {
        // More than one T9_1 triggers a full redraw of all three blocks, repeated until at most
        // one T9_1 remains.
        int t9Count = blocks.FindAll(b => b.Type == HexaConst.BLOCK_TYPE.T9_1).Count;

        while (t9Count > 1)
        {
            ClearBlocks();

            for (int i = 0; i < DEFAULT_BLOCK_COUNT; i++)
            {
                blocks.Add(GetBlock());
                ExceptSameBlock();
            }
            
            t9Count = blocks.FindAll(b => b.Type == HexaConst.BLOCK_TYPE.T9_1).Count;
        }
    }
	#endregion

	#region 인디케이터
    public void StartIndicator()
    {
    }

    public void StopIndicator()
    {
    }

    public void StartIndicatorRing()
    {
    }
	#endregion

	#region Action: Align(정렬)
    private Sequence AnimateAlignBlocks()
    {
        Sequence sequence = new Sequence();

        int blockIndex = 0;
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].Type == HexaConst.BLOCK_TYPE.NONE)
                continue;

            // All moves are inserted at time 0, so the blocks slide together over 0.2 s.
            TweenParms moveTweenParms = new TweenParms().Prop("localPosition", seatPositions[i]).Ease(EaseType.EaseOutQuad);
            sequence.Insert(0f, HOTween.To(blocks[i].transform, 0.2f, moveTweenParms));
            // Index counts only non-NONE blocks. With types {A, NONE, B}, block B goes to seat 2
            // but gets Index 1.
            blocks[i].Index = blockIndex;
            ++blockIndex;
        }

        sequence.Play();

        return sequence;
    }

    /// <summary>
    /// Instant counterpart of AnimateAlignBlocks with the same seat and Index rules.
    /// </summary>
    private void AlignBlocks()
    {
        int blockIndex = 0;
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].Type == HexaConst.BLOCK_TYPE.NONE)
                continue;

            blocks[i].transform.localPosition = seatPositions[i];
            blocks[i].Index = blockIndex;
            ++blockIndex;
        }
    }
	#endregion
}
