using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BMCommon;
using UnityEngine;
using Xunit;
using T = HexaConst.BLOCK_TYPE;

// The rules the game rests on, related cases grouped, through the scene the start builds.
public class RuleTests : GameTest
{
    // Board state entries are {type, colour, hasBlock, hasStar}; type 1 BASIC, 2 DISABLE.
    static int[][] BoardOf(IEnumerable<int> filled, IEnumerable<int> disabled = null)
    {
        var f = new HashSet<int>(filled);
        var d = new HashSet<int>(disabled ?? new int[0]);
        return Enumerable.Range(0, 64).Select(i => d.Contains(i) ? new[] { 2, -1, 0, 0 } : f.Contains(i) ? new[] { 1, 0, 1, 0 } : new[] { 1, -1, 0, 0 }).ToArray();
    }

    static IEnumerable<int> Row(int y) { return Enumerable.Range(8 * y, 8); }
    static IEnumerable<int> Col(int x) { return Enumerable.Range(0, 8).Select(y => 8 * y + x); }
    static IEnumerable<int> All(params IEnumerable<int>[] parts) { return parts.SelectMany(p => p).Distinct(); }

    void SetUp(IEnumerable<int> filled, params T[] tray)
    {
        hexa.board.GenerateBoard(BoardOf(filled));
        hexa.blockManager.GenerateBlocks(tray.Select(t => new[] { (int)t, 0 }).ToArray());
    }

    int[] Filled() { return hexa.board.Tiles.Where(t => t.HasBlock).Select(t => t.Index).ToArray(); }

    [Fact]
    public void BlockFitsOnlyOnFreeTilesInsideTheBoard()
    {
        Start();
        var none = new int[0];
        var allButTopRow = Enumerable.Range(0, 56);
        var allButRightColumn = Enumerable.Range(0, 64).Where(i => i % 8 != 7);
        var allButTopRight3x3 = Enumerable.Range(0, 64).Where(i => i / 8 < 5 || i % 8 < 5);
        var cases = new (IEnumerable<int> filled, T block, int spots)[]
        {
            (none, T.T1_1, 64), (none, T.T4_1, 40), (none, T.T3_2, 48), (none, T.T9_1, 36),
            (new[] { 27 }, T.T1_1, 63), (new[] { 27 }, T.T9_1, 27),
            (allButTopRow, T.T1_1, 8), (allButTopRow, T.T4_1, 5), (allButTopRow, T.T2_2, 0),
            (allButRightColumn, T.T2_2, 7), (allButRightColumn, T.T2_1, 0), (allButTopRight3x3, T.T9_1, 1),
        };
        foreach (var c in cases)
        {
            SetUp(c.filled, c.block, T.T1_1);
            Assert.True(c.spots == hexa.CheckCanPlaceCurrentBlocksOnBoard(Tray(0)), c.block + " on " + c.filled.Count() + " filled: expected " + c.spots);
        }

        // Dropped so that it would reach past the right edge (a line from column 5) or the top edge (upright from row 7):
        // it goes back to its seat and the board stays empty.
        foreach (var (block, tile) in new[] { (T.T4_1, 5), (T.T2_2, 57) })
        {
            SetUp(none, block, T.T1_1);
            Drag(Tray(0), tile);
            Assert.Equal(RECYCLE_STATE.OCCUPIED, Tray(0).State);
            Assert.Empty(Filled());
        }
    }

    [Fact]
    public void FullRowsAndColumnsClearTogether()
    {
        Start();
        var cases = new (IEnumerable<int> filled, int lines)[]
        {
            (All(Row(3), new[] { 0 }), 1),
            (All(Col(5), new[] { 0 }), 1),
            (All(Row(3), Col(5), new[] { 0 }), 2),                   // the shared cell 29 counts for both
            (All(Row(0), Row(1), Col(7), new[] { 20 }), 3),
            (All(Row(3).Where(i => i != 31), Col(5).Where(i => i != 61)), 0),
            (Enumerable.Range(0, 64), 16),
        };
        foreach (var c in cases)
        {
            SetUp(c.filled, T.T1_1);
            var full = hexa.board.Tiles.Where(t => t.HasBlock).Select(t => t.Index)
                .Where(i => Row(i / 8).All(c.filled.Contains) || Col(i % 8).All(c.filled.Contains)).ToList();
            Assert.Equal(c.lines, hexa.board.CheckAndRemoveEachLines()[0]);
            Assert.Equal(c.filled.Except(full).OrderBy(i => i), Filled());
        }
    }

    [Fact]
    public void PlacementScoresTilesPlusLineBonus()
    {
        Start();
        var cases = new (IEnumerable<int> filled, T block, int tile, int score)[]
        {
            (new[] { 63 }, T.T4_2, 0, 4),
            (All(Row(0).Where(i => i != 7), new[] { 63 }), T.T1_1, 7, 1 + 10),
            (All(Row(0), Col(0), new[] { 63 }).Where(i => i != 0), T.T1_1, 0, 1 + 60),
            (All(Row(0), Row(1), Col(7), new[] { 20 }).Where(i => i != 7 && i != 15), T.T2_2, 7, 2 + 120),
        };
        foreach (var c in cases)
        {
            SetUp(c.filled, c.block, T.T1_1);
            int before = hexa.CurrentScore;
            Drag(Tray(0), c.tile);
            Engine.Run(2f);
            Assert.True(c.score == hexa.CurrentScore - before, c.block + " at " + c.tile + ": expected +" + c.score + ", got +" + (hexa.CurrentScore - before));
        }
    }

    // Size band of each BLOCK_TYPE (L1..L5 = 0..4).
    static readonly int[] Band = { 0, 0, 0, 1, 1, 1, 1, 1, 1, 2, 2, 2, 4, 4, 4, 2, 3, 3 };

    static byte[] Only(int band) { var r = new byte[5]; r[band] = 100; return r; }

    [Fact]
    public void RefillTableFollowsSetAndOccupancy()
    {
        Start();
        var gd = DataContainer<Data.Root>.Data.gameData;
        // Each case's (table, row) draws sizes that no neighbouring table or row would (bands with several shapes at the
        // levels where they may be read, so a wrong pick fails instead of redrawing forever).
        gd.difficulty_easy = new[] { Only(1), Only(0), Only(2) };
        gd.difficulty_normal = new[] { Only(0), Only(1), Only(2) };
        gd.difficulty_hard = new[] { Only(1), Only(3), Only(2) };
        gd.blocks = null;   // no scripted sets
        var disabled = Enumerable.Range(60, 4);   // 60 BASIC tiles, so 27 blocks are 45 %, 18 are 30 %
        var fill = Enumerable.Range(0, 32).Where(i => i % 8 < 7).ToList();
        var cases = new (int placed, int blocks, int band, string label)[]
        {
            (2, 29, 0, null),       // set 2: no occupancy table (normal, row 0), difficulty untouched
            (5, 27, 0, "easy"),     // set 3, 45 %
            (5, 26, 1, "normal"),   // 43 %
            (5, 18, 1, "normal"),   // 30 %
            (5, 17, 3, "hard"),     // 28 %
            (41, 17, 3, "hard"),    // set 15: still row 1
            (44, 18, 2, "normal"),  // set 16: row 2
        };
        foreach (var c in cases)
        {
            hexa.CurrentDifficulty = null;
            Record.placedBlockCount = c.placed;
            hexa.board.GenerateBoard(BoardOf(fill.Take(c.blocks - 1), disabled));
            hexa.blockManager.GenerateBlocks(new[] { new[] { 0, 0 }, new[] { -1, -1 }, new[] { -1, -1 } });
            Drag(Tray(0), 40);
            Engine.Run(1f);
            string at = "placed " + (c.placed + 1) + ", " + c.blocks + " blocks: ";
            Assert.True(c.placed / 3 + 2 == hexa.SetNumber, at + "set " + hexa.SetNumber);
            Assert.True(c.label == hexa.CurrentDifficulty, at + "difficulty " + hexa.CurrentDifficulty);
            var types = hexa.blockManager.Blocks.Select(b => b.Type).ToList();
            Assert.True(types.All(t => Band[(int)t] == c.band), at + "drew " + string.Join(",", types));
        }
    }

    [Fact]
    public void DrawnSetsHaveAtMostOne3x3AndNeverThreeAlike()
    {
        Start();
        Record.placedBlockCount = 30;   // set 11: random sets (the scripts are 8 sets long)
        foreach (int band in new[] { 3, 0 })   // L4 = {T9_1, T5_3}; L1 = {T1_1, T2_1, T2_2}
        {
            var table = new[] { Only(band), Only(band), Only(band) };
            for (int seed = 0; seed < 200; seed++)
            {
                BMTool.Seed = seed;
                hexa.blockManager.GenerateList(table);
                var types = hexa.blockManager.Blocks.Select(b => b.Type).ToList();
                Assert.True(types.Count == 3 && types.Count(t => t == T.T9_1) <= 1 && types.Distinct().Count() > 1,
                    "seed " + seed + ": " + string.Join(",", types));
            }
        }
    }

    [Fact]
    public void LevelFollowsScoresTimeAndGamesSinceBest()
    {
        Start();
        var setLevel = typeof(Hexa).GetMethod("SetLevel", BindingFlags.Instance | BindingFlags.NonPublic);
        // (level before, last score, score, last time, time, played count, best-achieved stage, best score, level after)
        var cases = new (int from, int last, int cur, int lastTime, int time, int played, int stage, int best, int to)[]
        {
            (0, 20000, 20000, 300, 300, 5, 5, 0, 3),      // the first game over only sets 3
            (3, 15000, 15000, 0, 0, 5, 1, 90000, 5),
            (3, 14999, 15000, 0, 0, 5, 1, 90000, 4),
            (3, 0, 0, 180, 180, 5, 1, 90000, 5),
            (3, 0, 0, 179, 180, 5, 1, 90000, 1),
            (3, 10000, 10000, 0, 0, 5, 1, 90000, 4),
            (3, 0, 6000, 0, 0, 5, 5, 5000, 4),            // played count at the best's stage and the best beaten
            (3, 0, 5000, 0, 0, 5, 5, 5000, 3),
            (3, 2999, 2999, 0, 0, 5, 5, 90000, 1),
            (3, 4000, 4000, 0, 0, 15, 5, 90000, 1),       // ten games since the best
            (3, 4000, 4000, 0, 0, 14, 5, 90000, 2),
            (3, 4999, 4999, 0, 0, 5, 5, 90000, 2),
            (3, 5000, 4000, 0, 0, 5, 5, 90000, 3),
        };
        foreach (var c in cases)
        {
            hexa.Level = c.from;
            var r = Record;
            r.lastScore = c.last; r.lastPlayedTime = c.lastTime; r.playedCount = c.played; r.bestScoreAchievedStage = c.stage; r.bestScore = c.best;
            hexa.PlayTime = c.time;
            hexa.UpdateScore(c.cur - hexa.CurrentScore);
            setLevel.Invoke(hexa, null);
            Assert.True(c.to == hexa.Level, c + ": level " + hexa.Level);
        }
    }

    [Fact]
    public void SavedGameNeedsEverySavedField()
    {
        Start();
        Assert.True(hexa.HasSavedGame());   // a new game is saved at once
        var unset = new Action<Data.Record>[]
        {
            r => r.currentScore = -1, r => r.setNumber = -1, r => r.placedBlockCount = -1, r => r.playTime = -1,
            r => r.occupancyRate = -1, r => r.boardState = null, r => r.blockManagerState = null,
        };
        for (int i = 0; i < unset.Length; i++)
        {
            unset[i](Record);
            Assert.False(hexa.HasSavedGame(), "field " + i + " unset");
            DataContainer<Data.Root>.Data.gameData.LoadContext();
            Assert.True(hexa.HasSavedGame());
        }
    }

    // Blockers at x 3, 7 on even rows and x 0, 4 on odd rows: no row has four free in a line, column 1 is free.
    static readonly int[] NoRowOfFour = Enumerable.Range(0, 8).SelectMany(y => y % 2 == 0 ? new[] { 8 * y + 3, 8 * y + 7 } : new[] { 8 * y, 8 * y + 4 }).ToArray();

    [Fact]
    public void GameEndsOnlyWhenNoRotationFitsEither()
    {
        foreach (bool fullGauge in new[] { true, false })
        {
            Start();
            SetUp(NoRowOfFour, T.T1_1, T.T4_1);
            Assert.Equal(0, hexa.CheckCanPlaceCurrentBlocksOnBoard(Tray(1)));
            hexa.rotateHandler.GaugeCount = fullGauge ? 6 : 0;
            Drag(Tray(0), 2);
            Engine.Run(10f);
            Assert.Equal(fullGauge ? Hexa.STATE.PLAY : Hexa.STATE.OVER, hexa.GameState);
            Assert.Equal(!fullGauge, Open("ResultPopup"));
            Assert.Equal((1, Block.ROTATION.A0), (Tray(1).Matrix.GetLength(0), Tray(1).Rotation));   // probing the turns leaves the block as it was
        }
    }

    // A 3x3 fits nowhere: each window holds one of these.
    static readonly int[] No3x3 = { 18, 21, 42, 45 };

    [Fact]
    public void AResumedGameKeepsItsTurnsAndTheClearedBoardBonus()
    {
        // The line turned with the one charge, then the single placed in rotate mode: the line now fits only turned.
        Start();
        SetUp(NoRowOfFour, T.T1_1, T.T4_1);
        hexa.rotateHandler.GaugeCount = 6;
        hexa.rotateHandler.SetGauge();
        Tap("Rotate");
        Block line = Tray(1);
        Press(line); Release(Screen(line.transform.position));
        var turned = (line.transform.localEulerAngles, line.Tiles[0].transform.localEulerAngles);
        Drag(Tray(0), 2);
        Start();
        line = Tray(1);
        Assert.Equal((Hexa.STATE.PLAY, Block.ROTATION.A90, 4), (hexa.GameState, line.Rotation, line.Matrix.GetLength(0)));
        Assert.Equal(turned, (line.transform.localEulerAngles, line.Tiles[0].transform.localEulerAngles));
        Drag(line, 25);
        Assert.Equal(new[] { 1, 2, 9, 17, 25 }, Filled().Except(NoRowOfFour).OrderBy(i => i));

        // Emptying the board: the +300 added after the move is saved too.
        Start();
        SetUp(Row(0).Skip(1), T.T1_1);
        Drag(Tray(0), 0);
        Engine.Run(1f);
        Start();
        Assert.Equal(1 + 10 + 300, hexa.CurrentScore);
    }

    [Fact]
    public void ContinueIsOfferedFromScore100WhenNotUsed()
    {
        // (score before the last placement, continue used, online, continue offered); the placement adds 1 and leaves a
        // 3x3 that fits nowhere. Offline the offer is skipped.
        foreach (var (score, used, online, offered) in new[] { (99, false, true, true), (98, false, true, false), (99, true, true, false), (99, false, false, false) })
        {
            Start();
            Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            SetUp(No3x3, T.T1_1, T.T9_1);
            hexa.UpdateScore(score);
            Record.didContinued = used;
            Drag(Tray(0), 0);
            Engine.Run(2f);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            string which = score + 1 + (used ? " used" : "") + (online ? "" : " offline");
            Assert.True(offered == Open("ContinuePopup"), which + ": continue popup " + Open("ContinuePopup"));
            if (!offered)
            {
                Engine.Run(7f);
                Assert.True(Open("ResultPopup") && !Open("ContinuePopup"), which + ": no result popup");
            }
        }
    }

    // Protocol buffer bytes by hand: a tag, then a length-delimited body (short bodies and field numbers < 16 only).
    static byte[] Len(int field, params byte[][] body)
    {
        var b = body.SelectMany(x => x).ToArray();
        return new[] { (byte)(field << 3 | 2), (byte)b.Length }.Concat(b).ToArray();
    }

    static byte[] Str(int field, string s) { return Len(field, Encoding.UTF8.GetBytes(s)); }
    static byte[] Raw(params int[] bytes) { return bytes.Select(b => (byte)b).ToArray(); }

    static Data.GameData Read(params byte[][] parts)
    {
        var root = (Data.Root)new DataBuilder().Deserialize(new MemoryStream(parts.SelectMany(p => p).ToArray()), null, typeof(Data.Root));
        return root.gameData;
    }

    static string Show(byte[][] a) { return a == null ? "null" : string.Join("|", a.Select(x => string.Join(",", x))); }

    [Fact]
    public void DataBuilderMergesSplitRunsAndSkipsUnknownWireTypes()
    {
        // Within one GameData message: runs of fields 2 and 6 split by other fields append in order; a second key overwrites.
        var gd = Read(Len(1, Str(1, "a"), Str(2, "\x01\x02"), Str(3, "\x09"), Str(6, "x"), Str(2, "\x03"), Str(1, "b"), Str(6, "y"), Str(2, "\x04")));
        Assert.Equal("1,2|3|4", Show(gd.difficulty_easy));
        Assert.Equal("9", Show(gd.difficulty_normal));
        Assert.Equal(new[] { "x", "y" }, gd.blocks);
        Assert.Equal("b", gd.key);

        // Unknown fields of the other wire types (fixed64, fixed32, length-delimited, multi-byte varint) in Root and GameData.
        gd = Read(Raw(0x11, 1, 2, 3, 4, 5, 6, 7, 8), Str(3, "zz"),
            Len(1, Raw(0x48, 0x96, 0x01), Str(1, "k"), Raw(0x51, 1, 2, 3, 4, 5, 6, 7, 8), Str(6, "000102"),
                Str(11, "skip"), Raw(0x65, 1, 2, 3, 4), Str(4, "\x07")),
            Raw(0x2D, 1, 2, 3, 4));
        Assert.Equal("k", gd.key);
        Assert.Equal(new[] { "000102" }, gd.blocks);
        Assert.Equal("7", Show(gd.difficulty_hard));
    }
}
