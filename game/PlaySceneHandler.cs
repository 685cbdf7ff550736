/*
 * Drives the play screen. While the scene is enabled it subscribes to Hexa's static events and
 * copies score, best score, level, time, difficulty, set number and occupancy rate into labels. It
 * unsubscribes in OnDisable, so a disabled scene stops receiving updates. On entry it chooses
 * between the tutorial, a saved game and a new game, and leaving the scene resets the saved game
 * data. Pausing sets the game state to PAUSE, and the pause popup's callback restores PLAY.
 */
using UnityEngine;

public class PlaySceneHandler : MonoBehaviour, IGameScene
{

    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    [SerializeField]
    Hexa hexa;
    [SerializeField]
    GameObject playInfo;
    // about score
    [SerializeField]
    tk2dTextMesh currentScoreLabel;
    [SerializeField]
    private tk2dTextMesh bestScoreLabel;
    [SerializeField]
    private TextMesh levelLabel;
    [SerializeField]
    private TextMesh timeLabel;
    [SerializeField]
    private TextMesh difficultyLabel;
    [SerializeField]
    private TextMesh setNumberLabel;
    [SerializeField]
    private TextMesh occupancyRateLabel;
    [SerializeField]
    private TextMesh dataSetLabel;
    /// <summary>
    /// Set by OnEscape and OnClickPause and cleared by their popup callbacks. Only OnEscape checks
    /// it, so escape cannot open a second popup on top.
    /// </summary>
    private bool isPopupOpen = false;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void DoDataExchange()
    {

    }

    void OnEnable()
    {
        // Register Event OnUpdateScore
        Hexa.OnUpdateScore += OnUpdateScore;
        Hexa.OnUpdateBestScore += OnUpdateBestScore;
        Hexa.OnLevelChanged += OnLevelChanged;
        Hexa.OnTimeChanged += OnTimeChanged;
        Hexa.OnDifficultyChanged += OnDifficultyChanged;
        Hexa.OnSetNumberChanged += OnSetNumberChanged;
        Hexa.OnOccupancyRateChanged += OnOccupancyRateChanged;
    }

    void OnDisable()
    {
        // Unregister Event OnUpdateScore
        Hexa.OnUpdateScore -= OnUpdateScore;
        Hexa.OnUpdateBestScore -= OnUpdateBestScore;
        Hexa.OnLevelChanged -= OnLevelChanged;
        Hexa.OnTimeChanged -= OnTimeChanged;
        Hexa.OnDifficultyChanged -= OnDifficultyChanged;
        Hexa.OnSetNumberChanged -= OnSetNumberChanged;
        Hexa.OnOccupancyRateChanged -= OnOccupancyRateChanged;
    }

    public void OnEnterScene(object param)
    {
        // Shows the stored best score as soon as the scene opens, before any score event arrives.
        OnUpdateBestScore(DataContainer<Data.Root>.Data.gameData.record.bestScore);
        isPopupOpen = false;

        OnDataSetChanged();

        // 튜토리얼 여부
        if (!DataContainer<Data.Root>.Data.gameData.record.didClearedTutorial)
        {
            // Until the tutorial is cleared, the tutorial runs even if a saved game exists.
            hexa.StartTutorial();
        }
        else
        {
            if (hexa.HasSavedGame())
            { // 저장된 게임을 로드
                LoadGame();
            }
            else
            {
                StartGame(); // 새 게임 시작
            }
        }
        
        PlayBGM();
    }

    public void OnLeaveScene()
    {
        // 홈으로 돌아갈 때, 이전 게임 정보 리셋
        hexa.SetDefaultSaveData();
    }

    void StartGame()
    {
        hexa.StartGame();
    }

    void LoadGame()
    {
        hexa.LoadGame();
    }

    void Restart()
    {
        // play log : 재시작
        DWATTHelper.endStageEvent(true); 
        // reset
        if (hexa.tutorialManager.IsOn)
        {
            hexa.tutorialManager.IsOn = false;
        }
        hexa.RestartGame();
    }

    void OnEscape()
    {
        if (isPopupOpen)
            return;
        isPopupOpen = true;
        // The result is ignored; the callback only clears the flag so that escape can open the
        // quit popup again.
        Scene.ShowPopup("QuitPopup", string.Empty, (result) => {
            this.isPopupOpen = false;
        });
    }

    private void OnUpdateScore(int _score)
    {
        this.UpdateScoreLabel(_score);
    }

    private void OnUpdateBestScore(int _score)
    {
        this.UpdateBestScoreLabel(_score);
    }

    private void OnLevelChanged(int _level)
    {
        this.levelLabel.text = string.Format("Level {0}", _level);
    }

    private void OnTimeChanged(float _playTime)
    {
        // Minutes and seconds come from whole seconds, with the fraction dropped: 125.7 becomes
        // 125 and shows as "02:05". Minutes past 99 print with more digits.
        this.timeLabel.text = string.Format("{0:D2}:{1:D2}",(int)_playTime / 60, (int)_playTime % 60);
    }

    private void OnDifficultyChanged(string _difficulty)
    {
        this.difficultyLabel.text = string.Format("{0}",_difficulty);
    }

    private void OnSetNumberChanged(int _setNumber)
    {
        this.setNumberLabel.text = string.Format("{0} Set",_setNumber);
    }

    private void OnOccupancyRateChanged(int _occupancyRate)
    {
        this.occupancyRateLabel.text = string.Format("{0}%",_occupancyRate);
    }

    private void OnDataSetChanged()
    {
        this.dataSetLabel.text = string.Format("{0}",DataContainer<Data.Root>.GetPostfix());
    }

    private void UpdateScoreLabel(int score)
    {
        currentScoreLabel.GetComponent<CountAnimation>().Do(score);
    }

    private void UpdateBestScoreLabel(int score)
    {
        bestScoreLabel.GetComponent<CountAnimation>().Do(score);
    }

    private void PlayBGM()
    {
        // Stops any current music first, then starts the "bgm" track.
        BMSoundHelper.StopBGM(0, true, 0.5f);
        BMSoundHelper.PlayBGM("bgm", 0, true);
    }

    void OnClickRestart()
    {
        Restart();
    }

    void OnClickPause()
    {
        BMSoundHelper.Play("button");

        // The game stays paused while the popup is open; the callback restores PLAY whatever the
        // result.
        hexa.GameState = Hexa.STATE.PAUSE;

        isPopupOpen = true;
        Scene.ShowPopup("PausePopup", string.Empty, (result) => {
            this.isPopupOpen = false;
            hexa.GameState = Hexa.STATE.PLAY;
        });
    }

    /// <summary>
    /// Toggles between data sets A and B. Any other postfix leaves nextPostfix empty, which is then
    /// set, reloaded and stored as is.
    /// </summary>
    private void OnClickDataSet()
    {
        /// data set a,b를 바꾸는 버튼
        /// 현재 데이타 셋이 a면 b로, b면 a 로 바꾸고 data를 리로드 시킨 뒤 restart
        string nextPostfix = string.Empty;
        switch (DataContainer<Data.Root>.GetPostfix())
        {
            case "A":
            {
                nextPostfix = "B";
                break;
            }
            case "B":
            {
                nextPostfix = "A";
                break;
            }
        }

        DataContainer<Data.Root>.SetPostfix(nextPostfix);
        DataContainer<Data.Root>.Reload();
        PlayerPrefs.SetString("DATA_SET",nextPostfix);
        // The label is read back from the container after the switch, so it shows the postfix that
        // is actually set. The game then restarts with the reloaded data.
        OnDataSetChanged();

        // restart
        Restart();
    }

    private void OnClickPlayInfo()
    {
        // The play-info panel toggles only when the cheat flag is on; otherwise the click does
        // nothing.
        if(PriveLio.Profile.IsEnableCheat)
        {
            this.playInfo.SetActive(!this.playInfo.activeSelf);
        }
    }
}
