/*
 * Drives the popups, pause settings, back key, data-set switch and daily reminders through the
 * scene GameTest's Start builds, checking what the game printed to the log that GameTest captures.
 * Take and TapLog cut that log into the slice one action produced, so each assertion sees only its
 * own lines. Show and Answer open popups through Scene with a callback that collects their
 * results. The later tests work without a scene after Engine.Reset: they round-trip the game data
 * through DataBuilder and drive CommonFunc, DashBound, tk2dStretch and Coordinate directly. A
 * nested comparer checks float tuples to a tolerance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The popups, data set switch and reminders through the scene the start builds; the game data file and the helper
// components (CommonFunc, DashBound, tk2dStretch, Coordinate) on the engine stand-in.
public class PartTests : GameTest
{
    // The captured output since the last call.
    string Take()
    {
        // The GameTest constructor sent Console.Out into log. Reading the text and then clearing
        // its StringBuilder means the next Take returns only what was written after this call.
        string s = log.ToString();
        log.GetStringBuilder().Clear();
        return s;
    }

    /// <summary>
    /// Earlier output is dropped first, so the returned text is exactly what this one tap printed.
    /// </summary>
    string TapLog(string button) { Take(); Tap(button); return Take(); }

    /// <summary>
    /// The 0.2 s of frames after the key let the game react before the caller checks which popups
    /// are open.
    /// </summary>
    static void Escape() { Engine.KeyDown(KeyCode.Escape); Engine.Run(0.2f); }

    // Shows a popup through Scene by name and returns the results its callback got.
    static List<object> Show(string popup, object param = null)
    {
        var results = new List<object>();
        // The list comes back while the popup is still open. It fills only when the popup calls
        // back, so callers read it after closing.
        Scene.ShowPopup(popup, param, r => results.Add(r));
        return results;
    }

    // Shows the popup, does `close` and returns the one result the popup closed with.
    static object Answer(string popup, Action close)
    {
        var results = Show(popup);
        close();
        Assert.False(Scene.IsPopupOpen());
        // Assert.Single fails if the popup called back zero times or more than once. Otherwise it
        // returns that value, for example true after Watch in RewardAdPopup.
        return Assert.Single(results);
    }

    // The store stand-in answered: nothing granted, the screen unlocked again.
    static void AssertNothingGranted(string s, string answer = "AskForBuy com.privelio.hexa.adfree -> unpaid")
    {
        // All three checks must hold: the store line with the given answer, a wallet count of 0
        // for adfree, and Scene unlocked again.
        Assert.Contains("[store] " + answer, s);
        Assert.Equal(0, PriveLio.Wallet.GetItemCount("adfree"));
        Assert.False(Scene.IsLocked);
    }

    [Fact]
    public void PausePopup()
    {
        Start();
        Tap("Pause");
        // PlayTime is read after the pause. The tuple assertion after 2 s of frames shows that the
        // popup is open and the timer has not moved.
        float t = hexa.PlayTime;
        Engine.Run(2f);
        Assert.Equal((true, t), (Open("PausePopup"), hexa.PlayTime));   // paused: the timer stands
        // The best score is set on the live record just before Share, and the share text picks it
        // up.
        Record.bestScore = 321;
        Assert.Matches(@"\[share\] Block Puzzle! \| I scored 321 points.*\| 720x1280", TapLog("Share"));
        Assert.Contains("[share] feedback mail", TapLog("Help"));
        AssertNothingGranted(TapLog("AdFree"));
        AssertNothingGranted(TapLog("Restore"), "RestoreAllPurchases -> nothing");
        // Notice turns reminders off by writing 0. The default of 1 in GetInt would show up if
        // nothing had been stored. RegisterAlarm then registers nothing.
        Tap("Notice");
        Assert.Equal(0, PlayerPrefs.GetInt("Setting.enableNotice", 1));
        HexaAlarm.RegisterAlarm();
        Assert.Empty(PriveLio.Alarm.Registered);
        Tap("Resume");
        Engine.Run(2f);
        // After Resume and 2 s of frames, the game is back in PLAY with no popup, and the timer
        // has moved more than a second past t.
        Assert.Equal((false, Hexa.STATE.PLAY, true), (Scene.IsPopupOpen(), hexa.GameState, hexa.PlayTime > t + 1));

        Tap("Pause");
        // Restart from the pause popup ends the stage and then starts a Normal one, in that order.
        // The [\s\S] in the pattern lets the match span lines.
        Assert.Matches(@"\[log\] endStage True[\s\S]*\[log\] startStage Normal", TapLog("Restart"));
        Assert.Equal((false, true), (Open("PausePopup"), hexa.PlayTime < 1));
        // LC_ALL is set only around the Pause tap, so the popup is built under a German locale. It
        // is cleared again before PrivacyNotice is tapped.
        Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8");   // the privacy notice shows in the EU only
        Tap("Pause");
        Environment.SetEnvironmentVariable("LC_ALL", null);
        Assert.Contains("[share] privacy policy", TapLog("PrivacyNotice"));
        Assert.Contains("[bgm] stop", TapLog("BGM"));
        Tap("SFX");
        // Start reloads the record and rebuilds the scene. BGM and SFX, both switched off above,
        // must stay off, and the fresh output must hold no bgm play line.
        Start();   // the sound settings are kept for the next start
        Assert.False(BMSoundHelper.EnableBGM || BMSoundHelper.EnableSFX);
        Assert.DoesNotContain("[bgm] play", Take());
        Tap("Pause");
        Tap("Notice");   // shown off, as saved: one tap turns the reminders back on
        Assert.Equal(1, PlayerPrefs.GetInt("Setting.enableNotice"));
    }

    [Fact]
    public void BackKeyAndQuit()
    {
        Start();
        Escape();
        Assert.True(Open("QuitPopup"));
        Escape();   // the popup's own escape closes it
        Assert.False(Scene.IsPopupOpen());
        Escape();
        Assert.True(Open("QuitPopup"));
        // PlayOn closes the quit popup, as escape did.
        Tap("PlayOn");
        Assert.False(Scene.IsPopupOpen());
        Tap("Pause");
        // Escape on the pause popup closes it without opening QuitPopup, and play goes on.
        Escape();
        Assert.False(Open("PausePopup"));
        Assert.False(Open("QuitPopup"));
        Assert.Equal(Hexa.STATE.PLAY, hexa.GameState);
        Escape();
        // Quit prints endStage False directly followed by Application.Quit, and the engine records
        // the quit request.
        Assert.Contains("[log] endStage False" + Environment.NewLine + "Application.Quit", TapLog("Quit"));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void HavingFunRateUsFeedback()
    {
        Start();
        Scene.ShowPopup("HavingFunPopup");
        Tap("Yes");
        // Yes opens RateUsPopup on top, while HavingFunPopup stays open beneath it until Send
        // closes both.
        Assert.True(Open("RateUsPopup") && Open("HavingFunPopup"));
        Assert.Contains("[store] open store page", TapLog("Send"));
        // After Send, HAVINGFUN_SHOW_COUNT reads 3.
        Assert.Equal(3, PlayerPrefs.GetInt("HAVINGFUN_SHOW_COUNT"));
        Assert.False(Scene.IsPopupOpen());

        Scene.ShowPopup("HavingFunPopup");
        // NoReally opens the feedback popup instead. Its Send opens the feedback mail and closes
        // every popup.
        Tap("NoReally");
        Assert.True(Open("GiveUsFeedbackPopup"));
        Assert.Contains("[share] feedback mail", TapLog("Send"));
        Assert.False(Scene.IsPopupOpen());
    }

    [Fact]
    public void ResultPopupActions()
    {
        Start();
        // The first two parameters, 120 and 345, appear below as the current and high score
        // labels.
        var results = Show("ResultPopup", new object[] { 120, 345, false });
        Engine.Run(0.5f);
        Assert.False(Open("Retry"));   // hidden while the score counts up
        // The 2 s in all let the count-up finish, so the labels hold their final values.
        Engine.Run(1.5f);
        Assert.Equal("120", PopupLabel("ResultPopup", "currentScoreLabel"));
        Assert.Equal("345", PopupLabel("ResultPopup", "highScoreLabel"));
        // The share text uses the high score of 345, not the current 120.
        Assert.Contains("I scored 345 points", TapLog("Share"));
        Assert.Contains("[store] open store page", TapLog("Rate"));
        AssertNothingGranted(TapLog("AdFree"));
        Assert.Contains("[share] feedback mail", TapLog("Help"));
        // Share, Rate, AdFree and Help send no result. Only Retry closes the popup, with RETRY.
        Assert.Empty(results);
        Tap("Retry");
        Assert.Equal(new object[] { "RETRY" }, results);
        Assert.False(Scene.IsPopupOpen());
    }

    [Fact]
    public void RewardAdAndWarningPopups()
    {
        Start();
        // Watch answers true, while NoThanks and escape both answer false. WarningPopup closes
        // with a null result through OK or escape.
        Assert.Equal(true, Answer("RewardAdPopup", () => Tap("Watch")));
        Assert.Equal(false, Answer("RewardAdPopup", () => Tap("NoThanks")));
        Assert.Equal(false, Answer("RewardAdPopup", Escape));
        Assert.Null(Answer("WarningPopup", () => Tap("OK")));
        Assert.Null(Answer("WarningPopup", Escape));
        Take();
    }

    [Fact]
    public void DataSetSwitchAndPlayInfo()
    {
        // The variable's earlier value is kept and restored in finally, together with data postfix
        // A, so later tests start from the same setting.
        string cheat = Environment.GetEnvironmentVariable("HEXA_CHEAT");
        try
        {
            Environment.SetEnvironmentVariable("HEXA_CHEAT", null);
            Start();
            // With HEXA_CHEAT unset, PlayInfo opens nothing. Once it is set to 1 after Start, each
            // tap toggles the panel, so the variable is read when the button is tapped.
            Tap("PlayInfo");
            Assert.Null(GameObject.Find("playInfo"));
            Environment.SetEnvironmentVariable("HEXA_CHEAT", "1");
            Tap("PlayInfo");
            Assert.NotNull(GameObject.Find("playInfo"));
            Tap("PlayInfo");
            Assert.Null(GameObject.Find("playInfo"));

            // One DataSet tap switches to B and stores B under DATA_SET. It also loads data
            // without scripted block sets and restarts the stage.
            string s = TapLog("DataSet");
            Assert.Equal("B", Label("dataSetLabel"));
            Assert.Equal("B", PlayerPrefs.GetString("DATA_SET"));
            // The ?? treats a null blocks array as empty.
            Assert.Empty(DataContainer<Data.Root>.Data.gameData.blocks ?? new string[0]);   // set B has no scripted sets
            Assert.Matches(@"\[log\] endStage True[\s\S]*\[log\] startStage Normal", s);   // restarted
            // A fresh Start reads DATA_SET back, so B holds across starts. Tapping again returns
            // to A, whose blocks list is not empty.
            Start();
            Assert.Equal("B", Label("dataSetLabel"));
            Tap("DataSet");
            Assert.Equal("A", Label("dataSetLabel"));
            Assert.NotEmpty(DataContainer<Data.Root>.Data.gameData.blocks);
        }
        finally
        {
            Environment.SetEnvironmentVariable("HEXA_CHEAT", cheat);
            DataContainer<Data.Root>.SetPostfix("A");
        }
    }

    [Fact]
    public void DailyReminders()
    {
        Start();
        // The expected keys are Daily1_1 to Daily1_7 plus Daily2_ for days 1, 3, 5, 7, 14 and 21,
        // thirteen in all.
        var keys = Enumerable.Range(1, 7).Select(d => "Daily1_" + d).Concat(new[] { 1, 3, 5, 7, 14, 21 }.Select(d => "Daily2_" + d));
        // Both sides are sorted, so the order of registration does not matter.
        Assert.Equal(keys.OrderBy(k => k), PriveLio.Alarm.Registered.Keys.OrderBy(k => k));
        foreach (var d in Enumerable.Range(1, 7))
        {
            DateTime fire = PriveLio.Alarm.Registered["Daily1_" + d].fire;
            Assert.Equal((DateTime.Now.Date.AddDays(d), 20), (fire.Date, fire.Hour));   // 20:00 on each of the next seven days
        }
        Assert.Equal(DateTime.Now.Date.AddDays(8), PriveLio.Alarm.Registered["Daily2_1"].fire.Date);   // after the first week

        // The days since install count alike in any time zone: 164 hours ago is day 6, one first-week reminder left.
        PlayerPrefs.SetString("Profile.InstallTime", DateTime.UtcNow.AddHours(-164).ToString("o"));
        // RunStart starts a separate process with TZ set to Seoul. Its output must show seven
        // Daily alarm lines, one of them Daily1_1.
        string s = RunStart("TZ", "Asia/Seoul");
        Assert.Equal(7, Regex.Matches(s, @"\[alarm\] Daily").Count);
        Assert.Contains("[alarm] Daily1_1 ", s);

        // With reminders switched off in prefs, a new start registers no alarms.
        PlayerPrefs.SetInt("Setting.enableNotice", 0);
        Start();
        Assert.Empty(PriveLio.Alarm.Registered);

        PlayerPrefs.SetString("ALARM_FIRE_DATE", "2030-01-01");
        HexaAlarm.Unregister();
        // Unregister leaves ALARM_FIRE_DATE as an empty string rather than removing the key,
        // because the default x is not returned.
        Assert.Equal("", PlayerPrefs.GetString("ALARM_FIRE_DATE", "x"));
    }

    /// <summary>
    /// Serializes a Data.Root with DataBuilder into bytes. Read below turns such bytes back into a
    /// Data.Root, and GameDataFile uses the pair for round trips.
    /// </summary>
    static byte[] Bytes(Data.Root root)
    {
        var ms = new MemoryStream();
        new DataBuilder().Serialize(ms, root);
        return ms.ToArray();
    }

    static Data.Root Read(byte[] bytes)
    {
        return (Data.Root)new DataBuilder().Deserialize(new MemoryStream(bytes), null, typeof(Data.Root));
    }

    [Fact]
    public void GameDataFile()
    {
        Engine.Reset();
        // Some fields are set and difficulty_normal is left unset. The round trip must return
        // equal arrays for the set fields and null for the unset one.
        var gd = new Data.GameData { key = "k", difficulty_easy = new[] { new byte[] { 1, 2 } }, difficulty_hard = new[] { new byte[] { 3 } },
            board = new[] { "b" }, blocks = new[] { "000102", "030405" } };
        var back = Read(Bytes(new Data.Root { gameData = gd })).gameData;
        Assert.Equal("k", back.key);
        // xUnit compares the nested arrays element by element, so this checks their contents, not
        // the references.
        Assert.Equal(new object[] { gd.difficulty_easy, gd.difficulty_hard, gd.board, gd.blocks }, new object[] { back.difficulty_easy, back.difficulty_hard, back.board, back.blocks });
        Assert.Null(back.difficulty_normal);

        // Both data files shipped next to the tests must hold three rows per difficulty table,
        // each row five bytes that sum to 100.
        foreach (var set in new[] { "A", "B" })
        {
            var d = Read(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "GameData_" + set + ".bytes"))).gameData;
            foreach (var table in new[] { d.difficulty_easy, d.difficulty_normal, d.difficulty_hard })
            {
                Assert.Equal(3, table.Length);
                Assert.All(table, row => Assert.Equal((5, 100), (row.Length, row.Sum(b => b))));
            }
            // Only set A carries scripted block sets.
            Assert.Equal(set == "A", d.blocks != null && d.blocks.Length > 0);
        }

        // Unknown fields (root field 7 varint, GameData field 9 varint and field 12 string) are skipped;
        // a second root message appended merges: arrays append, the key is replaced.
        byte[] unknown = { 0x38, 0x01, 0x0A, 0x09, 0x48, 0x05, 0x62, 0x02, 0x68, 0x69, 0x32, 0x01, 0x78 };
        // The second message brings key z, one more easy row and one more block string. It has no
        // hard table, so the first message's hard rows stay as they were.
        var second = new Data.Root { gameData = new Data.GameData { key = "z", difficulty_easy = new[] { new byte[] { 9 } }, blocks = new[] { "y" } } };
        var merged = Read(Bytes(new Data.Root { gameData = gd }).Concat(unknown).Concat(Bytes(second)).ToArray()).gameData;
        Assert.Equal("z", merged.key);
        Assert.Equal(new[] { new byte[] { 1, 2 }, new byte[] { 9 } }, merged.difficulty_easy);
        Assert.Equal(new[] { "000102", "030405", "x", "y" }, merged.blocks);
        Assert.Equal(gd.difficulty_hard, merged.difficulty_hard);
    }

    [Fact]
    public void CommonFuncStoreFadesBouncesAndIndicator()
    {
        Engine.Reset();
        bool? paid = null;
        // RemoveAd calls back with false when the store answers unpaid.
        CommonFunc.RemoveAd(ok => paid = ok);
        Assert.False(paid);
        AssertNothingGranted(Take());
        CommonFunc.RestorePurchase();
        AssertNothingGranted(Take(), "RestoreAllPurchases -> nothing");

        var sprite = new GameObject("sprite").AddComponent<tk2dSprite>();
        var bg = new GameObject("bg").AddComponent<tk2dSlicedSprite>();
        var pop = new GameObject("pop");
        pop.SetActive(false);
        CommonFunc.FadeOut(sprite.gameObject, 0.5f);
        CommonFunc.FadeInBackground(bg, 0.5f, 0.7f);
        CommonFunc.BounceAnimation(pop.transform, 0.5f, 2f);
        // Right after the calls the background starts at alpha 0, and the popup is active at scale
        // 1.6, which is 0.8 of the target 2.
        Assert.Equal((0f, 1.6f), (bg.color.a, pop.transform.localScale.x));
        Assert.True(pop.activeSelf);
        // After 0.6 s of frames the sprite has faded to 0, the background is up to 0.7, and the
        // popup is at scale 2 with z kept at 1.
        Engine.Run(0.6f);
        Assert.Equal(0f, sprite.color.a, 3);
        Assert.Equal(0.7f, bg.color.a, 3);
        Assert.Equal(new Vector3(2, 2, 1), pop.transform.localScale);

        var cam = new GameObject("cam").AddComponent<Camera>();
        // A freshly made camera gives a banner height of 0.
        Assert.Equal(0f, CommonFunc.BannerHeightInWorld(cam.gameObject.AddComponent<tk2dCamera>()));
        CommonFunc.ShowIndicator();
        CommonFunc.HideIndicator();
        // ShowIndicator and then HideIndicator print the start line before the stop line.
        Assert.Matches(@"StartActivityIndicator[\s\S]*StopActivityIndicator", Take());
        Assert.False(PriveLio.Context.AdManager.IsStopped);   // ads stay after an unpaid purchase and an empty restore
    }

    [Fact]
    public void DashBoundOutlinesCellsOrRectAndScrolls()
    {
        Engine.Reset();
        var go = new GameObject("dash");
        var filter = go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        var dash = go.AddComponent<DashBound>();
        dash.blockScale = 2;   // lineWidth 15% of it: 0.3, centred on the cells' outline
        // The cells are 2 units wide and centred on their points, so the L runs from -1 to 3. Half
        // of the 0.3 line widens that to -1.15 and 3.15.
        dash.SetBlockPositions(new[] { new Point(0, 0), new Point(1, 0), new Point(0, 1) });
        Mesh first = filter.sharedMesh;
        Assert.Equal((-1.15f, 3.15f), (first.bounds.min.x, first.bounds.max.y), new Tolerance());

        dash.SetRect(new Rect(0, 0, 4, 2));
        // SetRect builds a new mesh instead of changing the old one.
        Assert.NotSame(first, filter.sharedMesh);
        // A 4x2 rect at the origin is outlined on its edges, so half the line width gives -0.15,
        // 4.15 and 2.15.
        Assert.Equal((-0.15f, 4.15f, 2.15f), (filter.sharedMesh.bounds.min.y, filter.sharedMesh.bounds.max.x, filter.sharedMesh.bounds.max.y), new Tolerance());

        dash.AnimateTex();
        Engine.Run(0.5f);
        var material = go.GetComponent<Renderer>().sharedMaterial;
        float x = material.GetTextureOffset("_MainTex").x;
        // The texture's x offset tracks minus the fractional part of Time.time, so it falls as
        // time passes.
        Assert.Equal(-(Time.time % 1), x, 3);
        Engine.Run(0.3f);
        // The 0.3 s of extra frames must move it down by more than 0.2.
        Assert.True(material.GetTextureOffset("_MainTex").x < x - 0.2f);
    }

    [Fact]
    public void Tk2dStretchCoversTheScreen()
    {
        Engine.Reset();
        try
        {
            // The finally block restores 720x1280, so later tests see the usual screen.
            UnityEngine.Screen.SetResolution(720, 1280, false);
            var camGO = new GameObject("cam");
            camGO.AddComponent<Camera>().orthographicSize = 10;
            var go = new GameObject("bg");
            go.AddComponent<MeshRenderer>().size = new Vector3(4, 4, 0);
            go.AddComponent<tk2dStretch>().cam = camGO.AddComponent<tk2dCamera>();
            Engine.Run(0.1f);
            Assert.Equal(5f, go.transform.localScale.x, 3);   // a square on a tall screen: fitted to the height (20)
            UnityEngine.Screen.SetResolution(1280, 720, false);
            Engine.Run(0.1f);
            // An orthographic size of 10 makes the view 20 high. At 1280x720 it is 35.56 wide, and
            // 35.56 / 4 gives a scale of 8.89.
            Assert.Equal(20f * 1280 / 720 / 4, go.transform.localScale.x, 3);   // wide screen: fitted to the width
            Assert.Equal(go.transform.localScale.x, go.transform.localScale.y);
        }
        finally { UnityEngine.Screen.SetResolution(720, 1280, false); }
    }

    [Fact]
    public void CoordinateMapsCellsToGridAndWorld()
    {
        Coordinate c = BlockCoordinate.coordinate;
        // All 81 cells of the default grid survive the round trip. Index 20 maps to (2,2), so
        // indices run row by row nine wide: 20 = 2 * 9 + 2.
        for (int i = 0; i < 81; i++) Assert.Equal(i, c.PuzzleToIndex(c.IndexToPuzzle(i)));
        Assert.Equal((2, 2), (c.IndexToPuzzle(20).x, c.IndexToPuzzle(20).y));
        Assert.True(c.Contains(new Point(0, 0)) && c.Contains(new Point(8, 8)));
        Assert.False(c.Contains(new Point(-1, 0)) || c.Contains(new Point(9, 0)) || c.Contains(new Point(0, -1)) || c.Contains(new Point(0, 9)));

        // Columns are spaced 0.75 of the cell size 1.69, and rows 0.866 of it.
        float col = 1.69f * 0.75f, row = 0.866f * 1.69f;
        Assert.Equal(Vector3.zero, c.PuzzleToWorld(4, 4));   // the middle cell sits at the origin
        Vector3 odd = c.PuzzleToWorld(5, 4);
        Assert.Equal((col, row / 2), (odd.x, odd.y), new Tolerance());   // odd columns half a row higher
        // Opposite corners add up to zero, so the grid is centred on the origin.
        Vector3 sum = c.PuzzleToWorld(0, 0) + c.PuzzleToWorld(new Point(8, 8));
        Assert.Equal((0f, 0f), (sum.x, sum.y), new Tolerance());

        // An 8x8 grid has no middle cell. Here the half-row offset between neighbouring columns is
        // 0.8764 * 1.69 / 2 rather than 0.866.
        var even = new Coordinate { width = 8, height = 8 };
        Vector3 a = even.PuzzleToWorld(0, 0), b = even.PuzzleToWorld(1, 0), e = even.PuzzleToWorld(7, 7);
        Assert.Equal((0f, 0f), (a.x + e.x, a.y + e.y), new Tolerance());   // centred with an even width too
        Assert.Equal(0.8764f * 1.69f / 2, b.y - a.y, 4);
    }

    // Compares tuples of floats to 3 decimals.
    sealed class Tolerance : IEqualityComparer<(float, float)>, IEqualityComparer<(float, float, float)>
    {
        /// <summary>
        /// The hashes are constant, so two tuples within tolerance are never told apart by their
        /// hash codes.
        /// </summary>
        static bool Eq(float a, float b) { return Math.Abs(a - b) < 1e-3f; }
        public bool Equals((float, float) a, (float, float) b) { return Eq(a.Item1, b.Item1) && Eq(a.Item2, b.Item2); }
        public bool Equals((float, float, float) a, (float, float, float) b) { return Eq(a.Item1, b.Item1) && Eq(a.Item2, b.Item2) && Eq(a.Item3, b.Item3); }
        public int GetHashCode((float, float) o) { return 0; }
        public int GetHashCode((float, float, float) o) { return 0; }
    }
}
