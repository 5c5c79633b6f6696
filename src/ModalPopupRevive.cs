/*
 * Runs a timed revive popup for a failed level. The modal-started signal resets the countdown,
 * fills both bars, sets the title and button layout, plays the in animation and hooks the timer
 * tick into the per-frame updater delegate. The tick drains the bars and counter, and on timeout,
 * back button or close the popup plays its out animation with reviveSuccessful false. Continue
 * either spends a free revive or requests a rewarded ad, whose result signal sets success and the
 * reward time. When the out animation finishes, the modal closes and dispatches success with that
 * time or failure with the reason, then dispatches the level pause toggle with false.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale.Plugins;
using TabTale.Publishing;
using TabTale;

public class ModalPopupRevive : BaseModalView, IBackButtonListener
{
    public enum ReasonForRevive
    {
        CAUGHT,
        LEVEL_TIME_OUT,
        OBJECTIVE_FAILED,
        UNDEFINED
    }

    public Image reviveFillAlone;
    public Image reviveFillTwoButtons;
    public Text reviveTitle;
    public Text reviveCounter;

    public Button reviveContinueAlone;
    public Button reviveContinue;
    public Button reviveCache;

    public Text freeReviveText;
    /// <summary>
    /// Recomputed each time the screen is prepared and read by the continue handler to choose the
    /// free path over the ad.
    /// </summary>
    bool hasFreeRevive = false;

    public Text additionalTimeAloneNum;
    public Text additionalTimeTwoButtonsNum;
    public Text additionalTimeAloneSecondPart;

    public Image heroImage;

    [Inject]
    public ReviveStart reviveStart { get; set; }
    [Inject]
    public ReviveAnimationInFinished reviveAnimationInFinished { get; set; }
    [Inject]
    public ReviveAnimationOutFinished reviveAnimationOutFinished { get; set; }
    [Inject]
    public ReviveSuccess reviveSuccess { get; set; }
    [Inject]
    public ReviveFailed reviveFailed { get; set; }
    [Inject]
    public LevelTogglePause levelTogglePause { get; set; }
    [Inject]
    public ReviveModalStarted reviveModalStarted { get; set; }
    [Inject]
    public OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }
    [Inject]
    public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
    [Inject]
    public RewardedAdResultSignal rewardedAdResultSignal { get; set; }
    [Inject]
    public IRewardedAds iRewaredAds { get; set; }
    [Inject]
    public GeneralParameterConfigModel generalParameterConfigModel { get; set; }
    [Inject]
    public InterstitialChecker interstitialChecker { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public ProgressStateModel progressStateModel { get; set; }
    [Inject]
    public InventoryStateModel inventory { get; set; }
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    [Inject]
    public SpriteStorage spriteStorage { get; set; }

    /// <summary>
    /// Update invokes this every frame; Start adds Empty so the delegate keeps a target after the
    /// timer tick is removed, since invoking a null delegate would throw.
    /// </summary>
    delegate void Updater();
    Updater updater;

    /// <summary>
    /// Total seconds for this revive, used as the denominator for the bar fill.
    /// </summary>
    float reviveTime;
    float currentReviveTime;
    /// <summary>
    /// Last whole number written to the counter; the text changes only when the rounded remaining
    /// time drops below it.
    /// </summary>
    int currentReviveIntTime;

    bool reviveSuccessful;
    /// <summary>
    /// Time sent with the success signal: the config value for a free revive, or the ad reward
    /// value.
    /// </summary>
    int reviveRewardAdditionalTime;
    int additionalTimeRevive;

    Animator animator;

    ReasonForRevive reasonForStartRevive;

    void Empty()
    {
    }

    protected override void Awake()
    {
        base.Awake();
		// Subscribed in Awake, unlike the other signals in Start, so a modal-started dispatch that
		// arrives before Start still runs.
		reviveModalStarted.AddListener(OnReviveModalStarted);
    }

    protected override void Start() {
        base.Start();

        updater += Empty;

        reviveStart.AddListener(this.OnReviveStart);
        reviveAnimationInFinished.AddListener(this.OnReviveAnimationInFinished);
        reviveAnimationOutFinished.AddListener(this.OnReviveAnimationOutFinished);
		rewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
     }

	public void OnDestroy() {
		reviveStart.RemoveListener(this.OnReviveStart);
		reviveAnimationInFinished.RemoveListener(this.OnReviveAnimationInFinished);
		reviveAnimationOutFinished.RemoveListener(this.OnReviveAnimationOutFinished);
		reviveModalStarted.RemoveListener(OnReviveModalStarted);
		rewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);
	}

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
        // The back button counts as declining the revive, the same as a timeout.
        ClosePanelAndLoseLife();
        return true;
    }

    void PrepareReviveScreenForAnimIn(ReasonForRevive reasonForRevive, bool showCacheButtonRevive) {
        // UNDEFINED has no branch, so the previous title text stays.
        if (reasonForRevive == ReasonForRevive.LEVEL_TIME_OUT)
            reviveTitle.text = "Time out!";
        else if (reasonForRevive == ReasonForRevive.CAUGHT)
            reviveTitle.text = "Busted!";
        else if (reasonForRevive == ReasonForRevive.OBJECTIVE_FAILED)
            reviveTitle.text = "Failed!";

        // Only one layout shows at a time: the lone continue button, or continue plus cache.
        reviveContinueAlone.gameObject.SetActive(!showCacheButtonRevive);
        reviveContinue.gameObject.SetActive(showCacheButtonRevive);
        reviveCache.gameObject.SetActive(showCacheButtonRevive);

        string addTime = "+" + additionalTimeRevive.ToString();

		// In these two modes the lone layout reads "Reset!" and hides the number, though the
		// number text is still set below.
		if (Game.game.level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE) {
			additionalTimeAloneSecondPart.text = "Reset!        ";
			additionalTimeAloneNum.gameObject.SetActive(false);
		} else {
			additionalTimeAloneSecondPart.text = "seconds    ";
			additionalTimeAloneNum.gameObject.SetActive(true);
		}

		additionalTimeAloneNum.text = addTime;
		additionalTimeTwoButtonsNum.text = addTime;

        // The parents of the number labels are toggled so only the time row of the visible layout
        // shows.
        additionalTimeAloneNum.gameObject.transform.parent.gameObject.SetActive(!showCacheButtonRevive);
        additionalTimeTwoButtonsNum.gameObject.transform.parent.gameObject.SetActive(showCacheButtonRevive);

        hasFreeRevive = false;
        // The free revive is offered only when it has not been used on this level yet.
        bool isFreeReviveUsedInLevel = mapStateModel.IsFreeReviveUsedInLevel(Game.game.level.id);
        bool isCostumeKingActive = inventory.ItemInUse("CostumeKing");

        // A free revive needs the CostumeKing item in use and no free revive already used on this
        // level.
        if (!isFreeReviveUsedInLevel && isCostumeKingActive)
        {
            hasFreeRevive = true;
            freeReviveText.gameObject.SetActive(true);
        }
        else
            freeReviveText.gameObject.SetActive(false);
    }
   
    public void OnClickBackground()
    {
		// Only while more than one second remains, so a tap leaves at least zero and never ends
		// the countdown itself; for example 1.5 becomes 0.5.
		if (currentReviveTime > 1) {
			currentReviveTime--;
		}
    }

    void TickingReviveTimer()
    {
        // Unscaled time, so Time.timeScale does not slow the countdown.
        currentReviveTime -= Time.unscaledDeltaTime;

        if (currentReviveTime >= 0)
        {
            float reviveBarPercentage = currentReviveTime / reviveTime;
            reviveFillAlone.fillAmount = reviveBarPercentage;
            reviveFillTwoButtons.fillAmount = reviveBarPercentage;

            int newReviveIntTime = Mathf.RoundToInt(currentReviveTime);

            // For example, with 5 seconds the threshold starts at 5; at 4.4 remaining the rounded
            // value 4 is lower, so the counter shows 4.
            if (newReviveIntTime < currentReviveIntTime) 
            {
                currentReviveIntTime = newReviveIntTime;
                reviveCounter.text = currentReviveIntTime.ToString();
            }
        }
        else
        {
            // ClosePanelAndLoseLife removes this tick, so the timeout branch runs once.
            ClosePanelAndLoseLife();
        }
    }

    void ClosePanelAndLoseLife()
    {
        currentReviveTime = 0;
        reviveFillAlone.fillAmount = 0;
        reviveFillTwoButtons.fillAmount = 0;
        reviveSuccessful = false;

        // Removing the tick stops further ticks, so a timeout cannot trigger the out animation
        // again.
        animator.SetTrigger("AnimationOut");
        updater -= TickingReviveTimer;
    }

    void EnablingAllButtonsOnPanel(GameObject panel, bool enable)
    {
        // Children without a Button component are skipped.
        foreach (Transform child in panel.transform.GetChildren())
            if (child.gameObject.GetComponent<Button>() != null)
                child.gameObject.GetComponent<Button>().interactable = (enable);
    }

    void Update()
    {
        updater();
    }

	public void OnClickHandlerContinue() {
		// The countdown stops when a free revive is available or an ad is ready. Otherwise it
		// keeps running while the rewarded ad request is sent.
		if (hasFreeRevive || iRewaredAds.IsAdReady()) {
			updater-=TickingReviveTimer;
		}

        if(hasFreeRevive)
        {
            // Marks the level before granting, so the free revive is not offered again on this
            // level.
            mapStateModel.UseFreeReviveOnLevel(Game.game.level.id);
            SkipAd();
        }
        else
        {
			// The request carries the configured extra time; the result signal's reward value
			// becomes the granted time.
			GameElementData ge = new GameElementData(GameElementType.State, "additionalTimeRevive", additionalTimeRevive);
			requestRewardedAdsSignal.Dispatch(ge);
		}
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
	}

	public void OnClickHandlerCache() {
		DevDebug.Log ("+++ OnClickHandlerCache for revive screen");
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
	}

    void OnReviveModalStarted(ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
    {
        this.reviveTime = reviveTime;
        currentReviveTime = reviveTime;
        // Truncated start value, for example 5.7 becomes 5, which is the first threshold the
        // counter compares against.
        currentReviveIntTime = (int) reviveTime;

        reviveFillAlone.fillAmount = 1f;
        reviveFillTwoButtons.fillAmount = 1f;

        reasonForStartRevive = reasonForRevive;
        reviveSuccessful = false;
        reviveRewardAdditionalTime = 0;
        // Defaults to 0 when the config lacks the key; a success with 0 is still dispatched, with
        // an error logged.
        additionalTimeRevive = generalParameterConfigModel.GetInt("additionalTimeRevive", 0);

        PrepareReviveScreenForAnimIn(reasonForRevive, showCacheButtonRevive);

		// The animator is looked up on first use and cached.
		if (animator == null)
			animator = gameObject.GetComponent<Animator>();

        animator.SetTrigger("AnimationIn");

        // Removing before adding keeps exactly one tick subscribed even if the modal starts again
        // while the timer runs.
        updater -= TickingReviveTimer;
        updater += TickingReviveTimer;

		if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM)
			heroImage.sprite = spriteStorage.Get("ct5_level_popup_failed_tom");
		else
			heroImage.sprite = spriteStorage.Get("ct5_level_popup_failed_taffy");
    }

    void OnReviveStart(ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
    {
        reasonForStartRevive = reasonForRevive;
    }
       
    void OnReviveAnimationInFinished()
    {
        // Buttons become interactable only after the in animation, and the level pause toggle is
        // dispatched with true.
        EnablingAllButtonsOnPanel(gameObject, true);
        levelTogglePause.Dispatch(true);
    }

    void OnReviveAnimationOutFinished()
    {
        // The modal closes before the result is dispatched.
        gameObject.GetComponent<AppModalView>().Close();

		if (reviveSuccessful)
		{
			reviveSuccess.Dispatch(reviveRewardAdditionalTime);
			// Success is still dispatched when the time is zero or less; this check only logs an
			// error.
			if (reviveRewardAdditionalTime <= 0)
			{
				Debug.LogError("Warning: Attempt dispatch revive success with additional revive time <= 0 ! You really want this ?");
			}
		}
		else
		{
			reviveFailed.Dispatch(reasonForStartRevive);
		}

		// Dispatched after either outcome, mirroring the true sent when the in animation finished.
		levelTogglePause.Dispatch(false);
    }

    void SkipAd()
    {
        reviveSuccessful = true;
        reviveRewardAdditionalTime = additionalTimeRevive;
        animator.SetTrigger("AnimationOut");
    }

	void OnRewardedAdResultSignal(bool watch, GameElementData reward)
	{
		if (watch)
		{
			reviveSuccessful = true;
			// The granted time comes from the ad reward, not from the config.
			reviveRewardAdditionalTime = reward.value;
			analytics.RVWatchedEvent("REVIVE MODAL");
            Game.game.RVWatchedForRevive = true;
            animator.SetTrigger("AnimationOut");
		}
		else
		{
			// When the ad is not watched, the tick is subscribed again exactly once, so the
			// countdown resumes from the time it stopped at.
			updater -= TickingReviveTimer;
			updater += TickingReviveTimer;
		}
	}

    public void CloseButton()
    {
        ClosePanelAndLoseLife();
    }
}
