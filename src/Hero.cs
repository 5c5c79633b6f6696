/*
 * Drives the player character during a level: it reacts to injected game signals, turns touch or
 * mouse presses into walks toward seats, and runs feeding cycles, powerup costumes and win, fail
 * and revive reactions. Per-frame work runs through the updater delegate, which holds EmptyUpdater
 * until gameplay starts, then GameplayUpdater, plus Blinking while a powerup is warning. The
 * logical state lives in data.state and changes through SwitchState, which fires animator triggers
 * through Trigger on every hero, costume and outfit animator. Movement goes through the
 * PolyNavAgent: StartWalkingToSeat picks a hotspot, and ArrivedAtSeat, the agent's arrival
 * callback, decides whether to sit, stand, collect items or start feeding. Play-area bounds come
 * from the references-valid signal and the start seat from level initialization, and walking and
 * input depend on both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PolyNavAgent))]
public class Hero : TabTale.GameView {
	[Inject] public PowerUpStarted powerupStarted  { get; set; }
	[Inject] public PowerUpFinished powerupFinished { get; set; }
	[Inject] public LevelInitialized levelInitialized { get; set; }
	[Inject] public GameObjectReferencesValid gameObjectReferencesValid { get; set; }
	[Inject] public GameplayStarted gameplayStarted { get; set; }
	[Inject] public LevelWon levelWon { get; set; }
	[Inject] public LevelFailed levelFailed { get; set; }
	[Inject] public FeedingStarted feedingStarted { get; set; }
	[Inject] public FeedingEnded feedingEnded { get; set; }
	[Inject] public FeedingUpdate feedingUpdate { get; set; }
	[Inject] public FoodLaunched foodLaunched { get; set; }
	[Inject] public HeroLeftPatron heroLeftPatron { get; set; }
	[Inject] public Caught caught { get; set; }
	[Inject] public ReviveStart reviveStart { get; set; }
	[Inject] public ReviveSuccess reviveSuccess { get; set; }
	[Inject] public ReviveFailed reviveFailed { get; set; }
	[Inject] public LevelTogglePause gamePausedSignal { get; set; }
	[Inject] public TabTale.ItemConfigModel itemConfigModel { get; set; }
	[Inject] public TabTale.ItemGroupConfigModel itemGroupConfigModel { get; set; }
	[Inject] public TabTale.InventoryStateModel inventoryStateModel { get; set; }
	[Inject] public TabTale.CurrencyStateModel currencyStateModel { get; set; }
	[Inject] public CurrencyStateChanged currencyStateChanged { get; set; }
	[Inject] public PickedCurrency pickedCurrency { get; set; }
	[Inject] public PickedMisteryBox pickedMysteryBox { get; set; }
	[Inject] public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged { get; set; }
	[Inject] public PowerUpBlink powerupBlink { get; set; }
	[Inject] public TabTale.SoundManager soundManager { get; set; }
	[Inject] public VisualStyleConfigModel visualStyleConfigModel { get; set; }
	[Inject] public IncreaseScore increaseScore  { get; set; }
	[Inject] public StartWithTargetsBreathing StartWithTargetsBreathing  { get; set; }
	[Inject] public ForceHeroToSafeZone ForceHeroToSafeZone  { get; set; }

	private static int cuteCostumeNameHash = Animator.StringToHash ("Garfield_cute");

	/// <summary>
	/// Fetches the PolyNavAgent once and caches it. The Unity object truth test on _agent also
	/// fetches it again if the cached component was destroyed. The RequireComponent attribute on
	/// the class keeps the component present on the object.
	/// </summary>
	public PolyNavAgent agent {
		get {
			if(!_agent) {
				_agent = GetComponent<PolyNavAgent>();
			}
			return _agent;
		}
	}

	// animation state names - to make state comparison faster
	static int entryState = Animator.StringToHash("Entry");
	/// <summary>
	/// SwitchState compares these with the shortNameHash of layer 0 of defaultHeroAnimator only, so
	/// only the default animator's current state decides whether a trigger is skipped.
	/// </summary>
	static int idleState = Animator.StringToHash("Idle");
	static int walkingState = Animator.StringToHash("Walking");
	static int beggingState = Animator.StringToHash("Spray");
	static int eatingState = Animator.StringToHash("Eating");
	static int afterEatingState = Animator.StringToHash("DecideAfterEating");
	static int standingState = Animator.StringToHash("Standing");

	// parameters
	public static bool InputType = true;
	public HeroData data = new HeroData();
	public AudioSource steps;
		
    public GameObject startMarker;

	public Transform mouthLocator;
	public AnimationClip eatingAnimationClip;
	public List<Costume> costumes = new List<Costume>();
	/// <summary>
	/// Facing scale copied into visual.x while STANDING. StartFeeding sets x to 1 when the patron
	/// is at or to the right of the hero, and to -1 otherwise.
	/// </summary>
	Vector3 flipping = new Vector3(1, 1, 1);
	public List<GameObject> allMusicNotesGroup = new List<GameObject>();
	public Transform visual;
	public Animator defaultHeroAnimator;
	public Animator defaultHoverboardAnimator;
	Costume activeCostume = null;
	Costume oldCostume;
	public Transform cuteFX;
	public Transform superFX;
	public Transform invisibilityFX;
	public Transform costumeChangeFX;


	private PolyNavAgent _agent;
	/// <summary>
	/// Subtracted from y * 5 to build the visual's z. For y = 2, walking gives 10 - 1 = 9 and
	/// sitting gives 10 - 1.72 = 8.28.
	/// </summary>
	float zOffsetTowardsCameraWhenWalking = 1;
	float zOffsetTowardsCameraWhenSitting = 1.72f;
	
	float blinkTime = 0.1f;
	/// <summary>
	/// GameplayUpdater sets LongTimeInIdle after more than 4 seconds outside SPRAYING.
	/// RevertLongIdleTimeOnInitialValues clears it and the timer 0.2 seconds after it is called.
	/// </summary>
	[HideInInspector] public bool LongTimeInIdle;
	[HideInInspector] public float HeroIdleTime;
	/// <summary>
	/// Set only while agent.SetDestination runs, so ArrivedAtSeat can tell an arrival reported
	/// during that call from a later one.
	/// </summary>
	bool settingDestination = false;
	bool nearDestinationWhileSettingIt = false;
	/// <summary>
	/// Set after a walk starts or an arrival, so the next GameplayUpdater call skips ProcessInput
	/// once and then clears the flag.
	/// </summary>
	bool skipInputInThisTick = false;

	bool isBlinking;
	float blinkCurrentTime;
	[HideInInspector]public Transform activeFoodPiece;
	[HideInInspector]public Animator outfitAnimator;
	[HideInInspector]public Animator hoverBoardOutfitAnimator;
	public GameObject SprayEmiterLeft;
	public GameObject SprayEmiterRight;
	public GameObject SprayGoldEmiterLeft;
	public GameObject SprayGoldEmiterRight;
	public Transform winHeroHolder;
	[HideInInspector]public Transform outfitWinHeroHolder;

	int tickCounter = 0;
	
	/// <summary>
	/// Divides a patron's angryAlertDelay and the meal duration while the LASAGNA powerup is
	/// active. feedingSpeedupFactor returns it.
	/// </summary>
	float lasagnaSpeedupFactor = 2f;
	float foodLaunchTimeParam = 0;
	Dictionary<string,List<string>> foodToChoices = null;
	
	/// <summary>
	/// Multicast delegate called from Update. Handlers are always removed before they are added, so
	/// none is ever subscribed twice.
	/// </summary>
	delegate void Updater();
	Updater updater;
	
	List<Vector2> reachableDestinations = new List<Vector2>();
	
	Seat lastPickedSeat;

	AnimatorStateInfo _stateInfo;
	bool _thisOne;
	
	#region initialization
	/// <summary>
	/// Every listener added here has a matching removal in OnDestroy. Keep the two lists in step
	/// when a signal is added.
	/// </summary>
	void Awake () 
	{
		base.Awake();

		gameObjectReferencesValid.AddListener(OnGameObjectReferencesValid);
		levelInitialized.AddListener (OnLevelInitialized);
		gameplayStarted.AddListener (OnGameplayStarted);


		feedingUpdate.AddListener (OnFeedingUpdate);

		levelWon.AddListener (OnLevelWon);
		levelFailed.AddListener (OnLevelFailed);

		reviveStart.AddListener (OnReviveStart);
		reviveSuccess.AddListener (OnReviveSuccess);
		reviveFailed.AddListener (OnReviveFailed);

		powerupStarted.AddListener(OnPowerStarted);
		powerupFinished.AddListener(OnPowerFinished);

		gamePausedSignal.AddListener(OnGamePaused);
		powerupBlink.AddListener (Blink);

		ForceHeroToSafeZone.AddListener(ForceHeroToSafe);
	}

	void OnDestroy () {
		gameObjectReferencesValid.RemoveListener(OnGameObjectReferencesValid);
		levelInitialized.RemoveListener (OnLevelInitialized);
		gameplayStarted.RemoveListener (OnGameplayStarted);
		
		
		feedingUpdate.RemoveListener (OnFeedingUpdate);

		levelWon.RemoveListener (OnLevelWon);
		levelFailed.RemoveListener (OnLevelFailed);

		reviveStart.RemoveListener (OnReviveStart);
		reviveSuccess.RemoveListener (OnReviveSuccess);
		reviveFailed.RemoveListener (OnReviveFailed);

		powerupStarted.RemoveListener(OnPowerStarted);
		powerupFinished.RemoveListener(OnPowerFinished);
		

		gamePausedSignal.RemoveListener(OnGamePaused);
		powerupBlink.RemoveListener(Blink);

		ForceHeroToSafeZone.RemoveListener(ForceHeroToSafe);
	}


	void Start () {
		base.Start ();

		// Update calls updater with no null check, so it must hold a handler before the first
		// Update. Unity runs Start before that first frame.
		updater = EmptyUpdater;
		
		Game.game.hero = this;
		// Each costume animator is passed through ToggleVisibility once, which moves it along z
		// away from the visual's plane.
		foreach (var costume in costumes) {
			if (costume.animator != null) {
				ToggleVisibility (costume.animator);
			}

			if (costume.hoverboardAnimator != null) {
				ToggleVisibility (costume.hoverboardAnimator);
			}
		}

		// When the active outfit's id lacks "Classic", the default hero and hoverboard animators
		// are toggled as well, leaving the outfit animators in use.
		if (Game.game.activeOutfit != null && !Game.game.activeOutfit.id.Contains ("Classic")) {
			if (defaultHeroAnimator != null) {
				ToggleVisibility (defaultHeroAnimator);
			}
			if (defaultHoverboardAnimator != null) {
				ToggleVisibility (defaultHoverboardAnimator);
			}
		}
			
		cuteFX.gameObject.SetActive (false);
		superFX.gameObject.SetActive (false);
	}

	/// <summary>
	/// These empty overrides replace the base GameView enable and disable behaviour, so none of it
	/// runs for the hero.
	/// </summary>
	protected override void OnEnable ()
	{

	}

	protected override void OnDisable ()
	{

	}
	
	void EmptyUpdater() {}
		
	void InitializeHero() {
		
	}
	#endregion
	
	
	
	#region update
	void FixedUpdate() {
	}
	
	
	void Update () {
		updater();
	}

	bool animChangedInThisFrame = false;
	/// <summary>
	/// Runs every frame during gameplay. After the hero has won, failed or is hibernated it does
	/// nothing. Otherwise it advances the idle timer, reads input unless a skip was requested, and
	/// then keeps the current patron interaction going.
	/// </summary>
	void GameplayUpdater() {
		if(isHybernated() || hasFailed() || hasWon()) 
			return;

		if(Game.game.shouldSkipUpdater())
			return;

		
		// Example: 4.01 seconds spent outside SPRAYING makes the check pass once.
		// StartWithTargetsBreathing fires, and the timer stays parked until LongTimeInIdle is
		// cleared.
		if (!LongTimeInIdle && data.state != HeroData.State.SPRAYING) {
			HeroIdleTime += Time.deltaTime;
			if (HeroIdleTime > 4f) {
				HeroIdleTime = 0;
				LongTimeInIdle = true;
				StartWithTargetsBreathing.Dispatch ();
			}
		}
		
		if(!skipInputInThisTick) 
			ProcessInput();
		else
			skipInputInThisTick = false;
		
		// While a patron is attached: a blocking patron raises its hand and is kept from leaving.
		// Otherwise, if the hero is not already feeding, the hero either starts feeding or stands.
		if(isStandingByPatronForAnyReason()) {
			if(data.patron.isBlocking()) {
				data.patron.RaiseHand();
				data.patron.PreventFromLeaving();
			}
			else if(!isFeeding()) {
				data.patron.LowerHand();
				
				if(CanStartFeeding())
					StartFeeding(data.patron);
				else
					Stand();
			}
		}
	}

	Job _revertIdleJob;
	/// <summary>
	/// Does nothing unless the long-idle flag is set. The Job waits 0.2 seconds and its completion
	/// handler then resets the flag and the timer, whether or not the job was killed.
	/// </summary>
	public void RevertLongIdleTimeOnInitialValues () {
		if (LongTimeInIdle) {
			_revertIdleJob = Job.Make (Wait (0.2f), false);
			_revertIdleJob.OnJobComplete += (bool wasKilled) => {
				LongTimeInIdle = false;
				HeroIdleTime = 0;
			};
			_revertIdleJob.Start ();
		}
		
	}

	IEnumerator Wait(float seconds){
		yield return new WaitForSeconds(seconds);
	}

	void OnGamePaused(bool _isPaused) {
		// The coroutine is started by name, so the walking loop stops one frame later whether the
		// game is pausing or resuming.
		StartCoroutine("KillWalkSound");
	}
	/// <summary>
	/// Finds the first costume whose PowerupType equals the powerup's type. It activates that
	/// costume's animator objects before the name is returned, so they are active even when the
	/// name comes back empty.
	/// </summary>
	string FindCostumeName(Powerup powerup){
		string costumeName = string.Empty;
		for(int i = 0; i < costumes.Count; i++){
			if(costumes[i].PowerupType == powerup.powerType) {
				if(costumes[i].animator != null)
					costumes[i].animator.gameObject.SetActive (true);
				if(costumes[i].hoverboardAnimator != null)
					costumes[i].hoverboardAnimator.gameObject.SetActive (true);
				// costumeName comes from the animator's object name, and is empty when that animator
				// is null. If no costume matches the power type, an empty name is returned.
				costumeName = costumes[i].animator != null ? costumes[i].animator.gameObject.name : string.Empty;
				return costumeName;
			}
		}
		return costumeName;
	}

	Powerup _activePowerup;
	/// <summary>
	/// Wears the matching costume, switches on the FX object for LASAGNA, POOKIE or INVISIBILITY,
	/// and cancels any blink in progress. _activePowerup is stored for SwitchState and StartFeeding
	/// to read.
	/// </summary>
	void OnPowerStarted(Powerup powerup) {
		string costumeName = FindCostumeName (powerup);
		_activePowerup = powerup;

		if(costumeName != string.Empty) {
			WearCostume(costumeName);	
		}
		if(powerup.powerType == PowerupConfigData.Type.LASAGNA) {
			playCostumeChangeFX();
			superFX.gameObject.SetActive (true);
		}
		if(powerup.powerType == PowerupConfigData.Type.POOKIE) {
			playCostumeChangeFX();
			cuteFX.gameObject.SetActive (true);
		}
		if(powerup.powerType == PowerupConfigData.Type.INVISIBILITY) {
			invisibilityFX.gameObject.SetActive (true);
		}
		isBlinking = false;
	}
	
	/// <summary>
	/// Restores every patron whose angryAlertDelay was divided during LASAGNA, then reverses what
	/// OnPowerStarted switched on. It also stops Blinking, takes off the costume and resets the
	/// visual's y scale, which Blinking may have left at 0.
	/// </summary>
	void OnPowerFinished(Powerup pow) {
		if(pow.powerType == PowerupConfigData.Type.LASAGNA) {
			foreach(Transform patron in Game.game.allPatrons) {
				_loopPatron = patron.GetComponent<Patron>();
				if(_loopPatron != null) {
					if(_loopPatron.isModifiedAngryDelay) {
						DevDebug.LogDralara("changed angryAlertDelay from: " + _loopPatron.angryAlertDelay + " to: " + _loopPatron.initialAngryAlertDelay + " *** stop");
						_loopPatron.angryAlertDelay = _loopPatron.initialAngryAlertDelay;
						_loopPatron.isModifiedAngryDelay = false;
					}
				}
			}

			// A feeding cycle in progress gets its launch point recalculated with the restored
			// speed.
			if (isFeeding ())
				calculateFoodLaunchStartTimeBasedOnSpeedups ();
		}
		if(pow.powerType == PowerupConfigData.Type.LASAGNA) {
			playCostumeChangeFX();
			superFX.gameObject.SetActive(false);
		}
		if(pow.powerType == PowerupConfigData.Type.POOKIE) {
			playCostumeChangeFX();
			cuteFX.gameObject.SetActive (false);
		}
		if(pow.powerType == PowerupConfigData.Type.INVISIBILITY) {
			invisibilityFX.gameObject.SetActive (false);
		}
		updater -= Blinking;
		UnwearCostume();
		visual.localScale = new Vector3(visual.localScale.x, 1, visual.localScale.z);
		isBlinking = false;
		_activePowerup = null;
	}
	
	/// <summary>
	/// False with no patron. A patron without a specific component can always be fed. Otherwise
	/// that component's CanFeed decides.
	/// </summary>
	bool CanStartFeeding() {
		if(!data.patron)
			return false;
		
		if(data.patron.specific == null)
			return true;
		else
			return data.patron.specific.CanFeed();
	}

	/// <summary>
	/// Receives a feeding progress value. Example with a threshold of 1: progress 1 makes
	/// CheckKissing trigger "eat", end the cycle and set eatingAnimTriggered. The check below then
	/// either stands the hero or calls StartFeeding, which clears eatingAnimTriggered so the next
	/// cycle can run.
	/// </summary>
	public void Feeding(float progresParam) {
		CheckKissing(progresParam);
		if(progresParam >= foodLaunchTimeParam && !hasWon() && !hasFailed()) {
			if(data.patron == null) {
				Stand();
			}
			else if(data.patron.isBlocking()) {
				DevDebug.Log("Hero.Feeding: Stand");
				data.patron.PreventFromLeaving();
				Stand();
			}
			else {
				DevDebug.Log("Hero.Feeding: START FEEDING, state: " + data.state);
				if(!CanStartFeeding())
					Stand();
				else
					StartFeeding(data.patron);
			}
		}
	}

	public void Stand() {
		SwitchState(HeroData.State.STANDING);
	}

	#endregion
	
	#region Anim Controller lateupdate
	
	/// <summary>
	/// Keeps the visual's z tied to its y every frame except while sitting or hibernated, when Sit
	/// and adjustZAtStartSeat place it.
	/// </summary>
	void LateUpdate() {
		if(data.state != HeroData.State.SITTING && data.state != HeroData.State.HYBERNATED)
			visual.transform.position = adjustZPositionForWalking(transform.position);
		if (data.state == HeroData.State.STANDING) {
			if (visual.localScale.x != flipping.x) {
				visual.localScale = new Vector3 (flipping.x, visual.localScale.y, visual.localScale.z);
			}	
		}	
		if (data.state == HeroData.State.SPRAYING) {
			CheckHeroOrientationDuringCutting ();
		}
		tickCounter++;

		if (animChangedInThisFrame) {
			animChangedInThisFrame = false;
		}
	}

	Vector3 _heroCuttingOrientation = Vector3.one;
	Seat _pickedSeatForOrientation;
	/// <summary>
	/// While spraying, turns the visual toward the seat under the mouse. A seat to the right of the
	/// visual gives x scale -1, one to the left or level gives 1. With no seat under the pointer
	/// the scale is left alone.
	/// </summary>
	void CheckHeroOrientationDuringCutting() {
		_pickedSeatForOrientation = getSeatAt (Camera.main.ScreenToWorldPoint (Input.mousePosition));
		if (_pickedSeatForOrientation == null)
			return;
		
		_heroCuttingOrientation = new Vector3 (visual.transform.localScale.x, visual.transform.localScale.y, visual.transform.localScale.z);
		
		if (_pickedSeatForOrientation.transform.position.x > visual.transform.position.x) {
			if (visual.transform.localScale.x != -1) {
				_heroCuttingOrientation.x = -1;
			}
		} else {
			if (visual.transform.localScale.x != 1) {
				_heroCuttingOrientation.x = 1;
			}
		}
		visual.transform.localScale = _heroCuttingOrientation;
	}

	#endregion
	
	
	
	#region animation controller, moved from animationControlScript
	
	#region animator triggers
	
	/// <summary>
	/// Depth ordering by height: a higher y gives a larger z. The walking offset of 1 is used here.
	/// </summary>
	public Vector3 adjustZPositionForWalking(Vector3 pos) {
		return new Vector3(pos.x, pos.y, pos.y * 5 - zOffsetTowardsCameraWhenWalking);
		
	}

	/// <summary>
	/// Reparents an animator onto a holder, then resets its local position to (0, 0, 1) and its
	/// local scale to 1.
	/// </summary>
	void ParentOnHolder(Transform animatorTransform, Transform holder) {
		animatorTransform.SetParent(holder);
		animatorTransform.localPosition = Vector3.forward;
		animatorTransform.localScale = Vector3.one;
	}
	 
	
	/// <summary>
	/// Fires the same trigger on the default, costume and outfit animators so they stay in step. It
	/// then handles the cases that change costume or parenting.
	/// </summary>
	public void Trigger(string triggerName) {
		defaultHeroAnimator.SetTrigger(triggerName);
		defaultHoverboardAnimator.SetTrigger(triggerName);

		for(int i = 0; i < allMusicNotesGroup.Count; i++) {
			// Music note groups are active for every trigger except "stand".
			allMusicNotesGroup[i].SetActive(triggerName != "stand" ? true : false);
		}
		
		foreach(Costume costume in costumes){
			if(costume.animator != null){
				costume.animator.SetTrigger (triggerName);
			}

			if(costume.hoverboardAnimator != null) {
				costume.hoverboardAnimator.SetTrigger(triggerName);
			}
		}
		
		if(outfitAnimator != null) {
			outfitAnimator.SetTrigger(triggerName);
		}	
		
		if(hoverBoardOutfitAnimator != null) {
			hoverBoardOutfitAnimator.SetTrigger(triggerName);
		}
		animChangedInThisFrame = true;
		// A costume without all animations is taken off for these end-of-level triggers. It is
		// kept in oldCostume so OnReviveSuccess can put it back on.
		if(activeCostume != null && !activeCostume.hasAllAnimations) {
			if(triggerName == "win mega" || triggerName == "win small" || triggerName == "lose" || triggerName == "beam hit") {
				oldCostume = activeCostume;
				UnwearCostume();
			}
		}
		// The win triggers move the default animator under winHeroHolder. The outfit animator
		// moves only when the outfit animator, the hoverboard outfit animator and the outfit
		// holder are all set.
		if(triggerName == "win mega" || triggerName == "win big" || triggerName == "win small")
		{
			ParentOnHolder (defaultHeroAnimator.transform, winHeroHolder);
			if (outfitAnimator != null && hoverBoardOutfitAnimator != null && outfitWinHeroHolder != null) {
				if (outfitWinHeroHolder != null)
					DevDebug.LogDralara ("+++ winHeroHolderOutfit: " + outfitWinHeroHolder.gameObject.name);
				ParentOnHolder (outfitAnimator.transform, outfitWinHeroHolder);
			}
		}
	}
	
	/// <summary>
	/// For each clip currently playing on layer 0 of the default animator, calls Toggle with the
	/// clip name on every animation group optimizer and logs it. Both passes read the current clip
	/// info.
	/// </summary>
	void GetAnimatorClipInfoHelper() {
		DevDebug.Log ("<color=yellow> CURRENT CLIPS ... </color>");
		var currentClips = defaultHeroAnimator.GetCurrentAnimatorClipInfo(0);
		foreach (var animClipInfo in currentClips) {
			DevDebug.Log ("<color=yellow> __ clip " + animClipInfo.clip.name + " on</color>");
			foreach (var optimizer in Game.game.animationGroupOptimizers) {
				DevDebug.Log ("<color=yellow> -- clip " + animClipInfo.clip.name + " on</color>");
				optimizer.Toggle (animClipInfo.clip.name);
			}
			DevDebug.Log ("<color=yellow> ____________________________ </color>");
		}
		DevDebug.Log ("<color=green> NEXT CLIPS ... </color>");
		var nextClips = defaultHeroAnimator.GetCurrentAnimatorClipInfo(0);
		for (int i = 0; i < nextClips.Length; i++) {
			DevDebug.Log ("<color=green> __ clip " + nextClips[i].clip.name + " on</color>");
			foreach (var optimizer in Game.game.animationGroupOptimizers) {
				DevDebug.Log ("<color=green> -- clip " + nextClips[i].clip.name + " on</color>");
				optimizer.Toggle (nextClips[i].clip.name);
			}
			DevDebug.Log ("<color=green> ____________________________ </color>");
		}
	}
	
	/// <summary>
	/// data.state is updated before any early return. A state the animator already shows skips its
	/// trigger but still counts as the new logical state.
	/// </summary>
	public void SwitchState(HeroData.State newState) {
		var prevState = data.state;
		data.state = newState;
		AnimatorStateInfo stateInfo = defaultHeroAnimator.GetCurrentAnimatorStateInfo(0);

		// Leaving SPRAYING switches off all four spray emitters, whichever one was on.
		if (prevState == HeroData.State.SPRAYING && newState != HeroData.State.SPRAYING) {
			SprayEmiterRight.SetActive (false);
			SprayEmiterLeft.SetActive (false);
			SprayGoldEmiterLeft.SetActive (false);
			SprayGoldEmiterRight.SetActive (false);
		}
		
		
		switch(newState) {
			case HeroData.State.HYBERNATED: 
			break;
		case HeroData.State.SITTING:
			// SITTING is matched against the Idle state hash, not a sitting one.
			if (stateInfo.shortNameHash == idleState) {
				DevDebug.Log ("ALREADY in hero.Idle");
				return;
			}
				
			Trigger("sit");
		break;
		
		case HeroData.State.WALKING: 
			if (stateInfo.shortNameHash == walkingState) {
				DevDebug.Log ("ALREADY IN hero.Walking"); 
				return;
			}
				
			Trigger("walk");
		break;
		
		case HeroData.State.SPRAYING: 
			if(stateInfo.shortNameHash == beggingState) {
				DevDebug.Log("ALREADY IN hero.Begging"); 
				return;
			}
			// Needs data.patron set. Example: hero at x = 3, patron at x = 1 gives a difference of
			// 2, which is above 0, so a left emitter is used. The gold variant is chosen when
			// POOKIE is the active powerup.
			if (transform.position.x - data.patron.gameObject.transform.position.x > 0) {
				if (_activePowerup != null && _activePowerup.powerType == PowerupConfigData.Type.POOKIE) {
					SprayGoldEmiterLeft.SetActive (true);
				} else {
					SprayEmiterLeft.SetActive (true);
				}
			} else {
				if (_activePowerup != null && _activePowerup.powerType == PowerupConfigData.Type.POOKIE) {
					SprayGoldEmiterRight.SetActive (true);
				} else {
					SprayEmiterRight.SetActive (true);
				}
			}
				
				Trigger("beg");
				break;
			case HeroData.State.STANDING: 
				
				
				if (stateInfo.shortNameHash == standingState) {
					return;
				}
				
				DevDebug.Log ("hero.stand"); 
				
				Trigger("stand");
				break;
			case HeroData.State.WON:
				
				break;
			case HeroData.State.FAILED:
				
				break;
		}
	}
	#endregion
	
	#endregion
	
	
	#region input processing
	/// <summary>
	/// Reads a seat under the last touch or under the held left mouse button, then acts according
	/// to the static InputType. With no press, pickedSeat stays null.
	/// </summary>
	void ProcessInput() {
		Seat pickedSeat=null;
		if(Input.touches.Length > 0) 
		{
			// The most recent touch in the array wins when several fingers are down.
			Vector2 touchPos = Input.touches[Input.touches.Length-1].position;
			Vector3 worldPos = new Vector3(touchPos.x, touchPos.y);
			Vector3 pointWorld = Camera.main.ScreenToWorldPoint(worldPos);
			
			pickedSeat = getSeatAt(pointWorld);
		}
		// mouse
		else if(Input.GetMouseButton(0))
		{
			pickedSeat = getSeatAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		}
		// With InputType true, only a press on a new seat acts. A seat whose name contains
		// "SafeZone" sends the hero back to the start seat, snapping there when close enough, and
		// releasing the press does nothing.
		if (InputType) {
			if (pickedSeat != null && pickedSeat != data.seat) {
				DevDebug.Log ("picked seat:" + pickedSeat);
				if (pickedSeat.name.Contains ("SafeZone")) {
					Debug.Log ("INPUT Safe Zone");
					if (data.seat != data.startSeat) {
						DevDebug.Log ("INPUT RELEASED, going to startSeat");
						if (nearEnoughStartSeat ()) {
							DevDebug.Log ("Near enough startSeat to snap back");
							Sit (data.startSeat);
						}
						else {
							Debug.Log ("INPUT StartWalkingToSeat");
							StartWalkingToSeat (data.startSeat);
						}
						DevDebug.Log ("after StartWalkingToSeat:");
					}
				}
				else {
					StartWalkingToSeat (pickedSeat);
				}
			} 
		}else {
			// With InputType false, a held press on any seat other than the start seat walks
			// there. No press, or a press on the start seat, returns the hero to the start seat
			// whenever it is elsewhere.
			if(pickedSeat != null && pickedSeat != data.startSeat)
			{
				if(data.seat != pickedSeat)
				{
					DevDebug.Log("picked seat:" + pickedSeat); 
					StartWalkingToSeat(pickedSeat);
				}
			}
			else
			{
				if(data.seat != data.startSeat)
				{
					DevDebug.Log("RELEASED, going to startSeat");
					
					if(nearEnoughStartSeat()) {
						DevDebug.Log("Near enough startSeat to snap back");
						Sit(data.startSeat);
					}
					else {
						StartWalkingToSeat(data.startSeat);
					}
					DevDebug.Log("after StartWalkingToSeat:");
				}
			}
		}
	}
		
	/// <summary>
	/// Example: a stoppingDistance of 0.5 gives an epsilon of 0.6. The hero snaps to the start seat
	/// when its x/y distance to the standupSpot is 0.6 or less.
	/// </summary>
	bool nearEnoughStartSeat() {
		
		float epsilon = agent.stoppingDistance*1.2f;
		Vector2 pA, pB;
		pA = new Vector2(transform.position.x,transform.position.y);
		pB = new Vector2(data.startSeat.standupSpot.position.x, data.startSeat.standupSpot.position.y);
		
		float distance = Vector2.Distance(pA, pB);
		DevDebug.Log("distance: "+distance+", epsilon: "+epsilon);
		return distance <= epsilon;
	}
	
	
	/// <summary>
	/// Linear scan that returns the first powerup assigned to the seat, or null.
	/// </summary>
	Powerup getPowerupOnSeat(Seat seat) {
		foreach(Powerup p in Game.game.powerupManager.powers)
		{
			if(p.seat == seat)
				return p;
		}
		return null;
	}
	
	/// <summary>
	/// Probes a single point on the touch layers. No hit, or any hit tagged TouchBlocker, gives
	/// null. Otherwise the hit with the lowest transform z wins and its Seat component is returned,
	/// which may be null.
	/// </summary>
	Seat getSeatAt(Vector3 position) {

		int touchLayerMask = LayerMask.GetMask("TouchAreas", "TouchBlockers");
		   
		// A zero direction with a 0.01 length only returns colliders that overlap the point
		// itself.
		RaycastHit2D[] seatHits = Physics2D.RaycastAll(position, Vector2.zero, 0.01f, touchLayerMask);	

		if(seatHits.Length == 0)
			return null;
		else {
			RaycastHit2D theSeatHit = seatHits[0];
			
			float minZ = 1000000f;
			int closestIndex = -1;

			for(int i=0;i<seatHits.Length;i++) 
			{
				// A blocker anywhere in the hit list cancels the pick, even if a seat shares the
				// point.
				if(seatHits[i].collider.gameObject.CompareTag("TouchBlocker"))
				{
					return null;
				}

				if(seatHits[i].transform.position.z < minZ) 
				{
					minZ = seatHits[i].transform.position.z;
					closestIndex = i;
				}
			}
			theSeatHit = seatHits[closestIndex];
		
			return theSeatHit.collider.gameObject.GetComponent<Seat>();
		}
		
	}
	
	#endregion


	#region state predicates

	public bool isHybernated() {
		return data.state == HeroData.State.HYBERNATED;
	}	
	
	public bool isWalking() {
		return data.state == HeroData.State.WALKING;
	}
	
	public bool isFeeding() {
		return data.state == HeroData.State.SPRAYING;
	}

	public bool isStanding() {
		return data.state == HeroData.State.STANDING;
	}	
		
	/// <summary>
	/// True only when sitting on the start seat. Standing or walking inside its area does not count
	/// here.
	/// </summary>
	public bool isSafe() {
		if(data.state != HeroData.State.SITTING)
			return false;
		
		return data.seat == data.startSeat;
	}

	public bool hasFailed() {
		return data.state == HeroData.State.FAILED;
	}
	
	public bool hasWon() {
		return data.state == HeroData.State.WON;
	}
	
	/// <summary>
	/// True in every state except HYBERNATED, FAILED and WON.
	/// </summary>
	public bool isPlaying() {
		return !isHybernated() && data.state != HeroData.State.FAILED && data.state != HeroData.State.WON;
	}
	
	public bool isStandingByPatronForAnyReason() {
		return data.patron != null;
	}
		
	/// <summary>
	/// Reads layer 0 of the default animator at the moment of the call.
	/// </summary>
	public bool isDecidingWhatToDoAfterEating() {
		AnimatorStateInfo stateInfo = defaultHeroAnimator.GetCurrentAnimatorStateInfo(0);
		return stateInfo.shortNameHash == afterEatingState;
	}
	
	/// <summary>
	/// True when the hero's position lies inside the start seat's touch collider. ReactToBeamHit
	/// uses this to protect a hero standing or walking there.
	/// </summary>
	public bool inSafeZone()
	{
		int touchLayerMask = LayerMask.GetMask("TouchAreas");
		RaycastHit2D[] seatHits = Physics2D.RaycastAll(transform.position, Vector2.zero, 100f, touchLayerMask);
		for(int i=0;i<seatHits.Length;i++) {
			if(seatHits[i].collider.gameObject == data.startSeat.gameObject)
				return true;
		}
		
		return false;
	}
	
	#endregion
	
	
	
	#region state transitions	
	
	/// <summary>
	/// Requires data.patron. A blocking patron always lowers its hand. While walking, the method
	/// returns before detaching, so data.patron stays set. Otherwise the patron is told the player
	/// is leaving, the reference is cleared, and heroLeftPatron carries the former patron.
	/// </summary>
	public void LeavePatron() {
		if(data.patron.isBlocking())
			data.patron.LowerHand();
		
		if(isWalking())
			return;
		
		data.patron.PlayerLeaving();	
		
		Patron patron = data.patron;
		
		data.patron = null;
		heroLeftPatron.Dispatch(patron);		
	}
	
	

	/// <summary>
	/// Places both the root and the visual on the start seat's sittingSpot, applies the sitting
	/// depth, and fires "restart" on all animators. data.state is not changed here.
	/// </summary>
	public void PutAtStartSeat() {
		if(data.startSeat == null){
			Debug.LogError("Start seat not initialized");
		}
		data.seat = data.startSeat;
		transform.position = data.startSeat.sittingSpot.position;
		visual.transform.position = data.startSeat.sittingSpot.position;
		adjustZAtStartSeat(data.startSeat.sittingSpot.position);
		Trigger ("restart");
	}
	
	
	/// <summary>
	/// Stops the agent before the seat and state change, so a path already in progress does not
	/// keep moving the hero off the sitting spot.
	/// </summary>
	public void Sit(Seat seat) {
		agent.Stop();
		data.seat = seat;
	
		DevDebug.Log("SIT");
		SwitchState(HeroData.State.SITTING);
			
						
		Vector3 pos = data.seat.sittingSpot.position;
		transform.position = pos;
		visual.transform.position = data.seat.sittingSpot.position;
		adjustZAtStartSeat(pos);
	}

	/// <summary>
	/// Same depth rule as adjustZPositionForWalking, but with the sitting offset of 1.72, and
	/// applied directly to the visual.
	/// </summary>
	void adjustZAtStartSeat(Vector3 seatPos) {
		Vector3 newPos = new Vector3 (seatPos.x, seatPos.y, seatPos.y * 5 - zOffsetTowardsCameraWhenSitting);
		visual.transform.position = newPos;
	}
		
	/// <summary>
	/// Only moves the root to the standupSpot. The state is left for the caller to change.
	/// </summary>
	public void StandUp() {
		transform.position = data.seat.standupSpot.position;
	}
	
	
	#region walking
	
	/// <summary>
	/// Restarts the walking sound loop, ends sitting or feeding, and detaches from any patron. It
	/// then picks the usable hotspot closest to the agent and asks the agent for a path there, with
	/// ArrivedAtSeat as the callback.
	/// </summary>
	public void StartWalkingToSeat(Seat seat) 
	{
		DevDebug.Log("Start walking to "+seat.name);
		soundManager.StopSound (CustomSoundMapping.Map.GarfieldWalkingLoop, TabTale.SoundLayer.Main);
		soundManager.PlaySound (CustomSoundMapping.Map.GarfieldWalkingLoop, TabTale.SoundLayer.Main, true);
		bool wasSitting = false;
		if (data.state == HeroData.State.SITTING) {
			wasSitting = true;
			StandUp();
		} 
		else if(isFeeding())
			StopFeeding(false);
		
		if(isStandingByPatronForAnyReason()) {
			LeavePatron();
		}
		
		#region try to find a path to any hotspot of the seat
		
		float minDistance = 1e13f;
		int closestHotSpot = -1;
		reachableDestinations.Clear();
		
		// A hotspot is skipped when it overlaps an obstacle or lies outside the play area. Among
		// the rest, the smallest straight-line distance from the agent wins, not the shortest
		// path.
		for(int i=0;i<seat.hotSpots.Count;i++) {
			Transform hotSpot = seat.hotSpots[i];
			
			if(colidingWithObstacles((Vector2)hotSpot.position))		continue;	
			if(!insidePlayArea((Vector2)hotSpot.position))	continue;	
			
			Vector2 thisSpot = hotSpot.position;
			Vector2 currPos = thisSpot-agent.position;
			float dist  = currPos.magnitude;
			
			if(dist < minDistance) {
				closestHotSpot = i;
				minDistance = dist;
			}
		}
		
		// When every hotspot is rejected, the method returns with data.seat and the agent
		// untouched. The standing-up, feeding stop and patron detach done above still stand.
		if(closestHotSpot == -1) {
			DevDebug.Log("DIDN'T FIND ANY PATHS");
			return;
		}
		
		#endregion
		
		Vector2 hotSpotpos = seat.hotSpots[closestHotSpot].position;
		Seat lastSeat = data.seat;
		// The target seat is stored before the path request, so ArrivedAtSeat reads the new seat
		// even if it runs inside SetDestination.
		data.seat = seat;
		
		#region find and follow the path
		
		DevDebug.Log("agent.SetDestination");
		
		agent.Stop();
		settingDestination = true;
		nearDestinationWhileSettingIt = false;
		if(agent.SetDestination(hotSpotpos, ArrivedAtSeat))
		{
			DevDebug.Log("FOUND PATH to (" + hotSpotpos.x + "," + hotSpotpos.y + ")");
			// If ArrivedAtSeat already ran inside SetDestination and chose a state, switching to
			// WALKING here would overwrite it.
			if(!nearDestinationWhileSettingIt)
				SwitchState(HeroData.State.WALKING);
		} 
		else {
			Debug.LogError  ("DIDNT FIND PATH");
			// When no path is found, a hero that was sitting returns to its previous seat.
			if(wasSitting)
				Sit(lastSeat);
		}
		settingDestination = false;
		
		#endregion



		// Skip the input for this tick.
		skipInputInThisTick = true;
		DevDebug.Log("StartWalkingToSeat end");
	}
	
    /// <summary>
    /// A zero-direction probe of length 1 on the Obstacles layer, so it reports any obstacle
    /// collider overlapping the point.
    /// </summary>
    public bool colidingWithObstacles(Vector2 position) {
        // update raycast mask
        int obstacleMask = LayerMask.GetMask("Obstacles");
        
        RaycastHit2D hit = Physics2D.Raycast(position, Vector2.zero, 1f, obstacleMask);
        if(hit.collider != null)
                DevDebug.Log("   ELIMINATED because of collision with "+hit.collider.gameObject.name);
        return hit.collider != null;
    }
	
	Bounds playAreaBounds;
	
	/// <summary>
	/// Strict bounds test. The bounds are default, zero-size ones until OnGameObjectReferencesValid
	/// runs, so before that every point fails and StartWalkingToSeat finds no hotspot.
	/// </summary>
	public bool insidePlayArea(Vector2 position) {
		Bounds b = playAreaBounds;
		
		bool cond = position.x > b.min.x && position.x < b.max.x &&
		position.y > b.min.y && position.y < b.max.y;
		
		return cond;
    }	
	
	
	Patron _loopPatron = null;
	public void ArrivedAtSeatWhileProbing(bool hasArrived) {
		DevDebug.Log("ARRIVED WHILE PROBING");
	}

	/// <summary>
	/// Arrival callback from the agent. A false argument does nothing. On arrival, the seat's
	/// patron specific may take over. Otherwise the hero sits at the start seat, or collects any
	/// powerup or pickup, then stands or starts feeding the seat's patron.
	/// </summary>
	public void ArrivedAtSeat(bool hasArrived) {
		DevDebug.Log("ARRIVED while in " + data.state);
		if(hasArrived)
		{
			if(settingDestination) {
				DevDebug.Log("NEAR DESTINATION WHILE SETTING IT");
				nearDestinationWhileSettingIt = true;
			}
			soundManager.StopSound (CustomSoundMapping.Map.GarfieldWalkingLoop, TabTale.SoundLayer.Main);
			// When ArrivalOverride returns true, data.patron is not updated and none of the seat
			// handling below runs.
			if( !ArrivalOverride(data.seat.patron) ) {
				data.patron = data.seat.patron;
				if(data.seat == data.startSeat) {
					DevDebug.Log("AT START SEAT ==> SITING");
					Sit(data.startSeat);
				}
				else {
					Powerup power = getPowerupOnSeat(data.seat);
					if(power != null) {
						DevDebug.LogDralara("+++ Powerup picked in level! " + power.powerType);
						// The powerup-collected analytics event is sent at most once, guarded by a
						// game-wide flag, and only for level ids in the allowed list.
						if (!Game.game.isReportedPowerupCollected && (Array.IndexOf (Game.game.AnalyticAllowedLevelsPowerupCollected, Game.game.level.id) > -1)) {
							LevelLoader.Loader.analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_power_up_collected");
							Game.game.isReportedPowerupCollected = true;
						}
						switch(power.powerType) {
							case PowerupConfigData.Type.INVISIBILITY:
								Game.game.invisibilityUsed ++;
							break;
							case PowerupConfigData.Type.ODIE:	
								Game.game.odieUsed ++;
							break;
							case PowerupConfigData.Type.POOKIE:
								Game.game.pookieUsed ++;
							break;
							case PowerupConfigData.Type.TIMEFREEZE:
								Game.game.timefreezeUsed ++;
							break;
							case PowerupConfigData.Type.LASAGNA:
								Game.game.lasagnaUsed ++;
							break;
							default:
								Debug.LogError("Picked powerup doesn't have proper type! powerType: "+power.powerType);
							break;
						}
						// This dispatch also reaches this object's own OnPowerStarted, which puts
						// on the costume before the patron checks below.
						powerupStarted.Dispatch(power);
						if(!data.patron)
							Stand();
					}
					// The pickup is counted by its type string, inventory is increased for both
					// mystery box kinds, and the pickup is killed for every type, including ones
					// not listed.
					if(data.seat.pickup) {
						if(data.seat.pickup.pickupType == "mystery") {
							Game.game.mysteryBoxesCollectedInLevel ++ ;
							bool success = inventoryStateModel.IncreaseQuantity ("MysteryBox", 1);
							singleUseItemQuantuityChanged.Dispatch ("MysteryBox", "MysteryBox");
						} else if(data.seat.pickup.pickupType == "mysteryPremium") {
							Game.game.mysteryBoxesPremiumCollectedInLevel ++ ;
							bool success = inventoryStateModel.IncreaseQuantity ("MysteryBoxPremium", 1);
							singleUseItemQuantuityChanged.Dispatch ("MysteryBoxPremium", "MysteryBoxPremium");
						} else if(data.seat.pickup.pickupType == "currency") {
							Game.game.hardCurrencyCollectedInLevel ++;
						}
						data.seat.pickup.Kill();
					}

					if(data.patron) { 
						if(data.patron.isBlocking()) {
							DevDebug.Log("AT BLOCKING PATRON"); 
							data.patron.RaiseHand();
							soundManager.PlaySound (CustomSoundMapping.Map.PatronBlockDeny, TabTale.SoundLayer.Main, false);
							data.patron.PreventFromLeaving();
							Stand();
						}
						else if(!CanStartFeeding())
							Stand();
						else {
							DevDebug.Log("AT AVAILABLE PATRON");
							DevDebug.Log("Hero.ArrivedAtSeat: START FEEDING");
							StartFeeding(data.patron);
						}
					}
					// Stands when the seat had neither a powerup nor a patron. A seat with a
					// powerup but no patron already stood at the powerup step.
					if(!power && !data.patron) {
						Stand();
					}
				}
			}
			
			// Set on every real arrival, including overridden ones.
			skipInputInThisTick = true;
		}
	}
	
	
	/// <summary>
	/// False when there is no patron or no specific component. Otherwise the seat patron's specific
	/// decides. That is the same patron ArrivedAtSeat passes in.
	/// </summary>
	public bool ArrivalOverride(Patron patron) {
		
		if(patron == null || patron.specific == null)
			return false;
		
		return data.seat.patron.specific.OverrideArrival();
	}
	
	
		
	/// <summary>
	/// Enters SPRAYING, applies the LASAGNA speed-up to the patron, resets the eating trigger for
	/// the new cycle, and announces the feeding. It then faces the hero toward the patron and
	/// starts the cutting sound loop.
	/// </summary>
	public void StartFeeding(Patron patron) {
		SwitchState(HeroData.State.SPRAYING);
		// The division is applied once per patron, guarded by isModifiedAngryDelay. Example: a
		// delay of 8 becomes 4, and OnPowerFinished restores initialAngryAlertDelay.
		if (_activePowerup != null && _activePowerup.powerType == PowerupConfigData.Type.LASAGNA && patron != null && patron.isModifiedAngryDelay == false) {
			patron.angryAlertDelay = patron.angryAlertDelay * 1.0f / lasagnaSpeedupFactor;
			patron.isModifiedAngryDelay = true;
			DevDebug.LogDralara("changed patron angryAlertDelay from: " + patron.initialAngryAlertDelay + " to: " + patron.angryAlertDelay);
		}
		calculateFoodLaunchStartTimeBasedOnSpeedups();
		
		data.eatingAnimTriggered=false;

		if (_activePowerup != null && !Game.game.isReportedPowerupUsed && (Array.IndexOf (Game.game.AnalyticAllowedLevelsPowerupUsed, Game.game.level.id) > -1)) {
			LevelLoader.Loader.analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_powerup_used");
			Game.game.isReportedPowerupUsed = true;
		}
		feedingStarted.Dispatch(data.patron);
		if ((data.patron.transform.position - transform.position).x >= 0) {
			flipping = new Vector3 (1, 1, 1);
		} else {
			flipping = new Vector3 (-1, 1, 1);
		}
		soundManager.PlaySound (CustomSoundMapping.Map.HeroCuttingHair, TabTale.SoundLayer.Main, true);
	}
		
	void calculateFoodLaunchStartTimeBasedOnSpeedups() {
		// Example: a mealDuration of 6 with LASAGNA active gives 6 * (1 / 2) = 3. Without it, the
		// factor is 1 and the time stays 6.
		float cutTime = data.patron.config.mealDuration * (1 / feedingSpeedupFactor());
		float trueTime = cutTime - eatingAnimationClip.length; // Because our eating animation is longer then what we want the patron to cut
		if(trueTime <= 0) {
			Debug.LogError("Cutting time mustn't be shorter than eating animation length!");
		}
		foodLaunchTimeParam = trueTime / cutTime;
		foodLaunchTimeParam = 1;
	}
	
	/// <summary>
	/// Reads the powerup manager's active power rather than _activePowerup. Returns 2 during
	/// LASAGNA and 1 otherwise.
	/// </summary>
	public float feedingSpeedupFactor() {
		if(Game.game.powerupManager.activePower && Game.game.powerupManager.activePower.powerType == PowerupConfigData.Type.LASAGNA)
			return lasagnaSpeedupFactor;
		else
			return 1;
	}
	
	/// <summary>
	/// Fires once per cycle, when progress reaches the launch threshold. It triggers "eat",
	/// completes the patron's cycle, ends feeding as finished and catches the food.
	/// </summary>
	void CheckKissing(float progressParam) {
		if(progressParam >= foodLaunchTimeParam && !data.eatingAnimTriggered) {
			data.eatingAnimTriggered=true;
			Trigger("eat");
			if (data.patron != null) {
				data.patron.CompleteFeedingCycle();
			}
			StopFeeding(true);

			CatchFoodFrom(data.patron);
		}
	}
	
	/// <summary>
	/// Stops the cutting sound and reports whether the cycle completed. data.state is left as it
	/// was.
	/// </summary>
	public void StopFeeding(bool cycleFinished) {
		soundManager.StopSound (CustomSoundMapping.Map.HeroCuttingHair, TabTale.SoundLayer.Main);	
		feedingEnded.Dispatch(data.patron, cycleFinished);
	}
	
	#endregion
	
	#endregion
	
	#region FAIL/WIN	
	
	/// <summary>
	/// Ignored while sitting on the start seat, while inside its area, or while INVISIBILITY is
	/// active. Otherwise, during play, it records whether the principal's beam or a watcher's beam
	/// hit and dispatches caught.
	/// </summary>
	public void ReactToBeamHit(bool isPrincipalBeam) 
	{
		if((data.state == HeroData.State.SITTING && data.seat == data.startSeat) || inSafeZone())
			return;

		if(Game.game.powerupManager.activePower && Game.game.powerupManager.activePower.powerType == PowerupConfigData.Type.INVISIBILITY)
			return;
					
		if(isPlaying()) {
			soundManager.StopSound (CustomSoundMapping.Map.GarfieldWalkingLoop, TabTale.SoundLayer.Main);
			Game.game.coughtBy = isPrincipalBeam ? Game.CaughtBy.PRINCIPAL : Game.CaughtBy.WATCHER;
			caught.Dispatch();
		}
	}
	
	
	/// <summary>
	/// SwitchState has no trigger for WON, so the win animation comes from the explicit trigger
	/// that follows.
	/// </summary>
	void FeebleWin() {
		SwitchState(HeroData.State.WON);
		Trigger("win small");
		DevDebug.Log("Hero.FebbleWin => WON");
		agent.Stop();
	}
	
	void MegaWin() {
		DevDebug.Log("Hero.MegaWin => WON");
		SwitchState(HeroData.State.WON);
		Trigger("win mega");
		agent.Stop();
	}
	
	/// <summary>
	/// HIT_BY_BEAM is set only briefly, because Fail switches to FAILED straight after the "beam
	/// hit" trigger.
	/// </summary>
	void FailCaught() {
		SwitchState(HeroData.State.HIT_BY_BEAM);
		Trigger("beam hit");
		Fail();
	}
	
	void FailTimeOut() {
		DevDebug.Log("Hero.FailTimeOut");
		Trigger("lose");
		Fail();
	}
	
	void FailObjectiveUnfulfilled() {
		DevDebug.Log("Hero.FailObjectiveUnfulfilled");
		Trigger("lose");
		Fail();
	}
	
	void FailAllPatronsLeft() {
		DevDebug.Log("Hero.FailAllPatronsLeft");
		Trigger("lose");
		Fail();
	}
	
	/// <summary>
	/// Sets FAILED and stops the agent. Once FAILED, GameplayUpdater and Feeding do nothing.
	/// </summary>
	void Fail() {
		DevDebug.Log("Hero.Fail => FAILED!");
		SwitchState(HeroData.State.FAILED);
		agent.Stop();
	}
	
	#endregion
	
	#region Food launching
	
	public void CatchFoodFrom(Patron patron) {
	}

	#endregion
	
	#region garfield costume

	void playCostumeChangeFX() {
	}	
	
	/// <summary>
	/// Takes off any current costume first. It then shows every costume whose animator object name
	/// equals costumeName, and swaps out the hero or outfit animators for costumes that replace the
	/// hero.
	/// </summary>
	public void WearCostume(string costumeName) {
		if(activeCostume != null) {
			UnwearCostume();
		}
		for(int i = 0; i < costumes.Count; i++) {
			// A costume without an animator never matches here.
			// Every costume whose object name matches is toggled, so duplicate names would leave
			// more than one shown.
			_thisOne =	(costumes[i].animator != null && costumeName == costumes[i].animator.gameObject.name);
			if(_thisOne == true) {
				activeCostume = costumes[i];
				ToggleVisibility(activeCostume.animator);
				if(activeCostume.hoverboardAnimator != null)
					ToggleVisibility(activeCostume.hoverboardAnimator);
				if(activeCostume.replacesHero) {
					DecideWhatToToggle();
				}
			}
		}
		playCostumeChangeFX();
	}
	
	/// <summary>
	/// Toggles the outfit animators when the active outfit's id lacks "Classic", and the default
	/// ones otherwise. Calling it in both WearCostume and UnwearCostume flips them and then flips
	/// them back.
	/// </summary>
	void DecideWhatToToggle() {
		if(Game.game.activeOutfit != null && !Game.game.activeOutfit.id.Contains("Classic")) {
			ToggleVisibility(outfitAnimator);
			if(hoverBoardOutfitAnimator != null) {
				ToggleVisibility(hoverBoardOutfitAnimator);
			}
		}
		else {
			ToggleVisibility(defaultHeroAnimator);
			if(defaultHoverboardAnimator != null) {
				ToggleVisibility(defaultHoverboardAnimator);
			}
		}
	}
	
	/// <summary>
	/// Undoes WearCostume in reverse order and restores the visual's y scale. Without an active
	/// costume it returns at once.
	/// </summary>
	public void UnwearCostume() {
		
		if(activeCostume == null)
			return;
		
		if(activeCostume.replacesHero) {
			DecideWhatToToggle();
		}
		
		ToggleVisibility(activeCostume.animator);
		if(activeCostume.hoverboardAnimator != null)
			ToggleVisibility(activeCostume.hoverboardAnimator);
		activeCostume = null;
		playCostumeChangeFX();
		visual.localScale = new Vector3(visual.localScale.x, 1, visual.localScale.z);
	}
	
	/// <summary>
	/// Moves the animator to the visual's x and y. An animator whose z is below 0 is placed at the
	/// visual's z; any other is placed 100000 units lower in z. An animator parented under a win
	/// holder is then reset to local (0, 0, 1).
	/// </summary>
	public void ToggleVisibility(Animator costumeOrHero) {
		float a = -100000f;
		a = (costumeOrHero.transform.position.z < 0 ? 0 : a);
		costumeOrHero.transform.position = new Vector3(
		                                               visual.transform.position.x, 
		                                               visual.transform.position.y, 
		                                               visual.transform.position.z + a);
		if(defaultHeroAnimator == costumeOrHero && defaultHeroAnimator.transform.parent == winHeroHolder) {
			defaultHeroAnimator.transform.localPosition = Vector3.forward;
		}
		if(outfitAnimator == costumeOrHero && outfitAnimator.transform.parent == outfitWinHeroHolder) {
			outfitAnimator.transform.localPosition = Vector3.forward;
		}
	}
	
	
	/// <summary>
	/// Flips the outfit animator's scale between 1 and 0. Any x scale below 1 counts as hidden.
	/// </summary>
	public void ToggleVisibilityForOutfit() {
		if(outfitAnimator != null) {
			if(outfitAnimator.gameObject.transform.localScale.x < 1) {
				outfitAnimator.gameObject.transform.localScale = new Vector3(1, 1, 1);
			}
			else {
				outfitAnimator.gameObject.transform.localScale = new Vector3(0, 0, 0);
			}
		}
	}
	
	#endregion
	
	#region referenceTool
	
	void memorizePlayAreaBounds() {
	}
	
	#endregion
	
	#region signal handlers
	
	/// <summary>
	/// Collider bounds read as empty while the collider is disabled. The box is switched on just
	/// long enough to copy its bounds, then put back to its previous enabled state.
	/// </summary>
	void OnGameObjectReferencesValid() {
		BoxCollider2D box = Game.game.polyNav.GetComponent<BoxCollider2D>();
		bool isEnabled = box.enabled;
		box.enabled = true;
		playAreaBounds = box.bounds;
		box.enabled = isEnabled;
	}

	/// <summary>
	/// Sit switches data.state to SITTING, so HYBERNATED only shows up as the previous state inside
	/// that call. Input stays off because the updater is not enabled until OnGameplayStarted.
	/// </summary>
	void OnLevelInitialized(LevelData levelData) {
		data.startSeat = startMarker.GetComponent<Seat>();

		Debug.Log("Hero.OnLevelInitialized = > HYBERNATED");
		data.state = HeroData.State.HYBERNATED;
		Sit(data.startSeat);
		data.eatingAnimTriggered = false;
		data.patron = null;
		PutAtStartSeat();
		isBlinking = false;
		cuteFX.gameObject.SetActive (false);
		superFX.gameObject.SetActive (false);
	}
	
	
	/// <summary>
	/// Sets the state directly, without SwitchState, so no animator trigger fires.
	/// </summary>
	void OnGameplayStarted() {
		DevDebug.Log("Hero.OnGameplayStarted => SITTING");
		data.state = HeroData.State.SITTING;
		EnableGameplayUpdater();
	}

	/// <summary>
	/// Removing before adding keeps GameplayUpdater subscribed only once, even when revive or
	/// gameplay start call this repeatedly.
	/// </summary>
	void EnableGameplayUpdater() {
		updater -= EmptyUpdater;

		updater -= GameplayUpdater;
		updater += GameplayUpdater;
	}

	/// <summary>
	/// Leaves EmptyUpdater as the only handler, so any blinking also stops.
	/// </summary>
	void DisableGameplayUpdater() {
		updater -= Blinking;
		updater -= GameplayUpdater;
		updater -= EmptyUpdater;

		updater += EmptyUpdater;
	}

	/// <summary>
	/// Plays the win, stops any feeding as unfinished, stops the walking loop one frame later, and
	/// halts per-frame gameplay.
	/// </summary>
	void OnLevelWon(bool massive) {
		DevDebug.Log("Hero RECEIVED OnLevelWon");
		if(massive)
			MegaWin();
		else
			FeebleWin();

		visual.localScale = new Vector3(visual.localScale.x, 1, visual.localScale.z);
		
		// After MegaWin or FeebleWin the state is WON, so this check does not pass here.
		if(data.state == HeroData.State.SPRAYING) 
			StopFeeding(false);
		StartCoroutine("KillWalkSound");
		DisableGameplayUpdater();
	}
	
	/// <summary>
	/// Waits one frame before stopping the walking loop.
	/// </summary>
	IEnumerator KillWalkSound() {
		yield return 0;
		soundManager.StopSound (CustomSoundMapping.Map.GarfieldWalkingLoop, TabTale.SoundLayer.Main);
	}
	
	/// <summary>
	/// Causes not listed skip the animation but still run the shared cleanup below.
	/// </summary>
	void OnLevelFailed(Game.LevelEndCause cause) {
		switch(cause)
		{
			case Game.LevelEndCause.FAIL_CAUGHT: 			FailCaught();  
				break;
			case Game.LevelEndCause.FAIL_TIME_OUT: 			FailTimeOut();  
				break;
			case Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED:	FailObjectiveUnfulfilled();  
				break;
			case Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT: 		FailAllPatronsLeft();  
				break;
		}
		visual.localScale = new Vector3(visual.localScale.x, 1, visual.localScale.z);
		
		if(data.state == HeroData.State.SPRAYING) 
			StopFeeding(false);
		StartCoroutine("KillWalkSound");
		DisableGameplayUpdater();
	}
	


	/// <summary>
	/// Freezes the hero while the revive popup is up. The state is left unchanged.
	/// </summary>
	void OnReviveStart(ModalPopupRevive.ReasonForRevive reason, float something1, bool something2) {
		if(data.state == HeroData.State.SPRAYING) 
			StopFeeding(false);
		
		StartCoroutine("KillWalkSound");
		DisableGameplayUpdater();
	}

	/// <summary>
	/// Clears the patron, returns the hero to the start seat, puts back any costume removed by an
	/// end-of-level trigger, and resumes per-frame gameplay.
	/// </summary>
	void OnReviveSuccess(int additionalTimeRevive) {
		DevDebug.Log("SITTING in Hero.OnReviveSuccess");
		data.patron = null;
		data.state = HeroData.State.SITTING;
		PutAtStartSeat();
		if(oldCostume != null) {
			WearCostume(oldCostume.animator.gameObject.name);
			oldCostume = null;
		}
		EnableGameplayUpdater();
	}
	
	void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason) {
	}

	/// <summary>
	/// Starts blinking only when it is not already running. OnPowerStarted and OnPowerFinished
	/// clear isBlinking so the next warning can start it again.
	/// </summary>
	void Blink (Powerup powerup) {
		if (!isBlinking) {
			isBlinking = true;
			blinkCurrentTime = blinkTime;
			updater -= Blinking;
			updater += Blinking;
		}
	}

	/// <summary>
	/// Every 0.1 seconds it flips the visual's y scale between 0 and 1. It removes itself when no
	/// costume is worn.
	/// </summary>
	void Blinking () {
		if(activeCostume == null) {
			updater -= Blinking;
			return;
		}
		blinkCurrentTime -= Time.deltaTime;
		if (blinkCurrentTime < 0) {
			blinkCurrentTime = blinkTime;
			if (visual.localScale.y < 1) {
				visual.localScale = new Vector3(visual.localScale.x, 1, visual.localScale.z);
			}
			else {
				visual.localScale = new Vector3(visual.localScale.x, 0, visual.localScale.z);
			}
		}
	}


	
	#endregion
	
	#region video callbacks
	
	
	void OnFeedingUpdate(float param, Patron patron) {
	}
	
	#endregion
	
	/// <summary>
	/// Walks back toward the start seat through the usual hotspot and path selection, instead of
	/// snapping there.
	/// </summary>
	public void ForceHeroToSafe() {
		StartWalkingToSeat(data.startSeat);
	}
}
