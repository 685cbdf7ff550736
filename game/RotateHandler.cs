/*
 * Tracks a star gauge that grants one rotate charge per six stars, and drives the rotate button,
 * progress ring, badge and particle effects from it. Each star that arrives on the board raises
 * the gauge through OnArrivedStarPoint, and SetGauge then redraws the ring, the buttons and the
 * badge. Toggling the button switches rotate mode, which animates indicators on occupied blocks
 * and notifies OnRotateModeEvent listeners. ConsumeRotate later spends six stars. The gauge value
 * is written to PlayerPrefs on every change.
 */
using UnityEngine;

public class RotateHandler : MonoBehaviour 
{
    [SerializeField] private BlockManager blockManager;
    [SerializeField] private TutorialManager tutorialManager;

    [SerializeField] private GameObject rotateButtonActive;
    [SerializeField] private GameObject rotateButtonInactive;
    [SerializeField] private GameObject badge;
    [SerializeField] private tk2dSprite rotateButtonUp;
    [SerializeField] private tk2dSprite rotateButtonDown;
    [SerializeField] private tk2dTextMesh chargeCount;

    [SerializeField] private Renderer progress;
    [SerializeField] private ParticleSystem readyLooping;
    [SerializeField] private ParticleSystem starArrive;
    [SerializeField] private ParticleSystem activeEffect;

    public static System.Action OnRotateModeEvent;

    private const int FULL_CHARGE_COUNT = 6;
    private const int DEFAULT_GAUGE_COUNT = 0;
    private const int DEFAULT_CHARGE_COUNT = 0;

    private int currentGaugeIndex;
    private int gaugeCount;

    public int GaugeCount
    {
        get { return gaugeCount; }
        set
        {
            gaugeCount = value;
            PlayerPrefs.SetInt("ROTATE_GAUGE_COUNT", value);
        }
    }

    /// <summary>
    /// Integer division on GaugeCount - 1: a gauge of 6 gives 0, 12 gives 1 and 13 gives 2. The
    /// badge shows only when the gauge exceeds six.
    /// </summary>
    public int RotateChargeCount{ get { return (GaugeCount - 1)/FULL_CHARGE_COUNT; } }
    public bool IsPossibleRotate { get { return GaugeCount >= FULL_CHARGE_COUNT; } }
    public bool IsRotateMode{ get; set; }

    public int GainedStarCount{get;set;}
    public int UsedRotateCount{get;set;}

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled handler receives no stars and a
        // re-enabled one is not subscribed twice.
        Board.OnArrivedStarPoint += OnArrivedStarPoint;
    }

    void OnDisable()
    {
        Board.OnArrivedStarPoint -= OnArrivedStarPoint;
    }

    public void Init()
	{
	    currentGaugeIndex = 0;

	    // Only a fresh game with no placed blocks resets the gauge: to zero, or to the tutorial's
	    // preset if the tutorial is not cleared. Otherwise the current gauge is kept.
	    if(DataContainer<Data.Root>.Data.gameData.record.placedBlockCount == 0)
	    {
	        if(DataContainer<Data.Root>.Data.gameData.record.didClearedTutorial)
                GaugeCount = DEFAULT_GAUGE_COUNT; 
            else
                GaugeCount = tutorialManager.RotateGaugeCount;
	    }

	    gameObject.SetActive(true);

	    IsRotateMode = false;

	    StopIndicator();
        SetupRotateButton(false);
	}

    public void SetActive(bool _active)
    {
        gameObject.SetActive(_active);
    }

    public void StartIndicator()
    {
        foreach ( var block in blockManager.Blocks )
        {
            if(block.State != RECYCLE_STATE.OCCUPIED) continue;
			
            Holoville.HOTween.Sequence motion = block.AnimateIndicator();
            if ( motion != null ){
                motion.Play();}
        }
    }

    private void StartIndicatorRing()
    {
        foreach ( var block in blockManager.Blocks )
        {
            if(block.State != RECYCLE_STATE.OCCUPIED) continue;

            block.PlayIndicatorRing();
        }
    }

    public void StopIndicator()
    {
        foreach ( var block in blockManager.Blocks )
        {
            if(block.State != RECYCLE_STATE.OCCUPIED) continue;
			
            block.StopAnimationIndicator();
        }
    }
	
    public void OnArrivedStarPoint()
    {
        starArrive.Play();

        ++GaugeCount;
        ++GainedStarCount;

        // The clip suffix is the position within the current charge: gauge 7 plays star_get_01,
        // and gauge 12 plays star_get_00 plus the bonus clip.
        if(BMSoundHelper.EnableSFX)
            BMSound.Instance.Play("star_get_0"+ (GaugeCount % FULL_CHARGE_COUNT), 0.8f, false, 1f);

        if(GaugeCount % FULL_CHARGE_COUNT == 0)
        { 
            if(BMSoundHelper.EnableSFX)
                BMSound.Instance.Play("star_get_bonus", 0.6f, false, 1f);
        }

        SetGauge();
    }

    public void SetGauge()
    {
        float fromAngle = progress.material.GetFloat("_Angle"); 
        float nextValue = 0.0f;

        // The ring runs from 0 to 100. A completed charge shows full; otherwise integer math gives
        // partial steps, so a gauge of 4 gives 66.
        if(GaugeCount > 0 && GaugeCount % FULL_CHARGE_COUNT == 0)
        {
            nextValue = 100.0f;
            activeEffect.Play();
        }
        else
            nextValue = GaugeCount % FULL_CHARGE_COUNT * 100 / FULL_CHARGE_COUNT; 

        // When the gauge wraps into a new charge, the target drops below the current angle, so the
        // animation restarts from empty instead of running backward.
        if(fromAngle > nextValue) fromAngle = 0.0f;
        progress.GetComponent<AngleAnimation>().Do(progress, fromAngle, nextValue, 0.5f);

        rotateButtonActive.SetActive(IsPossibleRotate);
        rotateButtonInactive.SetActive(!IsPossibleRotate);

        AnimateReadyLooping();

        SetBadge();
    }

    public void ConsumeRotate()
    {
        // Only the looping effect is refreshed here; the ring, buttons and badge change on the
        // next SetGauge.
        GaugeCount = GaugeCount - FULL_CHARGE_COUNT;

        SetupRotateButton(false);

        AnimateReadyLooping();
    }

    public void ActiveButton(bool _active)
    {
        rotateButtonActive.GetComponent<BoxCollider>().enabled = _active;
    }

    void SetupRotateButton(bool _active)
    {
        IsRotateMode = _active;
        if(_active) 
        {
            BMSoundHelper.Play("star_active", false, 1f);

            StartIndicator();
            StartIndicatorRing();
        }
        else
            StopIndicator();

        rotateButtonActive.GetComponent<tk2dUIToggleButton>().IsOn = _active;
        // While rotate mode is on, the active button's collider is off, so it takes no further
        // taps.
        rotateButtonActive.GetComponent<BoxCollider>().enabled = !_active;
    }

    void SetBadge()
    {
        chargeCount.text = string.Format("{0}", RotateChargeCount);
        if(GaugeCount > FULL_CHARGE_COUNT)
            badge.SetActive(true);
        else
            badge.SetActive(false);
    }

    void AnimateReadyLooping()
    {
        readyLooping.gameObject.SetActive(IsPossibleRotate);
    }

    void OnToggleRotate(tk2dUIToggleButton _toggleButton)
    {
        IsRotateMode = _toggleButton.IsOn;
        SetupRotateButton(IsRotateMode);
        activeEffect.Play();
        // Counted on every toggle, whether it switched rotate mode on or off.
        ++UsedRotateCount;

        readyLooping.gameObject.SetActive(false);

        if(OnRotateModeEvent != null)
            OnRotateModeEvent();
    }
}
