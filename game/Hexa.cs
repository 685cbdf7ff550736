/*
 * Runs one session of a block-placement puzzle: it takes press, drag and release events from
 * Block, previews and snaps the dragged block onto free BoardTiles, scores placements and cleared
 * lines, and decides when the game ends or may be continued. A placement passes from
 * OnMouseDragEvent through CheckTargetBoardTile to CoPlaceToBoard, which scores it, refills the
 * tray, saves and checks for remaining moves through GetPlaceableBlockCount and IsEndGame.
 * Progress lives in the shared DataContainer record, where -1 and null values mark that no game is
 * saved. A session begins with StartGame, LoadGame or StartTutorial, and CoEndGame resets the save
 * and records scores before it shows the result popup. Static actions report changes in score,
 * level, time and other values to listeners.
 */
using PriveLio;
using PriveLio.Diagnostics;
using BMCommon;
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake reads the serialized references and the public manager fields right away, so they must be
/// assigned in the scene before this object wakes.
/// </summary>
public class Hexa : MonoBehaviour
{
    /// <summary>
    /// DOWN is set on press and DRAG once a move passes the checks in OnMouseDragEvent. UP is set
    /// after a handled release. OnMouseUpEvent uses this state to tell a drag-and-drop from a tap
    /// that rotates the block.
    /// </summary>
    public enum MOUSE_STATE
    {
        DOWN = 0,
        DRAG,
        UP
    }

    /// <summary>
    /// Update counts play time only in PLAY, and the shine loop acts only in PLAY. CoEndGame sets
    /// OVER, and CONTINUE is set while a continue offer is pending after the last move.
    /// </summary>
    public enum STATE
    {
        PLAY = 0,
        CLEAR,
        PAUSE,
        OVER,
        CONTINUE
    }

    [SerializeField]
    private Camera cam;                       // 메인 카메라
    [SerializeField]
    private Transform scoreEffectContainer;
    [SerializeField]
    private tk2dCameraAnchor topUI;
    [SerializeField]
    private GameObject bottomUI;
    [SerializeField]
    private Transform bottomArea;
    [SerializeField]
    private GameObject BGLeafShort;
    [SerializeField]
    private GameObject BGLeafLong;
    [SerializeField]
    private Animator trophyShine;
    [SerializeField]
    private tk2dSprite newBestImage;
    public Board board;             // 게임판
    public TutorialManager tutorialManager;
    public RotateHandler rotateHandler;
    public BlockManager blockManager;

    /// <summary>
    /// Board tile indices of one placement that fits. AddHintBlock fills it from the first fitting
    /// position found after each clear, and board.ShowHintBlock receives it.
    /// </summary>
    private List<int> hintIndices = new List<int>();
    /// <summary>
    /// Tiles last shaded as the drop preview while dragging.
    /// </summary>
    private List<BoardTile> prevTargetTiles = new List<BoardTile>();
    /// <summary>
    /// Minimum world-space distance the pointer must travel in rotate mode before a press becomes a
    /// drag. A shorter move stays a tap, which rotates the block on release.
    /// </summary>
    private const float BLOCK_MOVE_MIN_DISTANCE = 0.3f;
    /// <summary>
    /// Interval in seconds between board shine effects in CoPlayShine.
    /// </summary>
    private const float BLOCK_SHINE_SEC = 7f;
    /// <summary>
    /// Bonus added, and shown by AnimateClearScoreFeedback, when a placement leaves the board at
    /// zero occupancy.
    /// </summary>
    private const int CLEAR_BOARD_SCORE = 300;
    /// <summary>
    /// These actions are static, so handlers stay attached across instances until they unsubscribe.
    /// Each one is invoked only when it is non-null.
    /// </summary>
    public static Action OnGameOver = null;
    public static Action<int> OnUpdateScore = null;
    public static Action<int> OnUpdateBestScore = null;
    public static Action<int> OnLevelChanged = null;
    public static Action<float> OnTimeChanged = null;
    public static Action<string> OnDifficultyChanged = null;
    public static Action<int> OnSetNumberChanged = null;
    public static Action<int> OnOccupancyRateChanged = null;

    private STATE gameState;
    private Block selectedBlock;
    private Vector3 boardScale;
    private Vector3 selectedBlockOriginPos;
    private Vector3 selectVelocity;
    private MOUSE_STATE currentMouseState;
    private bool enabledShine;
    private bool didAchievedHighScore;
    private bool isShownRate;
    /// <summary>
    /// Number of the next combo sound, cycling from 1 to 8. lineBreakSoundInitCount counts
    /// placements in a row that cleared no line.
    /// </summary>
    private int lineBreakSoundIndex;
    private int lineBreakSoundInitCount;
    private int selectedBlockColorIndex;
    private int level;
    private int currentScore;
    private int setNumber;
    private int placedBlockCount;
    private int occupancyRate;
    /// <summary>
    /// elapsedTime grows every frame in PLAY. playTime follows it only when the whole second
    /// changes; see PlayTime.
    /// </summary>
    private float elapsedTime;
    private float playTime;
    private string currentDifficulty;
    /// <summary>
    /// World position of the last placed block. It is captured before the block is abandoned and
    /// places the score and word effects.
    /// </summary>
    private Vector3 scoreEffectPosition;
    private Vector3 topUIPosition;
    private Vector3 bottomUIPosition;
    private Vector2 touchBeginPos = Vector2.zero;

    public STATE GameState
    {
        get { return gameState; }
        set { gameState = value; }
    }

    public int Level
    {
        get { return level; }
        set
        {
            // Notifies OnLevelChanged only on a real change, so assigning the same level sends
            // nothing. SetNumber, OccupancyRate and CurrentDifficulty follow the same rule with
            // their own actions.
            if (level != value)
            {
                level = value;
                if (OnLevelChanged != null)
                {
                    OnLevelChanged(value);
                }
            }
        }
    }

    /// <summary>
    /// Read-only from outside. Changes go through UpdateScore, so listeners and the best-score
    /// effect stay in step.
    /// </summary>
    public int CurrentScore
    {
        get { return currentScore; }
    }

    public int SetNumber
    {
        get { return setNumber; }
        set
        {
            if (setNumber != value)
            {
                setNumber = value;
                if (OnSetNumberChanged != null)
                {
                    OnSetNumberChanged(value);
                }
            }
        }
    }

    public int PlacedBlockCount
    {
        get { return placedBlockCount; }
    }

    public int OccupancyRate
    {
        get { return occupancyRate; }
        set
        {
            if (occupancyRate != value)
            {
                occupancyRate = value;
                if (OnOccupancyRateChanged != null)
                {
                    OnOccupancyRateChanged(value);
                }
            }
        }
    }

    public float PlayTime
    {
        get { return playTime; }
        set
        {
            // Compares whole seconds, so the stored value and OnTimeChanged change at most once
            // per second and keep the fractional value from that moment. With playTime 1.02,
            // values up to 1.99 are ignored and 2.01 is stored. A reset to 0 from 0.4 is also
            // ignored, because both truncate to 0.
            if ((int)playTime != (int)value)
            {
                playTime = value;
                if (OnTimeChanged != null)
                {
                    OnTimeChanged(playTime);
                }
            }
        }
    }

    public string CurrentDifficulty
    {
        get { return currentDifficulty; }
        set
        {
            if (currentDifficulty != value)
            {
                currentDifficulty = value;
                if (OnDifficultyChanged != null)
                {
                    OnDifficultyChanged(value);
                }
            }
        }
    }

    private void Awake()
    {
        isShownRate = false;
        selectVelocity = Vector3.zero;

        // Camera.aspect is width over height, so above 0.6 the board and tray are scaled to 0.92
        // and the layout offsets change. boardScale is kept so HideUI can restore the board's
        // scale after shrinking it.
        if (Camera.main.aspect > 0.6f)
        {
            boardScale = new Vector3(0.92f, 0.92f, 0.92f);
            blockManager.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
            BGLeafShort.SetActive(false);
            BGLeafLong.SetActive(true);
            topUI.AnchorOffsetPixels = new Vector2(0, -72);
            bottomArea.localPosition = new Vector3(0, 1.8f, 0);
        }
        else
        {
            boardScale = new Vector3(1, 1, 1);
            blockManager.transform.localScale = new Vector3(1, 1, 1);
            BGLeafShort.SetActive(true);
            BGLeafLong.SetActive(false);
            topUI.AnchorOffsetPixels = new Vector2(0, -100);
            bottomArea.localPosition = new Vector3(0, 2.3f, 0);
        }

        board.transform.localScale = boardScale;
    }

    private void Start()
    {
        // Captures the UI rest positions after half a second. ShowUI tweens toward these fields,
        // which stay at zero until this runs.
        Invoke("InitUIPosition", 0.5f);
    }

    // Update is called once per frame
    private void Update()
    {
        if (GameState == STATE.PLAY)
        {
            // elapsedTime holds the exact count. PlayTime is fed from it every frame but only
            // reacts when the whole second changes.
            elapsedTime += Time.deltaTime;
            PlayTime = elapsedTime;
        }
    }


    private void OnEnable()
    {
        // The same static events are unsubscribed in OnDisable. A disabled instance therefore gets
        // no input, and enabling it again does not attach duplicate handlers.
        PausePopupHandler.OnRestart += OnRestart;
        Block.OnMouseDownEvent += OnMouseDownEvent;
        Block.OnMouseDragEvent += OnMouseDragEvent;
        Block.OnMouseUpEvent += OnMouseUpEvent;
    }

    private void OnDisable()
    {
        PausePopupHandler.OnRestart -= OnRestart;
        Block.OnMouseDownEvent -= OnMouseDownEvent;
        Block.OnMouseDragEvent -= OnMouseDragEvent;
        Block.OnMouseUpEvent -= OnMouseUpEvent;
    }

    private void OnApplicationPause(bool pause)
    {
        // Pausing during a press or drag would leave the block held with the other blocks'
        // colliders off. This branch restores the colliders and sends the block back to where it
        // was pressed. After a release the state is UP and nothing is done.
        if (pause)
        {
            if (selectedBlock != null)
            {
                if (currentMouseState != MOUSE_STATE.UP)
                {
                    SetEnableNonSelectedBlocksCollider(true);
                    ResetSelectedBlock();
                }
            }
        }
    }

    // 블록이 선택되었을 때의 처리
    private void OnMouseDownEvent(Block _block)
    {
        currentMouseState = MOUSE_STATE.DOWN;
        if (_block != null)
        {
            // Stored as a world point with z dropped, so the rotate-mode threshold in
            // OnMouseDragEvent compares world distances.
            touchBeginPos = cam.ScreenToWorldPoint(Input.mousePosition);

            selectedBlock = _block;
            selectedBlockOriginPos = _block.transform.position;

            // The rotate indicator stays stopped during the press. ResetSelectedBlock or the
            // rotate callback in OnMouseUpEvent starts it again.
            rotateHandler.StopIndicator();
        }
    }

    // 선택된 블록이 드래그될 때의 처리
    private void OnMouseDragEvent()
    {
        if (selectedBlock == null)
        {
            return;
        }

        // Drag input is ignored while the block is snapping back or onto the board.
        if (selectedBlock.IsSnapping)
        {
            return;
        }

        float currentMouseDistance = Vector2.Distance(touchBeginPos, cam.ScreenToWorldPoint(Input.mousePosition));
        // In rotate mode, a press that has moved less than 0.3 units is still a tap. The state
        // stays DOWN, and the release rotates the block instead of dropping it.
        if (rotateHandler.IsRotateMode && currentMouseDistance < BLOCK_MOVE_MIN_DISTANCE)
        {
            return;
        }

        // Runs once per grab. The first accepted drag frame plays a sound, grows the block to full
        // scale, turns off the colliders of every block and finishes other blocks' tweens.
        // IsGrabbed then marks that this has been done.
        if (!selectedBlock.IsGrabbed)
        {
            BMSoundHelper.Play("rotate");
            AnimateSelectedBlockScale(Vector3.one, 0.2f);
            selectedBlock.SetEnableCollider(false);
            SetEnableNonSelectedBlocksCollider(false);
            selectedBlock.ActiveTilesDropShadow(true);

            //선택한 블록만 잡을 수 있도록 다른 블록들의 트윈을 전부 완료시킴
            CompleteAllBlocksAllTweens();
            selectedBlock.AnimateTileScale(0.86f);
            selectedBlock.IsGrabbed = true;
        }

        // The block follows the pointer, offset upward and toward the camera by
        // GetSelectedBlockPickUpPos.
        selectedBlock.transform.position = GetSelectedBlockPickUpPos();

        // Shadows are cleared every frame and drawn again only for a fully valid set of target
        // tiles, so when the block fits nowhere no preview remains.
        board.HideAllShadows();

        List<BoardTile> targetTiles = CheckTargetBoardTile(selectedBlock);
        if (targetTiles != null)
        {
            if (targetTiles != prevTargetTiles)
            {
                for (int i = 0; i < targetTiles.Count; i++)
                {
                    targetTiles[i].ShowShadow(selectedBlock);
                }
                prevTargetTiles = targetTiles;
            }
        }

        // Highlights the lines this placement would complete. The drop branch of OnMouseUpEvent
        // clears the highlight.
        board.SetHighlightRemoveableLines(selectedBlock);

        currentMouseState = MOUSE_STATE.DRAG;
    }

    // 선택된 블록이 보드에 배치될 때의 처리
    private void OnMouseUpEvent()
    {
        if (selectedBlock == null)
        {
            return;
        }

        // DRAG means the block was moved and is now dropped. Any other state means the press was a
        // tap, which rotates the block in rotate mode.
        if (currentMouseState == MOUSE_STATE.DRAG)
        {
            // Returning here, or when the block is snapping, leaves currentMouseState at DRAG and
            // the block still selected, so a later release can still complete the drop.
            if (Scene.IsPopupOpen())
            {
                return;
            }

            if (selectedBlock.IsSnapping)
            {
                return;
            }

            // Colliders come back before the decision, so the tray can be picked up again whether
            // the block is placed or sent back.
            SetEnableNonSelectedBlocksCollider(true);

            // Recomputed from the final position. Null sends the block back; a list starts the
            // placement coroutine, which clears the selection when it is done.
            List<BoardTile> targetTiles = CheckTargetBoardTile(selectedBlock);
            if (targetTiles == null)
            {
                ResetSelectedBlock();
            }
            else
            {
                StartCoroutine(CoPlaceToBoard(targetTiles));
            }

            board.ClearHighlightMatchableLines();
        }
        else if (rotateHandler.IsRotateMode)
        {
            // The callback dims the rotated block to half alpha when its new orientation fits
            // nowhere. It restarts the indicator only if the state is UP when it runs; the state
            // is set to UP after Rotate returns.
            selectedBlock.Rotate((Block b) =>
            {
                Color color = Color.white;
                if (CheckCanPlaceCurrentBlocksOnBoard(b) <= 0)
                {
                    color.a = 0.5f;
                }

                b.SetTilesColor(color);
                if (currentMouseState == MOUSE_STATE.UP)
                {
                    rotateHandler.StartIndicator();
                }
            });
        }

        currentMouseState = MOUSE_STATE.UP;
    }

    private void OnRestart()
    {
        // A restart from the pause popup ends any running tutorial, so RestartGame begins a normal
        // game.
        if (tutorialManager.IsOn)
        {
            tutorialManager.IsOn = false;
        }

        RestartGame();
    }

    private void Init()
    {
        // Resets the score and the combo sound chain, then writes fresh record values and pushes
        // them through the properties so listeners see the new set number, time and occupancy. The
        // setters fire only on change, so a value equal to the previous one sends no event.
        currentScore = 0;

        lineBreakSoundIndex = 1;
        lineBreakSoundInitCount = 0;

        // Random.Range with int bounds excludes the maximum, so the seed is 0 to 63999.
        // SaveBoardState stores BMTool.Seed so LoadGame can restore it.
        BMTool.Seed = UnityEngine.Random.Range(0, 64000);

        DataContainer<Data.Root>.Data.gameData.record.didContinued = false;
        DataContainer<Data.Root>.Data.gameData.record.setNumber = 1;
        DataContainer<Data.Root>.Data.gameData.record.placedBlockCount = 0;
        DataContainer<Data.Root>.Data.gameData.record.playTime = 0;
        DataContainer<Data.Root>.Data.gameData.record.occupancyRate = 0;
        DataContainer<Data.Root>.Data.gameData.record.gainedStarCount = 0;
        DataContainer<Data.Root>.Data.gameData.record.usedRotateCount = 0;
        DataContainer<Data.Root>.Data.gameData.SaveContext();

        rotateHandler.GainedStarCount = 0;
        rotateHandler.UsedRotateCount = 0;

        SetNumber = DataContainer<Data.Root>.Data.gameData.record.setNumber;
        PlayTime = DataContainer<Data.Root>.Data.gameData.record.playTime;
        elapsedTime = PlayTime;
        OccupancyRate = DataContainer<Data.Root>.Data.gameData.record.occupancyRate;

        newBestImage.gameObject.SetActive(false);

        rotateHandler.Init();
        board.HideHintBlock();
    }

    public void StartTutorial()
    {
        // tutorialManager.Setup runs first. The board and tray are then built from its
        // currentBoard and currentBlocks instead of being generated.
        DWATTHelper.startStageEvent("Normal");

        tutorialManager.Setup();
        Init();
        rotateHandler.SetGauge();

        DataContainer<Data.Root>.Data.gameData.record.placedBlockCount = 0;
        board.GenerateBoard(tutorialManager.currentBoard);
        blockManager.GenerateBlocks(tutorialManager.currentBlocks);

        bool hasPlaceForBlock = GetPlaceableBlockCount() > 0;
        // The result is not used here. The call still dims blocks that fit nowhere and may show a
        // hint through GetPlaceableBlockCount or GetPlaceableByRotate.
        IsEndGame(hasPlaceForBlock);

        GameState = STATE.PLAY;

        DWATTHelper.logEvent("playinfo", "PlayedCount", DataContainer<Data.Root>.Data.gameData.record.playedCount.ToString());
    }

    private void NextTutorial()
    {
        // Rebuilds only the parts the tutorial step supplies. A null board or block set leaves the
        // current one in place.
        if (tutorialManager.currentBoard != null)
        {
            board.GenerateBoard(tutorialManager.currentBoard);
        }

        if (tutorialManager.currentBlocks != null)
        {
            blockManager.GenerateBlocks(tutorialManager.currentBlocks);
        }

        bool hasPlaceForBlock = GetPlaceableBlockCount() > 0;
        IsEndGame(hasPlaceForBlock);
    }

    public void RestartGame()
    {
        // ShowUI runs after the game is built and slides the top and bottom bars in from the
        // positions HideUI moved them to.
        StartGame();
        ShowUI();
    }

    public void StartGame()
    {
        DWATTHelper.startStageEvent("Normal");

        Init();
        // Init set currentScore to 0, and UpdateScore(0) then reports that 0 to OnUpdateScore
        // listeners.
        UpdateScore(0);
        rotateHandler.SetGauge();
        board.GenerateBoard();
        // The board's intro animation runs as its own coroutine while the tray is generated and
        // moves are checked.
        StartCoroutine(board.AnimateBoardInit());
        blockManager.GenerateBlocks();

        bool hasPlaceForBlock = GetPlaceableBlockCount() > 0;
        // A freshly generated position that already has no move goes straight to CoEndGame.
        bool isGameOver = IsEndGame(hasPlaceForBlock);
        if (isGameOver)
        {
            StartCoroutine(CoEndGame());
        }
        else
        {
            GameState = STATE.PLAY;
            BMSoundHelper.Play("start");
        }
        SaveCurrentGame();
    }

    /// <summary>
    /// Restores a game written by SaveBoardState, SaveBlocks and CoPlaceToBoard. Score, counters,
    /// star and rotate counts and the seed come from the record, the rotate gauge from PlayerPrefs,
    /// and the board and tray are rebuilt from the saved int arrays.
    /// </summary>
    public void LoadGame()
    {
        DWATTHelper.startStageEvent("Normal");

        rotateHandler.Init();
        // The score is set directly, and UpdateScore(0) then reports it. Adding 0 can never pass
        // IsNewBestScore, so no best-score effect plays on load.
        currentScore = DataContainer<Data.Root>.Data.gameData.record.currentScore;
        lineBreakSoundIndex = 1;
        lineBreakSoundInitCount = 0;
        UpdateScore(0);
        rotateHandler.GaugeCount = PlayerPrefs.GetInt("ROTATE_GAUGE_COUNT", 0);
        rotateHandler.SetGauge();
        BMTool.Seed = DataContainer<Data.Root>.Data.gameData.record.lastSeed;

        SetNumber = DataContainer<Data.Root>.Data.gameData.record.setNumber;
        PlayTime = DataContainer<Data.Root>.Data.gameData.record.playTime;
        rotateHandler.GainedStarCount = DataContainer<Data.Root>.Data.gameData.record.gainedStarCount;
        rotateHandler.UsedRotateCount = DataContainer<Data.Root>.Data.gameData.record.usedRotateCount;
        elapsedTime = PlayTime;
        // Assigned to the field rather than the property, so OnOccupancyRateChanged is not raised
        // on load.
        occupancyRate = DataContainer<Data.Root>.Data.gameData.record.occupancyRate;

        int[][] boardData = DataContainer<Data.Root>.Data.gameData.record.boardState;
        int[][] blockData = DataContainer<Data.Root>.Data.gameData.record.blockManagerState;
        board.GenerateBoard(boardData);
        blockManager.GenerateBlocks(blockData);
        // Rebuilding the tray draws star rolls, so the seed is restored again after it.
        BMTool.Seed = DataContainer<Data.Root>.Data.gameData.record.lastSeed;

        bool hasPlaceForBlock = GetPlaceableBlockCount() > 0;
        bool isGameOver = IsEndGame(hasPlaceForBlock);
        if (isGameOver)
        {
            StartCoroutine(CoEndGame());
        }
        else
        {
            GameState = STATE.PLAY;
        }
    }

    public void EndGame()
    {
        StartCoroutine(CoEndGame());
    }

    private IEnumerator CoEndGame(float _delaySec = 0f)
    {
        // OVER is set first, which stops the play-time counter and the board shine before the rest
        // of the ending runs.
        GameState = STATE.OVER;

        if (selectedBlock != null)
        {
            ResetSelectedBlock();
        }

        DWATTHelper.endStageEvent(true, -1);

        // Clears the saved game, so HasSavedGame reports false and a finished game cannot be
        // resumed.
        SetDefaultSaveData();

        BMSoundHelper.StopBGM(0, true);

        // Order matters here. playedCount is raised before logging and SetLevel. SetLevel reads
        // lastScore, lastPlayedTime and bestScore before UpdateLastPlayedTime, UpdateBestScore and
        // UpdateLastScore overwrite them, so those values still describe earlier games.
        UpdatePlayedCount();
        ReportDWATTLog();
        SetLevel();
        DataContainer<Data.Root>.Data.gameData.record.level = level;
        DataContainer<Data.Root>.Data.gameData.SaveContext();

        UpdateLastPlayedTime();
        UpdateBestScore();
        UpdateLastScore();

        // The popup data and the rate-popup decision are taken before the waits, after
        // UpdateBestScore has set didAchievedHighScore for this game.
        int highScore = DataContainer<Data.Root>.Data.gameData.record.bestScore;
        object[] parm = { currentScore, highScore, didAchievedHighScore };

        bool canAppearRatePopup = CheckCanShowHavingFunPopup();

        // The delay defaults to 0. CoPlaceToBoard passes 1 second when no continue is offered.
        yield return new WaitForSeconds(_delaySec);

        yield return StartCoroutine("CoAnimateGameOverEffect");

        if (didAchievedHighScore)
        {
            trophyShine.gameObject.SetActive(true);
            BMSoundHelper.Play("fireworks");
            StartCoroutine("coPlaySoundApplause");
            yield return new WaitForSeconds(3.5f);
            trophyShine.gameObject.SetActive(false);
        }

        // RETRY restarts the music and the game. Independently of that choice, the having-fun
        // popup follows when CheckCanShowHavingFunPopup allowed it.
        Scene.ShowPopup("ResultPopup", parm, (object callback) =>
        {
            if ((string)callback == "RETRY")
            {
                BMSoundHelper.PlayBGM("bgm", 0, true);
                RestartGame();
            }

            if (canAppearRatePopup)
            {
                Scene.ShowPopup("HavingFunPopup");
            }
        });

        // OnGameOver fires once ShowPopup has returned, after the game-over and trophy effects.
        if (OnGameOver != null)
        {
            OnGameOver();
        }
    }

    /// <summary>
    /// Offers a continue for the current score. Accepting calls GainRewardContinue directly,
    /// without the video path in coShowVideoAd; declining ends the game.
    /// </summary>
    public void ContinueGame()
    {
        Scene.ShowPopup("ContinuePopup", currentScore, (object callback) =>
        {
            if ((bool)callback)
            {
                GainRewardContinue();
            }
            else
            {
                StartCoroutine(CoEndGame());
            }
        });
    }

    private IEnumerator coPlaySoundApplause()
    {
        yield return new WaitForSeconds(0.5f);
        BMSoundHelper.Play("applause");
    }

    /// <summary>
    /// Allows the popup at most once per session through isShownRate and three times overall
    /// through HAVINGFUN_SHOW_COUNT, and only from the second played game. It then needs a new high
    /// score, or a game count that is a multiple of 15 past the best-score game: playedCount 32
    /// with bestScoreAchievedStage 17 gives 15 and qualifies. A true result is counted as shown at
    /// once.
    /// </summary>
    private bool CheckCanShowHavingFunPopup()
    {
        if (isShownRate)
        {
            return false;
        }

        int currentCount = PlayerPrefs.GetInt("HAVINGFUN_SHOW_COUNT", 0);
        if (currentCount >= 3)
        {
            return false;
        }

        int playedCount = DataContainer<Data.Root>.Data.gameData.record.playedCount;
        if (playedCount < 2)
        {
            return false;
        }

        int bestScoreAchievedStage = DataContainer<Data.Root>.Data.gameData.record.bestScoreAchievedStage;
        if (didAchievedHighScore || (playedCount - bestScoreAchievedStage) % 15 == 0)
        {
            PlayerPrefs.SetInt("HAVINGFUN_SHOW_COUNT", currentCount + 1);
            PlayerPrefs.Save();

            isShownRate = true;
            return true;
        }
        return false;
    }

    private IEnumerator CoPlayShine()
    {
        // enabledShine is only ever set to true, so at most one shine loop runs per instance. The
        // loop ends only when its coroutine is stopped or the object is destroyed.
        if (enabledShine)
        {
            yield break;
        }

        enabledShine = true;

        while (true)
        {
            yield return new WaitForSeconds(BLOCK_SHINE_SEC);

            if (GameState == STATE.PLAY)
            {
                board.PlayShine();
            }
        }
    }

    public void Pause()
    {
    }

    public void Resume()
    {
    }

    // 선택된 블록을 제외한 나머지 블록들의 충돌처리를 설정
    private void SetEnableNonSelectedBlocksCollider(bool active)
    {
        // The selected block is skipped. Its collider is switched separately in OnMouseDragEvent.
        foreach (Block b in blockManager.Blocks)
        {
            if (b == selectedBlock)
            {
                continue;
            }
            b.SetEnableCollider(active);
        }
    }

    // 블록 트윈의 완료
    private void CompleteAllBlocksAllTweens()
    {
        // Completes the tweens stored under each of the three instance IDs a block has: transform,
        // GameObject and component. AnimateSelectedBlockScale tags its tween with the component
        // ID, so that scale tween is finished here too.
        foreach (Block b in blockManager.Blocks)
        {
            HOTween.Complete(b.transform.GetInstanceID());
            HOTween.Complete(b.gameObject.GetInstanceID());
            HOTween.Complete(b.GetInstanceID());
        }
    }

    private IEnumerator CoPlaceToBoard(List<BoardTile> targetTiles)
    {
        // Scores the move, advances the tutorial or the block set, saves, and checks for the end
        // of the game. The scene stays locked from here until the tutorial finish or the final
        // unlock. The wait on star animations unlocks it earlier, so input is allowed during that
        // wait.
        Debugger.Assert(targetTiles != null, "CoPlaceToBoard : parameter targetTiles is null");

        selectedBlock.IsGrabbed = false;

        Scene.Lock();
        BMSoundHelper.Play("put");

        // Offset from the block's first tile to the first target tile. CheckTargetBoardTile built
        // the list in tile order starting from that tile, so moving the whole block by this offset
        // lines every tile up.
        Vector3 posGap = targetTiles[0].transform.position - selectedBlock.Tiles[0].transform.position;
        Vector3 snapTargetPos = selectedBlock.transform.position + posGap;
        selectedBlock.AnimateTileScale(1f);

        selectedBlock.ActiveTilesDropShadow(false);

        // Tiles receive the block only after the snap tween completes, so lines are checked on the
        // final layout.
        yield return StartCoroutine(selectedBlock.SnapTo(snapTargetPos).WaitForCompletion());

        foreach (BoardTile t in targetTiles)
        {
            t.PlaceBlock(selectedBlock);
        }

        // A placement made in rotate mode uses up one rotation and refreshes the gauge.
        if (rotateHandler.IsRotateMode)
        {
            rotateHandler.ConsumeRotate();
            rotateHandler.SetGauge();
        }

        board.HideAllShadows();
        board.HideHintBlock();

        // Captured before Abandon, so the score and word effects appear where the block landed.
        scoreEffectPosition = selectedBlock.transform.position;
        selectedBlockColorIndex = selectedBlock.ColorIndex;

        // Only element 0, the number of removed lines, is used here.
        List<int> removedData = board.CheckAndRemoveEachLines();
        int removedLineCount = removedData[0];
        int tileScore = selectedBlock.Tiles.Count;

        int lineScore;
        if (removedLineCount == 1)
        {
            lineScore = (removedLineCount + 1) * 5 * removedLineCount;
        }
        else
        {
            lineScore = (removedLineCount + 1) * 10 * removedLineCount;
        }

        UpdateScore(tileScore);
        if (removedLineCount > 0)
        {
            ShowLineScore(lineScore, removedLineCount);
            UpdateScore(lineScore);
        }

        if (removedLineCount > 1)
        {
            AnimateWordEffect(removedLineCount);
        }

        // SoundComboHit
        if (removedLineCount == 0)

        {
            lineBreakSoundInitCount++;
        }
        else
        {
            // Each placement that clears lines plays the next combo sound, cycling from 01 to 08.
            // A single non-clearing placement between clears keeps the chain; two or more in a row
            // reset it to 01. Clears on three placements in a row play 01, 02 and 03, while clear,
            // miss, miss, clear plays 01 and then 01.
            if (lineBreakSoundInitCount > 1)
            {
                lineBreakSoundIndex = 1;
            }
            BMSoundHelper.Play(string.Format("combo_hit_0{0}", lineBreakSoundIndex));
            lineBreakSoundIndex++;
            if (lineBreakSoundIndex > 8)
            {
                lineBreakSoundIndex = 1;
            }
            lineBreakSoundInitCount = 0;
        }

        // The saved placedBlockCount drives the set number below and is saved immediately.
        DataContainer<Data.Root>.Data.gameData.record.placedBlockCount++;
        DataContainer<Data.Root>.Data.gameData.SaveContext();

        selectedBlock.Abandon();
        selectedBlock = null;

        // An integer percentage, so 0 means fewer than 1 percent of basic tiles hold a block,
        // which includes an empty board. Outside the tutorial this earns the clear bonus.
        OccupancyRate = CheckOccupancyRateOnBoard();
        if (!tutorialManager.IsOn && OccupancyRate == 0)
        {
            StartCoroutine("CoBoardClear");
        }

        if (tutorialManager.IsOn)
        {
            // When Next() moves to another step, the coroutine waits 1.3, 4.5 or 2.5 seconds for
            // steps 1 to 3 before NextTutorial rebuilds. When no step is left, the tutorial ends
            // and a normal game starts.
            if (tutorialManager.Next())
            {
                if (tutorialManager.Step == 1)
                {
                    yield return new WaitForSeconds(1.3f);
                }
                else if (tutorialManager.Step == 2)
                {
                    yield return new WaitForSeconds(4.5f);
                }
                else if (tutorialManager.Step == 3)
                {
                    yield return new WaitForSeconds(2.5f);
                }

                NextTutorial();
            }
            else
            {
                // Finishing the tutorial marks it cleared, counts it as a played game, restarts
                // into a normal game and unlocks the scene itself. The rest of the method is then
                // skipped.
                tutorialManager.SetActive(false);

                yield return new WaitForSeconds(2.0f);

                DWATTHelper.endStageEvent(true, -1);

                DataContainer<Data.Root>.Data.gameData.record.didClearedTutorial = true;
                DataContainer<Data.Root>.Data.gameData.SaveContext();
                UpdatePlayedCount();
                DWATTHelper.logEvent("playinfo", "PlayedCount", DataContainer<Data.Root>.Data.gameData.record.playedCount.ToString());
                Debug.Log("PlayedCount : " + DataContainer<Data.Root>.Data.gameData.record.playedCount.ToString());

                RestartGame();

                yield return new WaitForSeconds(0.5f);

                ShowStartWord();

                Scene.Unlock();

                yield break;
            }
        }

        int placedBlockCount = DataContainer<Data.Root>.Data.gameData.record.placedBlockCount;
        // Every third placement starts a new set: placedBlockCount 6 gives SetNumber 3.
        // GetDifficulty returns null at placedBlockCount 3, which is set 2, and a table chosen by
        // occupancy from set 3 on.
        if (!tutorialManager.IsOn && placedBlockCount % 3 == 0)
        {
            SetNumber = (placedBlockCount / 3) + 1;

            byte[][] difficulty = GetDifficulty(placedBlockCount);
            yield return StartCoroutine(blockManager.UpdateList(difficulty).WaitForCompletion());
        }

        // The save happens before the end check, so a game about to end stays stored until
        // CoEndGame resets the save.
        SaveCurrentGame();

        bool hasPlaceForBlock = GetPlaceableBlockCount() > 0;

        // Input is allowed again while star animations finish, and IsEndGame runs only after their
        // count drops to zero.
        if (board.StarAnimCount > 0)
        {
            Scene.Unlock();
            yield return new WaitUntil(() => board.StarAnimCount == 0);
        }

        bool isEndGame = IsEndGame(hasPlaceForBlock);
        if (isEndGame)
        {
            // No continue is offered once one has been used, or below 100 points; the game then
            // ends after a 1 second delay.
            if (DataContainer<Data.Root>.Data.gameData.record.didContinued || currentScore < 100)
            {
                yield return StartCoroutine(CoEndGame(1f));
            }
            else
            {
                // CONTINUE stops the play-time counter while the offer is handled. Offline, the
                // game ends at once. If a video is available, the popup appears after 1 second and
                // a yes starts the ad. Otherwise the game ends and the failed request is logged.
                GameState = STATE.CONTINUE;
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    StartCoroutine(CoEndGame(0));
                }
                else if (AdManager.IsPossibleToShowVideo())
                {
                    yield return new WaitForSeconds(1f);

                    if (selectedBlock != null)
                    {
                        ResetSelectedBlock();
                    }

                    Scene.ShowPopup("ContinuePopup", currentScore, (object callback) =>
                    {
                        if ((bool)callback)
                        {
                            ShowVideoAd();
                        }
                        else
                        {
                            StartCoroutine(CoEndGame(0));
                        }
                    });
                }
                else
                {
                    yield return StartCoroutine(CoEndGame(0));
                    DWATTHelper.logEvent("VideoAds", "RequestFail", "Continue");
                }
            }
        }
        Scene.Unlock();
    }

    private bool IsEndGame(bool _hasPlaceForBlock)
    {
        // When no block fits as it is and rotation is possible, GetPlaceableByRotate tries rotated
        // shapes. The game ends only if neither check finds a place, and the rotation check may
        // rotate blocks and show a hint.
        if (!_hasPlaceForBlock && rotateHandler.IsPossibleRotate)
        {
            _hasPlaceForBlock = GetPlaceableByRotate();
        }
        return !_hasPlaceForBlock;
    }

    private void GainRewardContinue()
    {
        // didContinued blocks a second continue in this game. coAnimateShake then frees space
        // before play resumes.
        DataContainer<Data.Root>.Data.gameData.record.didContinued = true;
        StartCoroutine("coAnimateShake");
        GameState = STATE.PLAY;
    }

    private IEnumerator coAnimateShake()
    {
        // Locks the scene, shakes the tiles from board.GetMaxSquareTiles for 1.5 seconds, then
        // removes them and checks for moves again. If none remain the game still ends; the state
        // is saved either way.
        Scene.Lock();

        var tiles = board.GetMaxSquareTiles();
        board.ShakeTiles(tiles);

        yield return new WaitForSeconds(1.5f);

        cam.gameObject.Shake(0.5f, new Vector3(0.5f, 0.5f, 0));
        BMSoundHelper.Play("combo_hit_09");
        board.RemoveRandomSquare(tiles);
        board.HideHintBlock();
        OccupancyRate = CheckOccupancyRateOnBoard();

        bool hasPlaceForBlock = GetPlaceableBlockCount() > 0;
        bool isEndGame = IsEndGame(hasPlaceForBlock);
        if (isEndGame)
        {
            StartCoroutine(CoEndGame());
        }
        SaveCurrentGame();
        Scene.Unlock();
    }

    private void ShowVideoAd()
    {
        StartCoroutine(coShowVideoAd());
    }

    private IEnumerator coShowVideoAd()
    {
        // Waits one frame before checking the network and showing the ad.
        yield return null;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Offline, the continue popup is closed with false and no ad is shown.
            Scene.ClosePopup("ContinuePopup", false);
        }
        else
        {
            Scene.Lock();

            // The result callback logs the impression, continues the game on success or ends it
            // otherwise, and unlocks the scene locked above.
            AdManager.ShowVideo("rewardad", delegate (bool result)
            {
                DWATTHelper.logEvent("VideoAds", "Impression", "Continue");
                if (result)
                {
                    GainRewardContinue();
                    DWATTHelper.logEvent("VideoAds", "Receive", "Continue");
                }
                else
                {
                    StartCoroutine(CoEndGame());
                    DWATTHelper.logEvent("VideoAds", "Cancel", "Continue");

                }
                Scene.Unlock();
            });
        }
    }

    /// <summary>
    /// 현재 보드에서 회전만을 통해 블록들을 배치할 수 있는지 확인합니다.
    /// </summary>
    /// <returns>블록들이 배치할 수 있으면 true, 불가능할 경우 false</returns>
    private bool GetPlaceableByRotate()
    {
        // Steps each tray block through Block.ROTATION.COUNT matrix rotations and counts fits for
        // each orientation. Clearing hintIndices first makes the hint record the first fitting
        // position found. Once any rotation of a block fits, the hint is shown and the search
        // stops, so later blocks are not tried. Each block's matrix is left as its last rotation
        // step set it.
        hintIndices.Clear();

        bool result = false;
        for (int i = 0; i < blockManager.Blocks.Count; i++)
        {
            if (blockManager.Blocks[i].State == RECYCLE_STATE.OCCUPIED)
            {
                for (int j = 0; j < (int)Block.ROTATION.COUNT; j++)
                {
                    blockManager.Blocks[i].RotateMatrix();
                    if (CheckCanPlaceCurrentBlocksOnBoard(blockManager.Blocks[i]) > 0)
                    {
                        result = true;
                    }
                }
                if (result)
                {
                    ShowHintBlock();
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 현재 보드의 점유율을 확인하는 함수입니다.
    /// </summary>
    /// <returns>보드의 점유율</returns>
    private int CheckOccupancyRateOnBoard()
    {
        // Counts BASIC tiles and tiles holding a block, and returns an integer percentage: 27
        // filled out of 81 basic tiles gives 2700 / 81 = 33. A tile holding a block is counted
        // whatever its type.
        int hasBlockCount = 0;
        int basicTilecount = 0;

        for (int i = 0; i < board.Tiles.Count; i++)
        {
            if (board.Tiles[i].BoardType == HexaConst.BOARD_TYPE.BASIC)
            {
                basicTilecount += 1;
            }

            if (board.Tiles[i].HasBlock)
            {
                hasBlockCount += 1;
            }
        }

        return (hasBlockCount * 100) / basicTilecount;
    }

    private void SetLevel()
    {
        int playedCount = DataContainer<Data.Root>.Data.gameData.record.playedCount;
        int lastPlayedTime = DataContainer<Data.Root>.Data.gameData.record.lastPlayedTime;
        int bestScore = DataContainer<Data.Root>.Data.gameData.record.bestScore;
        int lastScore = DataContainer<Data.Root>.Data.gameData.record.lastScore;
        int bestScoreAchievedStage = DataContainer<Data.Root>.Data.gameData.record.bestScoreAchievedStage;

        // Conditions are checked in order and the first match wins. A level other than 3 becomes
        // 3. Otherwise, comparing this game with the previous lastScore and lastPlayedTime: both
        // 15000+ points or both 180+ seconds give 5; both 10000+ points, or playedCount equal to
        // bestScoreAchievedStage with currentScore above bestScore, give 4; both under 3000 points
        // or 10+ games since the best give 1; both under 5000 give 2; anything else gives 3.
        if (level != 3)
        {
            Level = 3;
        }
        else if (lastScore >= 15000 && currentScore >= 15000)
        {
            Level = 5;
        }
        else if (lastPlayedTime >= 180 && playTime >= 180)
        {
            Level = 5;
        }
        else if (lastScore >= 10000 && currentScore >= 10000)
        {
            Level = 4;
        }
        else if (playedCount == bestScoreAchievedStage && currentScore > bestScore)
        {
            Level = 4;
        }
        else if (lastScore < 3000 && currentScore < 3000)
        {
            Level = 1;
        }
        else if (playedCount - bestScoreAchievedStage >= 10)
        {
            Level = 1;
        }
        else if (lastScore < 5000 && currentScore < 5000)
        {
            Level = 2;
        }
        else
        {
            Level = 3;
        }
    }

    private byte[][] GetDifficulty(int _placedBlockCount)
    {
        byte[][] difficulty = null;
        // The set number is placedBlockCount / 3 + 1, so sets 1 and 2 return null. From set 3,
        // occupancy of 45 or more picks the easy table, 30 to 44 normal and below 30 hard;
        // occupancy 38 gives normal. CurrentDifficulty changes only in those cases.
        if (_placedBlockCount / 3 + 1 > 2)
        {
            if (occupancyRate >= 45)
            {
                difficulty = DataContainer<Data.Root>.Data.gameData.difficulty_easy;
                CurrentDifficulty = "easy";
            }
            else if (occupancyRate >= 30)
            {
                difficulty = DataContainer<Data.Root>.Data.gameData.difficulty_normal;
                CurrentDifficulty = "normal";
            }
            else
            {
                difficulty = DataContainer<Data.Root>.Data.gameData.difficulty_hard;
                CurrentDifficulty = "hard";
            }
        }

        return difficulty;
    }

    /// <summary>
    /// 보드에서 선택된 블록이 놓일 타일들을 확인하는 함수입니다.
    /// </summary>
    /// <param name="b">선택된 블록</param>
    /// <returns>블록이 놓일 타일들</returns>
    private List<BoardTile> CheckTargetBoardTile(Block b)
    {
        // Raycasts the screen point under the block's first tile for a UI item. Every tile is then
        // mapped by its world offset from the first tile, applied to that item's position, so the
        // preview lines up with the hit cell rather than the raw drag position. A tile that lands
        // off the board, on a disabled or occupied tile, or where CanPlaceBlock is false makes the
        // whole result null.
        Debugger.Assert(b != null, "CheckTargetBoardTile : parameter b is null");

        // 첫 번째 타일을 기준점으로 설정
        Vector3 guide = cam.WorldToScreenPoint(selectedBlock.Tiles[0].transform.position);
        tk2dUIItem item = tk2dUIManager.Instance.RaycastForUIItem(guide);
        if (item == null)
        {
            return null;
        }

        List<BoardTile> result = new List<BoardTile>();
        for (int i = 0; i < selectedBlock.Tiles.Count; ++i)
        {
            // 타일 사이의 간격만큼 화면 좌표계에서 이동시킴
            Vector3 diff = selectedBlock.Tiles[0].transform.position - selectedBlock.Tiles[i].transform.position;
            Vector3 toPosition = cam.WorldToScreenPoint(item.transform.position - diff);
            tk2dUIItem hitItem = tk2dUIManager.Instance.RaycastForUIItem(toPosition);
            if (hitItem == null)
            {
                return null;
            }

            BoardTile boardTile = hitItem.GetComponent<BoardTile>();
            if (boardTile == null)
            {
                return null;
            }

            if (!boardTile.IsEnable || boardTile.HasBlock)
            {
                return null;
            }

            if (!boardTile.CanPlaceBlock)
            {
                return null;
            }
            
            // Star and owner data are written to each tile as it is matched, during drag previews
            // as well. They stay set when a later tile makes the result null.
            boardTile.HasStar = selectedBlock.Tiles[i].HasStar;
            boardTile.OwnerBlock = selectedBlock.Tiles[i];
            result.Add(boardTile);
        }
        return result;
    }

    /// <summary>
    /// 현재 점수를 업데이트합니다.
    /// </summary>
    /// <param name="amount">업데이트 할 점수</param>
    public void UpdateScore(int amount)
    {
        // The best-score check must see the score before amount is added, so it runs first.
        if (IsNewBestScore(amount))
        {
            StartCoroutine("CoNewBestScore");
        }
        currentScore += amount;
        if (OnUpdateScore != null)
        {
            OnUpdateScore(currentScore);
        }
    }

    private bool IsNewBestScore(int _amount)
    {
        // True only for the addition that first passes a nonzero best score outside the tutorial.
        // With best 500, 480 + 30 qualifies; 510 + 10 does not, because 510 is already above it;
        // 400 + 100 does not, because 500 only equals it. With best 0, as in a first game, it is
        // never true.
        if (tutorialManager.IsOn)
        {
            return false;
        }

        if (DataContainer<Data.Root>.Data.gameData.record.bestScore == 0)
        {
            return false;
        }

        if (currentScore > DataContainer<Data.Root>.Data.gameData.record.bestScore)
        {
            return false;
        }

        if (currentScore + _amount <= DataContainer<Data.Root>.Data.gameData.record.bestScore)
        {
            return false;
        }

        return true;
    }

    public void ShowLineScore(int _amount, int _removedLineCount)
    {
        // Up to 2 lines use scale 1.8, 3 lines use 2.2, and 4 or more use 2.6.
        if (_removedLineCount <= 2)
        {
            AnimateLineScoreFeedback(_amount, 1.8f);
        }
        else if (_removedLineCount == 3)
        {
            AnimateLineScoreFeedback(_amount, 2.2f);
        }
        else
        {
            AnimateLineScoreFeedback(_amount, 2.6f);
        }
    }

    public void ShowStartWord()
    {
        WordEffect obj = BMPool.GetItem<WordEffect>("wordEffect", scoreEffectContainer);
        obj.transform.localPosition = Vector3.up * 3;
        obj.Show(1.3f);
    }

    private void UpdatePlayedCount()
    {
        // Each call counts one played game and saves at once. CoEndGame and the tutorial finish
        // both call it.
        DataContainer<Data.Root>.Data.gameData.record.playedCount = DataContainer<Data.Root>.Data.gameData.record.playedCount + 1;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }

    private void UpdateBestScoreAchievedStage()
    {
        // Records, by playedCount, which game set the best score. SetLevel and
        // CheckCanShowHavingFunPopup measure the games played since then.
        DataContainer<Data.Root>.Data.gameData.record.bestScoreAchievedStage = DataContainer<Data.Root>.Data.gameData.record.playedCount;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }

    private void UpdateLastPlayedTime()
    {
        // Truncated to whole seconds; SetLevel compares this value with 180 at the end of the next
        // game.
        DataContainer<Data.Root>.Data.gameData.record.lastPlayedTime = (int)PlayTime;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }

    private void UpdateLastScore()
    {
        DataContainer<Data.Root>.Data.gameData.record.lastScore = currentScore;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }

    public void UpdateBestScore()
    {
        // didAchievedHighScore is set for this game in both branches. OnUpdateBestScore fires even
        // when the best is unchanged.
        if (currentScore > DataContainer<Data.Root>.Data.gameData.record.bestScore)
        {
            didAchievedHighScore = true;
            DataContainer<Data.Root>.Data.gameData.record.bestScore = currentScore;
            DataContainer<Data.Root>.Data.gameData.SaveContext();
            UpdateBestScoreAchievedStage();
        }
        else
        {
            didAchievedHighScore = false;
        }

        if (OnUpdateBestScore != null)
        {
            OnUpdateBestScore(DataContainer<Data.Root>.Data.gameData.record.bestScore);
        }
    }

    /// <summary>
    /// 현재 보드에서 놓을 수 있는 블록의 수를 확인합니다.
    /// </summary>
    /// <returns>놓을 수 있는 블록의 수</returns>
    private int GetPlaceableBlockCount()
    {
        // Counts tray blocks that fit somewhere as they are, drawing those white and dimming the
        // rest to half alpha. Clearing hintIndices makes the hint hold the first fitting position
        // of the first fitting block. The hint is shown only when exactly one placement exists
        // across all blocks; with 2 or more, none is shown.
        hintIndices.Clear();

        int result = 0;
        int hintCount = 0;

        foreach (Block b in blockManager.Blocks)
        {
            if (b.State == RECYCLE_STATE.OCCUPIED)
            {
                Color color = Color.white;
                int count = CheckCanPlaceCurrentBlocksOnBoard(b);
                if (count > 0)
                {
                    result++;
                    hintCount += count;
                }
                else
                {
                    color.a = 0.5f;
                }
                b.SetTilesColor(color);
            }
        }

        if (hintCount == 1)
        {
            ShowHintBlock();
        }

        return result;
    }

    /// <summary>
    /// 보드에 블록이 놓일 수 있는지 확인하는 함수입니다.
    /// </summary>
    /// <param name="b">보드에 배치될 블록</param>
    /// <returns>블록을 놓을 수 있는 경우의 수</returns>
    public int CheckCanPlaceCurrentBlocksOnBoard(Block b)
    {
        Debugger.Assert(b != null, "CheckCanPlaceCurrentBlocksOnBoard : parameter b is null");
        // Turns the block matrix into flat offsets with board.Width as the row stride, then tries
        // each board tile as the top-left corner and skips corners where the matrix would run past
        // the last row or column. With Width and Height 9, a full 2x2 matrix gives offsets 0, 1,
        // 9, 10, and corner 20 is row 2, column 2, so tiles 20, 21, 29 and 30 must all allow
        // placement.
        int[,] matrix = b.Matrix;
        int matrixHeight = matrix.GetLength(0);
        int matrixWidth = matrix.GetLength(1);

        // 현재 블록의 행렬을 순회하며 블록이 있는 행렬의 인덱스만 리스트로 받아옴
        List<int> tileIndices = new List<int>();
        for (int y = 0; y < matrixHeight; ++y)
        {
            for (int x = 0; x < matrixWidth; ++x)
            {
                if (matrix[y, x] == 0)
                {
                    continue;
                }
                tileIndices.Add(board.Width * y + x);
            }
        }

        // 놓을 수 있는 경우의 수 카운트
        int count = 0;

        // 보드판을 순회하며 블록을 겹치지 않고 배치할 수 있는 타일이 있는지 확인
        for (int i = 0; i < board.Tiles.Count; ++i)
        {
            int totalHeight = (board.Tiles[i].Index / board.Height) + matrixHeight;
            if (totalHeight > board.Height)
            {
                continue;
            }
            int totalWidth = (board.Tiles[i].Index % board.Width) + matrixWidth;
            if (totalWidth > board.Width)
            {
                continue;
            }
            bool result = true;
            for (int j = 0; j < tileIndices.Count; j++)
            {
                // board.Tiles is read at the summed value, so this relies on Tiles being ordered
                // by Index.
                int index = board.Tiles[i].Index + tileIndices[j];
                if (!board.Tiles[index].CanPlaceBlock)
                {
                    result = false;
                    break;
                }
            }

            if (result)
            {
                count++;
                // Only the first fit is recorded, while hintIndices is still empty. Callers clear
                // it before a search, so later fits and later blocks do not overwrite the hint.
                if (hintIndices.Count <= 0)
                {
                    AddHintBlock(board.Tiles[i].Index, tileIndices);
                }
            }
        }
        return count;
    }

    private void AddHintBlock(int boardTileIndex, List<int> blockIndices)
    {
        foreach (int blockIndex in blockIndices)
        {
            int hintIndex = boardTileIndex + blockIndex;
            hintIndices.Add(hintIndex);
        }
    }

    /// <summary>
    /// 블록이 선택됐을 때 선택된 블록의 시작 pivot을 정해주는 함수입니다.
    /// </summary>
    /// <returns>블록의 시작 pivot 값</returns>
    private Vector3 GetSelectedBlockPickUpPos()
    {
        Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
        // Holds the block 3.5 units above the pointer and 3.2 units nearer on z than where it was
        // pressed.
        return new Vector3(pos.x, pos.y + 3.5f, selectedBlockOriginPos.z - 3.2f);
    }

    /// <summary>
    /// 선택되었던 블록을 다시 원래대로 초기화해주는 함수입니다.
    /// </summary>
    private void ResetSelectedBlock()
    {
        // Needs selectedBlock to be set; callers check this first. The block snaps back to where
        // it was pressed, returns to tray size, and is dimmed if it fits nowhere. Clearing
        // selectedBlock ends the selection, and rotate mode resumes its indicator.
        selectedBlock.IsGrabbed = false;
        Color color = Color.white;
        if (CheckCanPlaceCurrentBlocksOnBoard(selectedBlock) <= 0)
        {
            color.a = 0.5f;
        }
        selectedBlock.SetTilesColor(color);

        selectedBlock.SnapTo(selectedBlockOriginPos);
        AnimateSelectedBlockScale(HexaConst.BLOCK_GEN_SIZE, 0.2f);
        selectedBlock.ActiveTilesDropShadow(false);
        selectedBlock.AnimateTileScale(1f);
        selectedBlock = null;

        board.HideAllShadows();

        if (rotateHandler.IsRotateMode)
        {
            rotateHandler.StartIndicator();
        }
    }


    public bool HasSavedGame()
    {
        // A saved game exists only when none of the fields reset by SetDefaultSaveData still holds
        // its -1 or null marker.
        if (DataContainer<Data.Root>.Data.gameData.record.currentScore == -1)
        {
            return false;
        }
        if (DataContainer<Data.Root>.Data.gameData.record.setNumber == -1)
        {
            return false;
        }
        if (DataContainer<Data.Root>.Data.gameData.record.placedBlockCount == -1)
        {
            return false;
        }
        if (DataContainer<Data.Root>.Data.gameData.record.playTime == -1)
        {
            return false;
        }
        if (DataContainer<Data.Root>.Data.gameData.record.occupancyRate == -1)
        {
            return false;
        }
        if (DataContainer<Data.Root>.Data.gameData.record.boardState == null)
        {
            return false;
        }
        if (DataContainer<Data.Root>.Data.gameData.record.blockManagerState == null)
        {
            return false;
        }
        return true;
    }

    public void SetDefaultSaveData()
    {
        // Marks each resumable field as empty, using the markers HasSavedGame tests. Other record
        // fields, such as the seed and the star counts, keep their values.
        DataContainer<Data.Root>.Data.gameData.record.currentScore = -1;
        DataContainer<Data.Root>.Data.gameData.record.setNumber = -1;
        DataContainer<Data.Root>.Data.gameData.record.placedBlockCount = -1;
        DataContainer<Data.Root>.Data.gameData.record.playTime = -1;
        DataContainer<Data.Root>.Data.gameData.record.occupancyRate = -1;
        DataContainer<Data.Root>.Data.gameData.record.boardState = null;
        DataContainer<Data.Root>.Data.gameData.record.blockManagerState = null;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }

    private void SaveCurrentGame()
    {
        // LoadGame needs both parts: the board, counters and seed come from SaveBoardState and the
        // tray from SaveBlocks.
        SaveBoardState();
        SaveBlocks();
    }


    private void SaveBoardState()
    {
        List<int[]> result = new List<int[]>();

        foreach (var tile in board.Tiles)
        {
            int type = (int)tile.BoardType;
            int colorIndex = tile.ColorIndex;
            int hasBlock = (tile.HasBlock ? 1 : 0);
            int hasStar = (tile.HasStar ? 1 : 0);
            // Four ints per tile, in board.Tiles order: type, color index, block flag and star
            // flag. LoadGame passes these arrays back to GenerateBoard.
            result.Add(new int[] { type, colorIndex, hasBlock, hasStar });
        }

        DataContainer<Data.Root>.Data.gameData.record.boardState = result.ToArray();
        // Play time is truncated to whole seconds, so a resumed game restarts its timer from that
        // second.
        DataContainer<Data.Root>.Data.gameData.record.playTime = (int)PlayTime;
        DataContainer<Data.Root>.Data.gameData.record.currentScore = CurrentScore;
        DataContainer<Data.Root>.Data.gameData.record.setNumber = setNumber;
        DataContainer<Data.Root>.Data.gameData.record.occupancyRate = occupancyRate;
        DataContainer<Data.Root>.Data.gameData.record.gainedStarCount = rotateHandler.GainedStarCount;
        DataContainer<Data.Root>.Data.gameData.record.usedRotateCount = rotateHandler.UsedRotateCount;
        DataContainer<Data.Root>.Data.gameData.record.lastSeed = BMTool.Seed;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }

    private void SaveBlocks()
    {
        List<int[]> result = new List<int[]>();

        foreach (var block in blockManager.Blocks)
        {
            int type;
            int rotation;
            // Empty tray slots are stored with NONE type and rotation. That keeps one entry per
            // slot, so slot positions survive a reload.
            if (block.State != RECYCLE_STATE.OCCUPIED)
            {
                type = (int)HexaConst.BLOCK_TYPE.NONE;
                rotation = (int)Block.ROTATION.NONE;
            }
            else
            {
                type = (int)block.Type;
                rotation = (int)block.Rotation;
            }
            result.Add(new int[] { type, rotation });
        }

        DataContainer<Data.Root>.Data.gameData.record.blockManagerState = result.ToArray();
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }

    private void ShowHintBlock()
    {
        Debugger.Assert(hintIndices != null, "ShowHintBlock : hintIndices is null");
        // No hints are shown in the tutorial, even when a fit has been recorded.
        if (tutorialManager.IsOn)
        {
            return;
        }
        board.ShowHintBlock(hintIndices);
    }

    /// <summary>
    /// 라인 블록이 제거될 시 화면상에 보여지는 점수 연출 함수입니다.
    /// </summary>
    /// <param name="_score">표시할 점수</param>
    /// <param name="_scale">연출 크기</param>
    private void AnimateLineScoreFeedback(int _score, float _scale)
    {
        ScoreEffectLine obj = BMPool.GetItem<ScoreEffectLine>("scoreEffectLine", scoreEffectContainer);
        // Placed at the landing spot, shifted 0.25 to the left and 5 toward the camera.
        obj.transform.position = scoreEffectPosition + Vector3.left * 0.25f + Vector3.back * 5;
        obj.Show(_score, _scale);
    }

    private void AnimateClearScoreFeedback()
    {
        ScoreEffectLine obj = BMPool.GetItem<ScoreEffectLine>("scoreEffectLine", scoreEffectContainer);
        obj.transform.localPosition = Vector3.up;
        obj.Show(CLEAR_BOARD_SCORE, 2.6f);
    }

    private void AnimateClearWordEffect()
    {
        WordEffect obj = BMPool.GetItem<WordEffect>("wordEffect", scoreEffectContainer);
        obj.transform.localPosition = Vector3.up * 3 + Vector3.back * 5;
        obj.ShowPerfect(1.0f);
    }

    private void AnimateWordEffect(int _removedLineCount)
    {
        WordEffect obj = BMPool.GetItem<WordEffect>("wordEffect", scoreEffectContainer);
        // More lines raise the word higher above the landing spot: 1.0 for 2 lines, 1.4 for 3, and
        // 1.75 for 4 or more. CoPlaceToBoard calls this only for 2 or more lines.
        if (_removedLineCount == 2)
        {
            obj.transform.position = scoreEffectPosition + Vector3.up * 1.0f + Vector3.back * 5;
        }
        else if (_removedLineCount == 3)
        {
            obj.transform.position = scoreEffectPosition + Vector3.up * 1.4f + Vector3.back * 5;
        }
        else
        {
            obj.transform.position = scoreEffectPosition + Vector3.up * 1.75f + Vector3.back * 5;
        }
        obj.Show(_removedLineCount, 1f);
    }

    // boardClear
    private IEnumerator CoBoardClear()
    {
        // Shakes the camera, runs the tile clear effect, then adds the bonus with its effects. The
        // result is saved only while a saved game exists, so a game that CoEndGame has already
        // reset is not stored again.
        cam.gameObject.Shake(0.5f, new Vector3(0.5f, 0.5f, 0));
        yield return new WaitForSeconds(0.6f);
        board.ClearEffectTiles();
        yield return new WaitForSeconds(0.2f);
        UpdateScore(CLEAR_BOARD_SCORE);
        AnimateClearScoreFeedback();
        AnimateClearWordEffect();
        if (HasSavedGame())
        {
            SaveCurrentGame();
        }
    }

    private IEnumerator CoNewBestScore()
    {
        // The effect appears half a second after the score passes the best.
        yield return new WaitForSeconds(0.5f);
        AnimateBestScore();
    }

    private void AnimateBestScore()
    {
        BMSoundHelper.Play("newbest");
        NewBestScore obj = BMPool.GetItem<NewBestScore>("NewBestScore", scoreEffectContainer);
        obj.transform.localPosition = Vector3.up * 6;
        obj.Show(2f, this);
    }


    // blockscale
    private void AnimateSelectedBlockScale(Vector3 scale, float animateSec = 0.2f)
    {
        // The tween is tagged with the block's instance ID. Completing that ID first ends any
        // earlier scale tween, so two tweens never drive localScale at once. selectedBlock must be
        // set.
        int tweenId = selectedBlock.GetInstanceID();
        HOTween.Complete(tweenId);
        TweenParms parms = new TweenParms()
            .Prop("localScale", scale)
            .IntId(tweenId)
            .Ease(EaseType.EaseOutQuad);

        HOTween.To(selectedBlock.transform, animateSec, parms);
    }

    private IEnumerator CoAnimateGameOverEffect()
    {
        // Input stays locked for about 2 seconds while the tiles turn gray and the UI hides.
        Scene.Lock(); //use with caution
        if (BMSoundHelper.EnableSFX)
        {
            BMSound.Instance.Play("game_over_cartoon", 0.8f);
        }
        board.ToGrayTiles();

        yield return new WaitForSeconds(1.5f);
        HideUI();
        yield return new WaitForSeconds(0.5f);

        Scene.Unlock();
    }

    private void InitUIPosition()
    {
        // Rest positions that ShowUI moves the bars back to.
        topUIPosition = topUI.transform.localPosition;
        bottomUIPosition = bottomUI.transform.localPosition;
    }

    public void ShowNewBest()
    {
        // Starts at zero scale and grows to full size over half a second.
        newBestImage.gameObject.SetActive(true);
        newBestImage.transform.localScale = Vector3.zero;
        TweenParms parms = new TweenParms()
            .Prop("localScale", Vector3.one)
            .Ease(EaseType.EaseInOutBack);

        HOTween.To(newBestImage.transform, 0.5f, parms);
    }

    private void ShowUI()
    {
        // Puts the top bar at y 15 and the bottom bar at y -17, the positions HideUI moves them
        // to. Both then slide to their rest positions, starting 0.3 seconds into the sequence.
        var sequence = new Sequence();
        topUI.enabled = false;
        topUI.transform.localPosition = new Vector3(0, 15, -1);
        TweenParms parms = new TweenParms()
            .Prop("localPosition", topUIPosition)
            .Ease(EaseType.EaseOutBack);

        Tweener t = HOTween.To(topUI.transform, 0.5f, parms);
        sequence.Insert(0.3f, t);

        bottomUI.transform.localPosition = new Vector3(0, -17, -3);
        parms = new TweenParms()
            .Prop("localPosition", bottomUIPosition)
            .Ease(EaseType.EaseOutBack);

        t = HOTween.To(bottomUI.transform, 0.5f, parms);
        sequence.Insert(0.3f, t);
        sequence.Play();
    }

    private void HideUI()
    {
        var sequence = new Sequence();
        // Board colliders go off first, so no tile takes input while the board shrinks. The board
        // tweens to zero scale, then is deactivated and given back boardScale so a later game
        // starts at the right size. The bars slide off starting at 0.2 seconds.
        board.BoardTileColliderSetActive(false);
        TweenParms parms = new TweenParms()
            .Prop("localScale", new Vector3(0, 0, 0))
            .Ease(EaseType.EaseInOutBack)
            .OnComplete(delegate ()
            {
                board.gameObject.SetActive(false);
                board.transform.localScale = boardScale;
            });

        Tweener t = HOTween.To(board.transform, 0.5f, parms);
        sequence.Insert(0f, t);

        topUI.enabled = false;
        parms = new TweenParms()
            .Prop("localPosition", new Vector3(0, 15, -1))
            .Ease(EaseType.EaseInOutBack);

        t = HOTween.To(topUI.transform, 0.3f, parms);
        sequence.Insert(0.2f, t);

        parms = new TweenParms()
            .Prop("localPosition", new Vector3(0, -17, -3))
            .Ease(EaseType.EaseInOutBack);

        t = HOTween.To(bottomUI.transform, 0.3f, parms);
        sequence.Insert(0.2f, t);

        sequence.Play();
    }

    private void ReportDWATTLog()
    {
        // Runs before SetLevel, so Level is the value from before this game's update, while
        // PlayedCount already includes this game.
        DWATTHelper.logEvent("playinfo", "Playtime", ((int)playTime).ToString());
        DWATTHelper.logEvent("playinfo", "Score", currentScore.ToString());
        DWATTHelper.logEvent("playinfo", "Level", level.ToString());
        DWATTHelper.logEvent("playinfo", "Continue", DataContainer<Data.Root>.Data.gameData.record.didContinued.ToString());
        DWATTHelper.logEvent("playinfo", "PlayedCount", DataContainer<Data.Root>.Data.gameData.record.playedCount.ToString());
        DWATTHelper.logEvent("playinfo", "SetNumber", setNumber.ToString());
        DWATTHelper.logEvent("playinfo", "GetStar", rotateHandler.GainedStarCount.ToString());
        DWATTHelper.logEvent("playinfo", "Rotate", rotateHandler.UsedRotateCount.ToString());
    }
}
