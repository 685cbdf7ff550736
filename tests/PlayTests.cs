/*
 * Plays the game through the scene GameTest.Start builds and checks the results on tiles, tray
 * blocks, labels, the record and the captured log. Setup replaces the board and tray directly,
 * while Resume writes a mid-game save into the record before starting. Drag and TapBlock move
 * blocks as a finger would. Pic turns text rows into board-state rows and TrayOf turns type
 * numbers into tray-state rows, the same shapes the record saves. Watch steps single frames to
 * catch short-lived states such as a score that is still counting up or a word effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game played through the scene the start builds: start, new game, drag and drop, lines and score, refill, stars and
// rotation, hints, game over, continue, save and resume, tutorial, app pause.
public class PlayTests : GameTest
{
    // Nothing fits after an upright T3_2 on tile 0 (no 1x5 run, no 3x3 hole, no full line); the densest 4x4 is x 2-5, y 0-3.
    static readonly string[] Stuck = { "...o..o.", "..o..o..", "..o..o..", "..o..o..", "..o..o..", "..o..o..", "..o..o..", "..o..o.." };

    // A board picture, top row first ('.' empty, 'o' block, '*' block with a star); missing top rows are empty.
    static int[][] Pic(params string[] rows) => Enumerable.Range(0, 64).Select(i =>
    {
        // Index i is column i % 8 of row i / 8 counted from the bottom, so the last text row is
        // board row 0. With two rows, for example, index 9 reads rows[0][1].
        int r = rows.Length - 1 - i / 8;
        char c = r >= 0 && i % 8 < rows[r].Length ? rows[r][i % 8] : '.';
        // Each tile becomes { BASIC, 0, has block, has star }, and short or missing rows read as
        // empty.
        return new[] { (int)HexaConst.BOARD_TYPE.BASIC, 0, c == '.' ? 0 : 1, c == '*' ? 1 : 0 };
    }).ToArray();
    /// <summary>
    /// A negative type gets -1 in the second slot; any other type gets 0.
    /// </summary>
    static int[][] TrayOf(int[] types) => types.Select(t => new[] { t, t < 0 ? -1 : 0 }).ToArray();

    void Setup(string[] board, params int[] tray)
    {
        // The board and tray are replaced in place, so a test can skip whatever set was dealt.
        hexa.board.GenerateBoard(Pic(board));
        hexa.blockManager.GenerateBlocks(TrayOf(tray));
    }

    void Start(Action<Data.Record> set) { Start(true, set); }

    void Resume(int score, int placed, string[] board, int[] tray, int playTime = 0) => Start(r =>
    {
        // setNumber follows placed / 3 + 1, so three placed blocks resume in set 2.
        r.currentScore = score; r.placedBlockCount = placed; r.setNumber = placed / 3 + 1; r.playTime = playTime;
        r.occupancyRate = 0; r.didContinued = false; r.boardState = Pic(board); r.blockManagerState = TrayOf(tray);
    });

    int Occupied => hexa.blockManager.Blocks.Count(b => b.State == RECYCLE_STATE.OCCUPIED);
    bool Filled(params int[] tiles) => tiles.All(i => hexa.board.Tiles[i].HasBlock);
    /// <summary>
    /// Board reads tiles in index order, 'o' for a block. TrayTypes shows - for any seat that is
    /// not OCCUPIED.
    /// </summary>
    string Board => string.Concat(hexa.board.Tiles.Select(t => t.HasBlock ? 'o' : '.'));
    string TrayTypes => string.Join(" ", hexa.blockManager.Blocks.Select(b => b.State == RECYCLE_STATE.OCCUPIED ? b.Type.ToString() : "-"));
    static bool Near(Vector3 a, Vector3 b) => Mathf.Abs(a.x - b.x) < 0.01f && Mathf.Abs(a.y - b.y) < 0.01f;

    /// <summary>
    /// A press and release on the same spot with no move, which is a tap. The rotate charge uses
    /// such a tap to turn a block.
    /// </summary>
    void TapBlock(Block b) { Press(b); Release(Screen(b.transform.position)); }

    // The play-info panel (levels, time, difficulty, set, occupancy) opens only with cheats on.
    void OpenPlayInfo()
    {
        Environment.SetEnvironmentVariable("HEXA_CHEAT", "1");
        Tap("PlayInfo");
        // The variable is cleared right after the tap, and the panel's labels are still read later
        // in the tests.
        Environment.SetEnvironmentVariable("HEXA_CHEAT", null);
    }

    // Runs frame by frame, collecting what the probe sees.
    static HashSet<T> Watch<T>(float seconds, Func<IEnumerable<T>> probe)
    {
        var seen = new HashSet<T>();
        // Each step runs one frame and adds what the probe sees, so states that last only a frame
        // or two are still caught.
        for (float t = 0; t < seconds; t += Engine.DeltaTime) { Engine.Frame(); seen.UnionWith(probe()); }
        return seen;
    }
    IEnumerable<string> ScoreAndWords() => UnityEngine.Object.FindObjectsOfType<WordEffect>().Select(w => w.image.CurrentSpriteName)
        .Append(Label("currentScoreLabel"));

    [Fact]
    public void StartPlaysTutorialFirstThenNewGameWithLabelsAndMusic()
    {
        // A record without the tutorial cleared starts the tutorial, and the music plays.
        Start(tutorialCleared: false);
        Assert.True(hexa.tutorialManager.IsOn);
        Assert.Equal("- T3_3 -", TrayTypes);    // tutorial step 0
        Assert.Equal("A", Label("dataSetLabel"));
        Assert.Contains("[bgm] play bgm", log.ToString());

        // Starting again with the tutorial cleared gives a normal game: three blocks dealt and the
        // record's best on its label.
        Start(r => r.bestScore = 250);
        Assert.False(hexa.tutorialManager.IsOn);
        Assert.Equal(Hexa.STATE.PLAY, hexa.GameState);
        Assert.Equal(3, Occupied);
        Assert.Equal("250", Label("bestScoreLabel"));
        Assert.Equal("0", Label("currentScoreLabel"));
    }

    [Fact]
    public void NewGameSweepsInTheBoardAndDealsAScriptedSet()
    {
        Start();
        OpenPlayInfo();
        // A first placement makes the score nonzero, so the reset to 0 after Restart can be seen.
        Drag(Tray(0), 0);
        Assert.NotEqual("0", Label("currentScoreLabel"));
        log.GetStringBuilder().Clear();

        Tap("Restart");
        // The number of tiles showing their background is sampled every frame for a second. More
        // than ten different counts, ending at 64, show a gradual sweep.
        var shown = Watch(1f, () => new[] { hexa.board.Tiles.Count(t => t.tileBG.gameObject.activeSelf) });
        Assert.True(shown.Count > 10);          // the tiles' backgrounds appear diagonal by diagonal
        Assert.Equal(64, shown.Max());
        Assert.Equal(new string('.', 64), Board);
        Assert.Equal(3, Occupied);
        // The tray's types, written two digits each, must begin one of the scripted set strings,
        // such as 000102.
        string set = string.Concat(hexa.blockManager.Blocks.Select(b => ((int)b.Type).ToString("D2")));
        Assert.Contains(DataContainer<Data.Root>.Data.gameData.blocks, s => s.StartsWith(set));
        Assert.Equal("0", Label("currentScoreLabel"));
        Assert.Equal("1 Set", Label("setNumberLabel"));
        Assert.Contains("[sound] play start", log.ToString());

        // Two starts from the same record (tutorial played, no saved game) seed their games differently.
        hexa.SetDefaultSaveData();
        string saved = File.ReadAllText(prefsPath);
        var seeds = new HashSet<int>();
        for (int i = 0; i < 2; i++)
        {
            File.WriteAllText(prefsPath, saved);
            Assert.Contains("[sound] play start", RunStart());
            Engine.Reset();
            DataContainer<Data.Root>.Reload();
            seeds.Add(Record.lastSeed);
        }
        Assert.Equal(2, seeds.Count);
    }

    [Fact]
    public void DraggedBlockFollowsShadowsAndDropsOrSlidesBack()
    {
        Start();
        Setup(new[] { "o" }, 0, 1, 8);
        // Tray(2), type 8, is expected to cover tiles 18, 19, 26 and 27 when aimed at 18.
        Block square = Tray(2);
        Vector3 to = Aim(square, 18);
        Press(square); Move(to);
        Vector3 finger = Camera.main.ScreenToWorldPoint(to);
        // While dragged, the block sits 3.5 units above the finger at full scale, and its target
        // tiles show shadows.
        Assert.True(Near(finger + new Vector3(0, 3.5f, 0), square.transform.position));
        Assert.Equal(1f, square.transform.localScale.x, 2);
        Assert.All(new[] { 18, 19, 26, 27 }, i => Assert.True(hexa.board.Tiles[i].HasShadow));
        Release(to);
        Assert.True(Filled(18, 19, 26, 27));

        // On a filled tile (the single on tile 0) and off the board (the pair at the top of the screen): back to the seat.
        foreach (var (b, target) in new[] { (Tray(0), Aim(Tray(0), 0)), (Tray(1), new Vector3(360, 1250, 0)) })
        {
            Vector3 seat = b.transform.position;
            Press(b); Move(target); Release(target);
            Assert.True(Near(seat, b.transform.position));
            Assert.Equal(HexaConst.BLOCK_GEN_SIZE.x, b.transform.localScale.x, 2);
            Assert.Equal(RECYCLE_STATE.OCCUPIED, b.State);
        }
        // Tile 0 plus the square's four tiles: neither failed drop added a tile.
        Assert.Equal(5, hexa.board.Tiles.Count(t => t.HasBlock));
    }

    [Fact]
    public void LinesScoreAndAClearedBoardGivesPerfect()
    {
        Start(r => r.bestScore = 20);
        // Rows 0, 6 and 7 are full except for their first tile. Type 0 fills tile 0, and type 2
        // aimed at 48 fills 48 and 56.
        Setup(new[] { ".ooooooo", ".ooooooo", "", "", "", "", "", ".ooooooo" }, 0, 2, 0);
        Drag(Tray(0), 0);                       // 1 tile + 1 line (row 0)
        Engine.Run(0.5f);
        Assert.Equal("11", Label("currentScoreLabel"));
        Drag(Tray(1), 48);                      // 2 tiles + 2 lines (rows 6, 7) -> empty board: +300
        var seen = Watch(2.5f, ScoreAndWords);
        // The score goes from 11 to 373, so the second drop adds 362: 300 for the perfect, 2 for
        // the tiles and 60 for the two lines.
        Assert.Equal("373", Label("currentScoreLabel"));
        // A frame showing a value strictly between 73 and 373 proves the perfect bonus is counted
        // up rather than added at once.
        Assert.Contains(seen, s => int.TryParse(s, out int n) && n > 73 && n < 373);   // counts up
        Assert.Contains("text_perfect", seen);
        Assert.Equal(new string('.', 64), Board);
        string text = log.ToString();
        Assert.Contains("[sound] play combo_hit_01", text);
        Assert.Contains("[sound] play combo_hit_02", text);
        // The 11 after the first drop stays under the best of 20, so only the second drop sets a
        // new best, and its sound plays once.
        Assert.Single(text.Split('\n'), l => l.Trim() == "[sound] play newbest");
        Engine.Run(0.5f);
        Assert.NotNull(GameObject.Find("newBestImage"));   // the badge stays once the effect ends
    }

    [Fact]
    public void EveryThirdPlacementRefillsAndPlayInfoShowsProgress()
    {
        string[] board = { "oo", "ooooooo.", "ooooooo.", "ooooooo.", "ooooooo.", "", "", "" };
        // The saved board holds 30 blocks: columns 0 to 6 of four rows, plus two in the top row.
        // The saved time is 125 s.
        Resume(40, 3, board, new[] { 0, 0, 0 }, playTime: 125);
        OpenPlayInfo();
        Assert.Equal("2 Set", Label("setNumberLabel"));
        Drag(Tray(0), 0);
        // One placement empties one seat. The tray refills only after the third, and the set
        // number changes then.
        Assert.Equal(2, Occupied);
        Assert.Equal("2 Set", Label("setNumberLabel"));
        // 31 of 64 tiles is 48.4%, and 33 of 64 below is 51.6%. Both labels show the whole
        // percent, 48% and 51%.
        Assert.Equal("48%", Label("occupancyRateLabel"));
        Drag(Tray(1), 1); Drag(Tray(2), 2);
        Assert.Equal(3, Occupied);
        Assert.Equal("3 Set", Label("setNumberLabel"));
        Assert.Equal("51%", Label("occupancyRateLabel"));
        Assert.Equal("easy", Label("difficultyLabel"));
        // The 125 s of saved time plus the time run in this test reads between 02:06 and 02:09.
        Assert.Matches("^02:0[6-9]$", Label("timeLabel"));
    }

    [Fact]
    public void StarsChargeRotateAndATurnedBlockPlacesTurned()
    {
        Start();
        Setup(new string[0], 0, 1, 0);
        string stars = new string('*', Tray(0).Tiles[0].HasStar ? 5 : 6);   // six in all with the single's own
        hexa.board.GenerateBoard(Pic(".o" + stars.PadLeft(6, 'o')));
        Assert.Null(GameObject.Find("Rotate"));
        Drag(Tray(0), 0);                       // row 0 clears, its six stars fly to the gauge
        Engine.Run(3f);
        Assert.NotNull(GameObject.Find("Rotate"));
        Assert.Contains("[sound] play star_get_bonus", log.ToString());

        Tap("Rotate");
        Block pair = Tray(1);
        TapBlock(pair);
        // Turned, the pair's matrix is 2 by 1. Aimed at 9, it fills 9 and 1 in one column, not 9
        // and 10.
        Assert.Equal(2, pair.Matrix.GetLength(0));
        Assert.Equal(1, pair.Matrix.GetLength(1));
        Drag(pair, 9);
        Assert.True(Filled(1, 9));
        Assert.False(Filled(10));
        Assert.Null(GameObject.Find("Rotate"));  // the charge is used
    }

    [Fact]
    public void OneSpotLeftIsHintedAndHintedAgainAfter20Seconds()
    {
        Start();
        Setup(new[] { "ooooooo.", "oooooo.o", "ooooo.oo", "oooo.ooo", "ooo.oooo", "oo.oooo.", "..oooooo", "..oooooo" }, 0, 8, -1);
        Drag(Tray(0), 23);                      // leaves the square one spot: tiles 0, 1, 8, 9
        log.GetStringBuilder().Clear();
        // Program.Show prints rows top first, with h for hinted tiles and * for a star. The
        // Replace turns stars into o before comparing.
        Program.Show();                         // as the start's `show` prints it
        string[] shown = { "ooooooo.", "oooooo.o", "ooooo.oo", "oooo.ooo", "ooo.oooo", "oo.ooooo", "hhoooooo", "hhoooooo", "" };
        Assert.StartsWith(string.Join(Environment.NewLine, shown), log.ToString().Replace('*', 'o'));
        Func<int, GameObject> hint = i => hexa.board.Tiles[i].transform.Find("hint").gameObject;
        Engine.Run(19f);
        // After 19 s the hint is fully shown.
        Assert.Equal(1f, hint(0).GetComponent<tk2dSprite>().color.a, 2);
        Engine.Run(1f);
        // By 20 s it starts again, so its alpha drops below 0.9 while it fades back in.
        Assert.True(hint(0).GetComponent<tk2dSprite>().color.a < 0.9f);   // shown again, fading in
    }

    [Fact]
    public void NothingFitsShowsResultAndRetryStartsANewGame()
    {
        Start(r => r.bestScore = 50);
        OpenPlayInfo();
        // With tray 4, 17 and 14, placing type 4 on tile 0 of Stuck leaves no move for the other
        // two.
        Setup(Stuck, 4, 17, 14);
        Drag(Tray(0), 0);
        Engine.Run(5f);
        Assert.NotNull(GameObject.Find("ResultPopup"));
        // The placement scored 3, under the best of 50. The record keeps 50, stores 3 as the last
        // score and counts one played game.
        Assert.Equal("3", PopupLabel("ResultPopup", "currentScoreLabel"));
        Assert.Equal("50", PopupLabel("ResultPopup", "highScoreLabel"));
        Assert.Equal((1, 50, 3), (Record.playedCount, Record.bestScore, Record.lastScore));
        Assert.Null(Record.boardState);         // the saved game is gone
        Assert.Equal("Level 3", Label("levelLabel"));

        Tap("Retry");
        Engine.Run(1f);
        Assert.False(Scene.IsPopupOpen());
        Assert.Equal(Hexa.STATE.PLAY, hexa.GameState);
        Assert.Equal(new string('.', 64), Board);
        Assert.Equal(3, Occupied);
        Assert.Equal("0", Label("currentScoreLabel"));
    }

    void OfferContinue()
    {
        // This resumes at 200 on the Stuck board. The stuck drop adds 3 and offers a continue
        // instead of the result.
        Resume(200, 0, Stuck, new[] { 4, 17, 14 });
        Drag(Tray(0), 0);
        Engine.Run(1f);
        Assert.NotNull(GameObject.Find("ContinuePopup"));
        Assert.Equal("203", PopupLabel("ContinuePopup", "score"));
    }

    [Fact]
    public void ContinueClearsTheDensestSquareOrTimesOutToGameOver()
    {
        OfferContinue();
        Tap("PlayOn");
        Engine.Run(2f);
        Assert.Contains("[ads] show video rewardad -> watched", log.ToString());
        Assert.False(Scene.IsPopupOpen());
        // Continue empties columns 2 and 5 for rows 0 to 3, the densest 4x4 named at Stuck. Tiles
        // 34 and 37, just above in row 4, stay filled.
        Assert.DoesNotContain(new[] { 2, 10, 18, 26, 5, 13, 21, 29 }, i => hexa.board.Tiles[i].HasBlock);
        Assert.True(Filled(34, 37));
        Drag(Tray(1), 1);                       // the 3x3 fits now: play goes on
        Assert.True(Filled(1, 3, 17, 19));

        OfferContinue();
        Engine.Run(16f);                        // no answer in 10 s: game over (new best: trophy first)
        Assert.Null(GameObject.Find("ContinuePopup"));
        Assert.NotNull(GameObject.Find("ResultPopup"));
    }

    [Fact]
    public void AMoveIsSavedAndANewStartResumesTheSameGame()
    {
        PlayerPrefs.SetString("DATA_SET", "B");   // set A's scripted sets are not part of the save
        Start();
        Setup(new string[0], 0, 0, 0);
        Drag(Tray(0), 0);
        // After one single on tile 0, the saved board flags tile 0 as filled, seat 0 is saved as
        // -1, score and set are both 1, and the current seed is stored.
        Assert.Equal(1, Record.boardState[0][2]);
        Assert.Equal(-1, Record.blockManagerState[0][0]);
        Assert.Equal((1, 1), (Record.currentScore, Record.setNumber));
        Assert.Equal(BMCommon.BMTool.Seed, Record.lastSeed);
        // The prefs file as it was right after the first move is kept, to be written back before
        // the second start.
        string saved = File.ReadAllText(prefsPath), board = Board, tray = TrayTypes;
        Drag(Tray(1), 2); Drag(Tray(2), 4);
        string next = TrayTypes;

        // Starting from the restored file must rebuild the same board, tray and score.
        File.WriteAllText(prefsPath, saved);
        Start();
        Assert.Null(GameObject.Find("newBestImage"));   // shown only on a new best
        Assert.Equal(board, Board);
        Assert.Equal(tray, TrayTypes);
        Assert.Equal("1", Label("currentScoreLabel"));
        Drag(Tray(1), 2); Drag(Tray(2), 4);
        // The same two placements as before must bring the same refill.
        Assert.Equal(next, TrayTypes);          // the same coming blocks
    }

    [Fact]
    public void TutorialFourStepsByTouchThenARealGame()
    {
        Start(tutorialCleared: false);
        // Three tutorial steps are dragged from seat 1 to the tiles each step expects, with 5 s of
        // frames after each.
        foreach (int tile in new[] { 29, 34, 21 })
        {
            Drag(Tray(1), tile);
            Engine.Run(5f);
        }
        // The fourth step needs the rotate charge: tap Rotate, tap the block to turn it, then drop
        // it.
        Assert.NotNull(GameObject.Find("Rotate"));
        Tap("Rotate");
        TapBlock(Tray(1));
        Drag(Tray(1), 50);
        var seen = Watch(3f, ScoreAndWords);
        // Ending the tutorial shows the start word. It then marks the tutorial cleared, counts one
        // play and deals a real game of three blocks.
        Assert.Contains("text_start", seen);
        Assert.False(hexa.tutorialManager.IsOn);
        Assert.True(Record.didClearedTutorial);
        Assert.Equal(1, Record.playedCount);
        Assert.Equal(3, Occupied);
        Assert.Contains("[sound] play start", log.ToString());
    }

    [Fact]
    public void AppPauseMidDragPutsTheBlockBack()
    {
        Start();
        Block b = Tray(0);
        Vector3 seat = b.transform.position, to = Aim(b, 27);
        Press(b); Move(to);
        Assert.Equal(1f, b.transform.localScale.x, 2);
        // Pausing the app mid-drag sends the block back to its seat at tray scale. The release
        // after resuming places nothing, and the block stays in its seat.
        Engine.ApplicationPause(true);
        Engine.Run(0.5f);
        Assert.True(Near(seat, b.transform.position));
        Assert.Equal(HexaConst.BLOCK_GEN_SIZE.x, b.transform.localScale.x, 2);
        Engine.ApplicationPause(false);
        Release(to);
        Assert.Equal(new string('.', 64), Board);
        Assert.Equal(RECYCLE_STATE.OCCUPIED, b.State);
    }
}
