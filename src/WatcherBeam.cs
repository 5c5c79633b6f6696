/*
 * Runs one watcher's light beam as a per-frame state machine, switching Update between an idle
 * routine, a gameplay routine and an end-of-level routine through the updater delegate, in
 * response to the injected game signals. During play a single timer advances each frame and the
 * state field picks one step method, and most steps reset the timer before calling SwitchState,
 * which also plays sounds and dispatches the spreading signals. A normal cycle goes from IDLE
 * through a blinking warning, then the beam spreads, sweeps to the edges, closes, and waits for
 * the watcher's animator before PickBeam sets up the next cycle. Alert, power-up, run and dance
 * signals interrupt the cycle, and a beam with no warningAnimator follows a separate principal
 * path that uses door and hide animations.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;

public class WatcherBeam : GameView
{
	/// <summary>
	/// Invoked by Update every frame. Handlers remove a method before adding it so it is not
	/// subscribed twice, and removing a method that is not subscribed does nothing.
	/// </summary>
	private delegate void Updater();
	private Updater updater;

	public WatcherBeamConeAndSpotlight normalBeam;
	/// <summary>
	/// ToggleBeamType switches currentBeam between these two, and PickBeam uses whichever is
	/// current to choose its pool.
	/// </summary>
	public WatcherBeamConeAndSpotlight alertBeam;

	public Animator warningAnimator;

	/// <summary>
	/// Weighted pools read by PickBeam: beams while currentBeam is normalBeam, alertBeams
	/// otherwise.
	/// </summary>
	public List<WatcherBeamDescription> beams = new List<WatcherBeamDescription>();
	public List<WatcherBeamDescription> alertBeams = new List<WatcherBeamDescription>();

	private WatcherBeamConeAndSpotlight currentBeam;

	/// <summary>
	/// Restored by OnGameplayStarted before the gameplay updater is attached.
	/// </summary>
	[HideInInspector] public Vector3 originalPosition;

	/// <summary>
	/// Set in Init: true exactly when no warningAnimator is assigned.
	/// </summary>
	[HideInInspector] public bool isPrincipal;

	[HideInInspector]
	public enum State
	{
		IDLE,
		WARNING_OPEN,
		WARNING,
		WARNING_CLOSE,
		WAITING_TURN_FORWARD,
		SPREADING,
		SPREAD_TO_SWEEP_DELAY,
		SWEEPING,
		DELAY_BETWEEN_SWEEPS,
		DELAY_BEFORE_CLOSE,
		CLOSING,
		WAITING_TURN_TO_IDLE,
		CLOSING_FOR_ALERT,
		PREPARE_ALERT_BEAM,
		DISTRACTED,
		DANCING,
		WAITING_PRINCIPAL_HIDE,
		PRINCIPAL_LEFT_FOREVER
	}

	[HideInInspector] public State state;
	private Watcher watcher;
	private WatcherBeamConfigData config;
	private float targetLength;
	private float currentAngle;
	private float currentLength;
	private float currentWidth;
	private float angularSpeed;
	private float maxSwingHalfAngle;
	/// <summary>
	/// Sign of the sweep, +1 or -1, multiplied with angularSpeed in Sweeping.
	/// </summary>
	private float direction = 1.0f;
	/// <summary>
	/// Seconds since the last ResetTimer. Every state shares it, so each transition that measures a
	/// new interval must reset it.
	/// </summary>
	private float timer;
	/// <summary>
	/// Seconds the non-principal beam waits in IDLE; 0.01 or less keeps Idle from ever opening the
	/// warning.
	/// </summary>
	private float beamAppearTime;
	private float oneBlinkTime;
	private float halfBlinkTime;
	private int blinkCount;
	/// <summary>
	/// When true, the warning closes at the first Decide state instead of after all blinks.
	/// </summary>
	private bool _forecedByTutorial;
	/// <summary>
	/// -1 means the principal never appears; otherwise seconds in IDLE before it opens.
	/// </summary>
	private float nextPrincipalAppearanceTime;
	private int principalAppearanceCount;
	private bool tomDanceActivated;
	/// <summary>
	/// Spotlight offset from the cone at full length, captured in Init; SetLength scales it to
	/// place the spotlight.
	/// </summary>
	private Vector3 initialLengthVector;

	public float Timer
	{
		get { return timer; }
		set { timer = value; }
	}

	public float BeamAppearTime
	{
		get { return beamAppearTime; }
		set { beamAppearTime = value; }
	}

	private int sweepCount;
	private Vector2 alertBeamTarget;

	private int hashIdle = Animator.StringToHash("Idle");
	private int hashWatching = Animator.StringToHash("Watching");
	private int hashIdleToWatching = Animator.StringToHash("IdleToWatching");
	private int hashWatchingToIdle = Animator.StringToHash("WatchingToIdle");
	/// <summary>
	/// World distance from cone to spotlight at Start, used by SetBeamToTable as the length that
	/// scale 1 covers.
	/// </summary>
	private float defaultBeamLength;

	private bool odieDistractingJon;
	private int distractToIdleHash = Animator.StringToHash("DistractToIdle");
	private bool distractionEndTriggered;

	/// <summary>
	/// States of warningAnimator that WarningOpen, Warning and WarningClose wait for.
	/// </summary>
	private int warningHiddenHash = Animator.StringToHash("Bubble Hidden");
	private int warningAppearHash = Animator.StringToHash("Bubble Appear");
	private int warningDisappearHash = Animator.StringToHash("Bubble Disappear");

	private int warningMarkApearingHash = Animator.StringToHash("Mark Appearing");
	private int warningMarkShownHash = Animator.StringToHash("Mark Shown");
	private int warningMarkDissapearingHash = Animator.StringToHash("Mark Disappearing");
	private int warningMarkDecideHash = Animator.StringToHash("Decide");

	/// <summary>
	/// States of watcher.animator that the principal path waits for.
	/// </summary>
	private int nermalTailIdleHash = Animator.StringToHash("Tail Idle");
	private int nermalHiddenHash = Animator.StringToHash("Hidden");

	private bool dancePending;
	/// <summary>
	/// Length of the clip named "Mark Disappearing" in watcher.animator's controller, or 0 when no
	/// clip has that name.
	/// </summary>
	private float warningMarkDissapearDuration;

	[HideInInspector] public Patron lastTargetedPatron;

	private WatcherBeamConfigData principalBeamConfig;

	[Inject] public GameplayStarted gameplayStarted { get; set; }

	[Inject] public ReviveSuccess reviveSuccess { get; set; }

	[Inject] public LevelInitialized levelInitialized { get; set; }

	[Inject] public LevelWon levelWon { get; set; }

	[Inject] public LevelFailed levelFailed { get; set; }

	[Inject] public AlertWatcher alertWatcher { get; set; }

	[Inject] public OdieArrived odieArrived { get; set; }

	[Inject] public TomRunStarted tomRunStarted { get; set; }

	[Inject] public TomDanceStarted tomDanceStarted { get; set; }

	[Inject] public TomDanceEnded tomDanceEnded { get; set; }

	[Inject] public PowerUpStarted powerUpStarted { get; set; }

	[Inject] public PowerUpFinished powerUpFinished { get; set; }

	[Inject] public Caught caught { get; set; }

	[Inject] public SoundManager soundManager { get; set; }

	[Inject] public WatcherWarningShown watcherWarningShown { get; set; }

	[Inject] public WatcherSpreadingNormalBeam watcherSpreadingNormalBeam { get; set; }

	[Inject] public WatcherSpreadingAlertBeam watcherSpreadingAlertBeam { get; set; }

	[Inject] public TutorialStepStarted tutorialStepStarted { get; set; }

	[Inject] public TutorialStepFinished tutorialStepFinished { get; set; }

	protected override void Start()
	{
		base.Start();
		AddListeners();

		// The parent object must carry a Watcher; every state step and handler below uses it.
		watcher = transform.parent.GetComponent<Watcher>();

		// Measured from the scene layout before any SetLength call moves the spotlight.
		defaultBeamLength = (normalBeam.spotlight.transform.position - normalBeam.cone.transform.position).magnitude;

		var controller = watcher.animator.runtimeAnimatorController;
		for (int i = 0; i < controller.animationClips.Length; ++i)
		{
			if (controller.animationClips[i].name == "Mark Disappearing")
			{
				warningMarkDissapearDuration = controller.animationClips[i].length;
				break;
			}
		}

		_forecedByTutorial = false;

		// Gives Update a target before any signal arrives; invoking a null delegate would throw.
		updater += Empty;
	}

	/// <summary>
	/// Skips IDLE and opens the warning with a normal beam aimed at alertBeamTarget.
	/// </summary>
	public void ForceNormalBeam(float beamAppearTime = 0.0f, bool forecedByTutorial = false)
	{
		ToggleBeamType(normalBeam);
		PickBeam();

		// shortenToPoint is false, so the beam keeps config.lengthParam rather than ending at the
		// target.
		SetBeamToTable(alertBeamTarget, false);
		watcher.StartWatching();

		_forecedByTutorial = forecedByTutorial;
		WarningTrigger("open");
		var state = watcher.animator.GetCurrentAnimatorStateInfo(0);

		ResetTimer();
		SwitchState(State.WARNING_OPEN);
		// Assigned after PickBeam, so the argument overrides the random time PickBeam drew; the
		// default 0 keeps Idle from opening again until the next PickBeam.
		this.beamAppearTime = beamAppearTime;
	}

	public void ForceCompletelyShownWarningMark()
	{
		WarningTrigger("force_shown_state");
	}

	public void ForceWarningMarkOpen()
	{
		WarningTrigger("open");
	}

	/// <summary>
	/// Resets per-level state; called from OnLevelInitialized before the first PickBeam.
	/// </summary>
	private void Init()
	{
		state = State.IDLE;

		// Both bounds near zero disable the principal through the -1 value that Idle checks.
		if ((Game.game.level.principalFirstAppearance.min < 0.001f) && (Game.game.level.principalFirstAppearance.max < 0.001f))
		{
			nextPrincipalAppearanceTime = -1;
		}
		else
		{
			nextPrincipalAppearanceTime = Game.game.level.principalFirstAppearance.GetRandom();
		}

		principalAppearanceCount = 0;
		currentBeam = normalBeam;

		Vector3 parentPosition = currentBeam.spotlight.position;
		// Taken from normalBeam's layout, yet SetLength applies it to whichever beam is current.
		initialLengthVector = currentBeam.spotlight.localPosition - currentBeam.cone.transform.localPosition;
		currentBeam.cone.gameObject.SetActive(false);
		currentBeam.spotlight.gameObject.SetActive(false);

		// Removing first keeps Empty from being subscribed twice when the level is initialised
		// again.
		updater -= Empty;
		updater += Empty;

		isPrincipal = (warningAnimator == null);
		odieDistractingJon = false;
		tomDanceActivated = false;
		dancePending = false;
		lastTargetedPatron = null;

		tutorialStepStarted.AddListener(OnTutorialStepStarted);
		tutorialStepFinished.AddListener(OnTutorialStepFinished);
	}

	/// <summary>
	/// Weighted draw over pairs of a time range (First) and an integer weight (Second). With
	/// weights 1 and 3 the sum is 4 and the integer Random.Range gives 0 to 3, so 0 picks the first
	/// range and 1, 2 or 3 pick the second.
	/// </summary>
	private Range pickBeamAppearTime()
	{
		if (Game.game.level.beamAppearTimes.Count == 0)
		{
			// An empty list gives a zero range instead of drawing.
			return new Range(0f, 0f);
		}

		int sum = 0;
		foreach (var p in Game.game.level.beamAppearTimes)
		{
			sum += p.Second;
		}

		float rand = Random.Range(0, sum);
		int accum = 0;
		foreach (var p in Game.game.level.beamAppearTimes)
		{
			accum += p.Second;
			if (rand < accum)
			{
				return p.First;
			}
		}

		// Reached when every weight is 0: rand is then 0, no entry passes rand < accum, and the
		// last range is used.
		return Game.game.level.beamAppearTimes[Game.game.level.beamAppearTimes.Count - 1].First;
	}

	/// <summary>
	/// Each subscription here is removed in OnDestroy; the tutorial listeners are added in Init
	/// instead.
	/// </summary>
	private void AddListeners()
	{
		base.AddListeners();

		levelInitialized.AddListener(OnLevelInitialized);
		gameplayStarted.AddListener(OnGameplayStarted);
		reviveSuccess.AddListener(OnReviveSuccess);
		levelWon.AddListener(OnLevelWon);
		levelFailed.AddListener(OnLevelFailed);
		alertWatcher.AddListener(OnAlertWatcher);
		odieArrived.AddListener(OnOdieArrived);
		powerUpStarted.AddListener(OnPowerUpStarted);
		powerUpFinished.AddListener(OnPowerUpFinished);
		tomRunStarted.AddListener(OnTomRunStarted);
		tomDanceStarted.AddListener(OnTomDanceStarted);
		tomDanceEnded.AddListener(OnTomDanceEnded);
		caught.AddListener(OnCaught);
	}

	private void OnDestroy()
	{
		base.OnDestroy();

		levelInitialized.RemoveListener(OnLevelInitialized);
		gameplayStarted.RemoveListener(OnGameplayStarted);
		reviveSuccess.RemoveListener(OnReviveSuccess);
		levelWon.RemoveListener(OnLevelWon);
		levelFailed.RemoveListener(OnLevelFailed);
		alertWatcher.RemoveListener(OnAlertWatcher);
		odieArrived.RemoveListener(OnOdieArrived);
		powerUpStarted.RemoveListener(OnPowerUpStarted);
		powerUpFinished.RemoveListener(OnPowerUpFinished);
		tomRunStarted.RemoveListener(OnTomRunStarted);
		tomDanceStarted.RemoveListener(OnTomDanceStarted);
		tomDanceEnded.RemoveListener(OnTomDanceEnded);
		caught.RemoveListener(OnCaught);

		tutorialStepStarted.RemoveListener(OnTutorialStepStarted);
		tutorialStepFinished.RemoveListener(OnTutorialStepFinished);
	}

	/// <summary>
	/// Chooses the config for the next cycle. Run ToggleBeamType first, because currentBeam selects
	/// both the pool and whether a new appear time is drawn.
	/// </summary>
	private void PickBeam()
	{
		if (isPrincipal)
		{
			SetupBeam(Game.game.principalBeamConfig);
		}
		else
		{
			List<WatcherBeamDescription> sourceList = currentBeam == normalBeam ? beams : alertBeams;
			WatcherBeamDescription pickedBeam = null;

			if (currentBeam == normalBeam)
			{
				beamAppearTime = pickBeamAppearTime().GetRandom();
			}

			float totalWeight = 0.0f;
			foreach (var beam in sourceList)
			{
				totalWeight += beam.weight;
			}

			// With weights 2, 1, 1 the total is 4; a rand of 2.5 passes accum 2, stops at accum 3
			// and picks the second entry.
			float rand = Random.Range(0.0f, totalWeight);
			float accum = 0.0f;
			foreach (var beam in sourceList)
			{
				accum += beam.weight;
				if (rand < accum)
				{
					pickedBeam = beam;
					break;
				}
			}

			SetupBeam(pickedBeam.config);
		}
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so the index stays within allSeats.
	/// </summary>
	public Seat PickRandomSeat()
	{
		int rand = UnityEngine.Random.Range(0, Game.game.allSeats.Count);
		return Game.game.allSeats[rand];
	}

	/// <summary>
	/// Vector2.Angle is unsigned, 0 to 180, so the sign is taken from x. A seat straight below
	/// gives 0, one to the right 90, one to the left -90.
	/// </summary>
	private float GetAngle(Seat seat)
	{
		Vector2 start = (Vector2)transform.position;
		Vector2 end = (Vector2)seat.transform.position;

		Vector2 targetVector = end - start;
		float angle = UnityEngine.Vector2.Angle(targetVector, UnityEngine.Vector2.down);
		if (targetVector.x < 0)
			angle = -angle;

		return angle;
	}

	/// <summary>
	/// Starts the beam at zero width and length; Spreading later grows it toward widthParam and
	/// targetLength.
	/// </summary>
	private void SetupBeam(WatcherBeamConfigData config)
	{
		this.config = config;

		// Degrees per second. A sweepAngle of 60 over a sweepTime of 2 gives 30, and the swing
		// reaches ±30.
		angularSpeed = config.sweepAngle / config.sweepTime;
		maxSwingHalfAngle = config.sweepAngle / 2.0f;

		SetWidth(0.0f);
		SetLength(0.0f);

		SetTargetLength(config.lengthParam);

		sweepCount = 0;

		// A warningTime of 3 with 3 blinks gives one blink per second.
		oneBlinkTime = config.warningTime / config.numberOfBlinks;
		halfBlinkTime = oneBlinkTime / 2.0f;

		blinkCount = 0;

		if (config.picksRandomTable)
		{
			Seat rndTable = PickRandomSeat();
			currentAngle = GetAngle(rndTable);
			// SetBeamToTable also recomputes currentAngle and direction, and resets width, length
			// and target length.
			SetBeamToTable(rndTable.transform.position, false);
		}
		else
		{
			currentAngle = config.startAngle;
		}

		// Near the centre the first sweep goes either way at random; otherwise it heads back
		// through the centre, so a start of 20 degrees gets direction -1.
		if (Mathf.Abs(currentAngle) < 1.0f)
		{
			direction = (Random.Range(0.0f, 1.0f) > 0.5f) ? 1.0f : -1.0f;
		}
		else
		{
			direction = (currentAngle > 0.0f) ? -1.0f : 1.0f;
		}

		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, currentAngle);
	}

	private void Empty()
	{
	}

	/// <summary>
	/// Also runs from GamePlayUpdater in PREPARE_ALERT_BEAM, and it leaves that state at once, so
	/// it runs only once per alert. alertBeamTarget must already be set.
	/// </summary>
	public void PrepareAlertBeam()
	{
		ToggleBeamType(alertBeam);
		PickBeam();

		SetBeamToTable(alertBeamTarget, false);
		watcher.StartWatching();

		WarningTrigger("open");
		var state = watcher.animator.GetCurrentAnimatorStateInfo(0);

		ResetTimer();
		SwitchState(State.WARNING_OPEN);
	}

	/// <summary>
	/// Rotates the beam toward a world point and restarts the sweep from there. It reads config, so
	/// a beam must already be set up.
	/// </summary>
	private void SetBeamToTable(Vector2 targetPoint, bool shortenToPoint)
	{
		Vector2 start = (Vector2)transform.position;
		Vector2 end = targetPoint;

		Vector2 targetVector = end - start;
		currentAngle = UnityEngine.Vector2.Angle(targetVector, UnityEngine.Vector2.down);
		if (targetVector.x < 0)
			currentAngle = -currentAngle;
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, currentAngle);
		{
			sweepCount = 0;
			// Unlike SetupBeam there is no random case here, so an angle of exactly 0 sweeps in
			// the + direction.
			direction = (currentAngle > 0.0f) ? -1.0f : 1.0f;
			SetWidth(0.0f);
			SetLength(0.0f);

			// A point 3 units away with a defaultBeamLength of 6 gives 0.5, which is used only
			// when shortenToPoint is true.
			float lengthRatio = targetVector.magnitude / defaultBeamLength;
			float lengthToSet = shortenToPoint ? lengthRatio : config.lengthParam;

			SetTargetLength(lengthToSet);
		}
	}

	/// <summary>
	/// Hides every part of the previous beam and shows the new one. showNewBeam false activates
	/// only its root, leaving cone and spotlight hidden until Spreading turns them on.
	/// </summary>
	private void ToggleBeamType(WatcherBeamConeAndSpotlight coneAndSpotlight, bool showNewBeam = true)
	{
		var prevBeam = currentBeam;
		prevBeam.cone.beamActive = false;
		prevBeam.cone.gameObject.SetActive(false);
		prevBeam.spotlight.gameObject.SetActive(false);
		prevBeam.gameObject.SetActive(false);

		currentBeam = coneAndSpotlight;
		currentBeam.gameObject.SetActive(true);
		currentBeam.cone.gameObject.SetActive(showNewBeam);
		currentBeam.spotlight.gameObject.SetActive(showNewBeam);
		// Detection stays off on the new beam until Spreading sets beamActive.
		currentBeam.cone.beamActive = false;
	}

	/// <summary>
	/// Width is the x scale. The spotlight takes the cone's whole scale, y included.
	/// </summary>
	private void SetWidth(float param)
	{
		currentWidth = param;
		Vector3 scale = currentBeam.cone.transform.localScale;
		scale.x = param;
		currentBeam.cone.transform.localScale = scale;
		currentBeam.spotlight.localScale = scale;
	}

	private void SetTargetLength(float param)
	{
		targetLength = param;
	}

	/// <summary>
	/// Length is the cone's y scale only. The spotlight is moved along initialLengthVector instead,
	/// so a param of 0.5 puts it halfway.
	/// </summary>
	private void SetLength(float param)
	{
		currentLength = param;
		Vector3 scale = currentBeam.cone.transform.localScale;
		scale.y = param;
		currentBeam.cone.transform.localScale = scale;

		Vector3 lengthVector = initialLengthVector * param;
		currentBeam.spotlight.localPosition = lengthVector;
	}

	private void Update()
	{
		updater();
	}

	/// <summary>
	/// Advances the shared timer once, then runs the step for the current state. DANCING has no
	/// step.
	/// </summary>
	private void GamePlayUpdater()
	{
		IncreaseTimer();

		switch (state)
		{
			case State.IDLE:
				Idle();
				break;

			case State.WARNING_OPEN:
				WarningOpen();
				break;

			case State.WARNING:
				Warning();
				break;

			case State.WARNING_CLOSE:
				WarningClose();
				break;

			case State.WAITING_TURN_FORWARD:
				WaitingTurnForward();
				break;

			case State.SPREADING:
				Spreading();
				break;

			case State.SPREAD_TO_SWEEP_DELAY:
				SpreadToSweepDelay();
				break;

			case State.SWEEPING:
				Sweeping();
				break;

			case State.DELAY_BETWEEN_SWEEPS:
				DelayBetweenSweeps();
				break;

			case State.DELAY_BEFORE_CLOSE:
				DelayBeforeClose();
				break;

			case State.CLOSING:
				Closing();
				break;

			case State.WAITING_TURN_TO_IDLE:
				WaitingTurnToIdle();
				break;

			case State.CLOSING_FOR_ALERT:
				ClosingForAlert();
				break;

			case State.PREPARE_ALERT_BEAM:
				PrepareAlertBeam();
				break;

			case State.DISTRACTED:
				WaitingToEndDistraction();
				break;

			case State.WAITING_PRINCIPAL_HIDE:
				WaitingWatcherHide();
				break;

			case State.PRINCIPAL_LEFT_FOREVER:
				Empty();
				break;
		}
	}

	/// <summary>
	/// After a win or a failure, only the two closing states keep animating; all other states hold
	/// still.
	/// </summary>
	private void EndAnimationUpdater()
	{
		IncreaseTimer();

		switch (state)
		{
			case State.CLOSING:
				ClosingAfterEnd();
				break;

			case State.CLOSING_FOR_ALERT:
				ClosingForAlertAfterEnd();
				break;
		}
	}

	private void IncreaseTimer()
	{
		timer += Time.deltaTime;
	}

	private void ResetTimer()
	{
		timer = 0;
	}

	/// <summary>
	/// Does not reset the timer; callers that start a new timed interval call ResetTimer
	/// themselves.
	/// </summary>
	private void SwitchState(State newState)
	{
		DevDebug.Log("Beam.SwitchState( " + newState.ToString() + " )");
		state = newState;

		if (newState == WatcherBeam.State.CLOSING || newState == WatcherBeam.State.CLOSING_FOR_ALERT)
		{
			WarningTrigger("reset");
		}

		if (newState == WatcherBeam.State.WARNING_OPEN)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.WatcherSignal, SoundLayer.Main);
		}
		
		if (newState == WatcherBeam.State.SPREADING)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.WatcherBeamSpread, SoundLayer.Main);
			// The signal that is dispatched depends on the beam that is current at the moment
			// SPREADING is entered.
			if (currentBeam == normalBeam)
				watcherSpreadingNormalBeam.Dispatch();
			else
				watcherSpreadingAlertBeam.Dispatch();
		}
	}

	/// <summary>
	/// Does nothing on the principal, which has no warningAnimator.
	/// </summary>
	private void WarningTrigger(string triggerName)
	{
		if (warningAnimator != null)
		{
			warningAnimator.SetTrigger(triggerName);
		}
	}

	/// <summary>
	/// Waits out the appear time; a run or dance in progress holds the beam here.
	/// </summary>
	private void Idle()
	{
		bool timeToSwitch = false;

		if (tomDanceActivated)
		{
			return;
		}

		if (!isPrincipal)
		{
			if ((beamAppearTime > 0.01f) && (timer > beamAppearTime))
			{
				timeToSwitch = true;
			}
		}
		else
		{
			if ((nextPrincipalAppearanceTime >= 0) && (timer > nextPrincipalAppearanceTime))
			{
				timeToSwitch = true;
				// Counts appearances; WaitingWatcherHide compares this count with
				// principalMaxAppearances.
				principalAppearanceCount++;
			}
		}

		if (timeToSwitch)
		{
			WarningTrigger("open");
			if (isPrincipal)
			{
				Game.game.room.OpenDoor();
				watcher.StartWarning();
			}
			SwitchState(State.WARNING_OPEN);
		}
	}

	private void OnCaught()
	{
		if (isPrincipal)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.NermalCatch, SoundLayer.Main);
		}
	}

	/// <summary>
	/// Non-principal beams wait for the mark to start appearing, and the principal waits for its
	/// tail idle animation. The timer is then reset so blinks are measured from here.
	/// </summary>
	private void WarningOpen()
	{
		bool timeToSwitch = false;

		if (!isPrincipal)
		{
			var state = warningAnimator.GetCurrentAnimatorStateInfo(0);
			if (state.shortNameHash == warningMarkApearingHash)
			{
				timeToSwitch = true;
			}
		}
		else
		{
			var state = watcher.animator.GetCurrentAnimatorStateInfo(0);
			if (state.shortNameHash == nermalTailIdleHash)
			{
				timeToSwitch = true;
			}
		}

		if (timeToSwitch)
		{
			ResetTimer();
			SwitchState(State.WARNING);
		}
	}

	private void Warning()
	{
		if (!isPrincipal)
		{
			var state = warningAnimator.GetCurrentAnimatorStateInfo(0);
			if (state.shortNameHash == warningMarkShownHash)
			{
				// Starts the disappear clip early enough to end on time: with oneBlinkTime 1.0 and
				// a 0.25 clip, it fires at 0.75.
				if (timer >= oneBlinkTime - warningMarkDissapearDuration)
				{
					WarningTrigger("disappear");
				}
			}
			else if (state.shortNameHash == warningMarkDecideHash)
			{
				// Each Decide state ends one blink. Below numberOfBlinks the mark is shown again
				// and the timer restarts for the next blink.
				blinkCount++;
				if (blinkCount >= config.numberOfBlinks || _forecedByTutorial)
				{
					WarningTrigger("close");
					SwitchState(State.WARNING_CLOSE);
				}
				else
				{
					soundManager.PlaySound(CustomSoundMapping.Map.WatcherSignal, SoundLayer.Main);
					watcherWarningShown.Dispatch();
					WarningTrigger("appear");
					ResetTimer();
				}
			}
		}
		else
		{
			// The principal has no mark to blink and just waits the whole warningTime.
			if (timer >= config.warningTime)
			{
				watcher.EndWarning();
				SwitchState(State.WARNING_CLOSE);
			}
		}
	}


	/// <summary>
	/// Non-principal beams wait for the bubble to hide and then for the turn animation. The
	/// principal goes straight to SPREADING once its animator is in Watching.
	/// </summary>
	private void WarningClose()
	{
		if (!isPrincipal)
		{
			AnimatorStateInfo state = warningAnimator.GetCurrentAnimatorStateInfo(0);
			if (state.shortNameHash == warningHiddenHash)
			{
				watcher.StartWatching();
				SwitchState(State.WAITING_TURN_FORWARD);
			}
		}
		else
		{
			soundManager.StopSound(CustomSoundMapping.Map.NermalEnter, SoundLayer.Main);
			{
				AnimatorStateInfo state = watcher.animator.GetCurrentAnimatorStateInfo(0);
				if (state.shortNameHash == hashWatching)
				{
					ResetTimer();
					SwitchState(State.SPREADING);
				}
			}
		}
	}

	/// <summary>
	/// Moves on once the watcher's animator is no longer in IdleToWatching.
	/// </summary>
	private void WaitingTurnForward()
	{
		AnimatorStateInfo state = watcher.animator.GetCurrentAnimatorStateInfo(0);
		if (state.shortNameHash != hashIdleToWatching)
		{
			ResetTimer();
			SwitchState(State.SPREADING);
		}
	}

	/// <summary>
	/// Grows width and length linearly over spreadTime. With spreadTime 0.5 and timer 0.25, both
	/// are at half, and at the end they are set to the exact targets.
	/// </summary>
	private void Spreading()
	{
		currentBeam.cone.gameObject.SetActive(true);
		currentBeam.spotlight.gameObject.SetActive(true);

		currentBeam.cone.beamActive = true;
		if (timer >= config.spreadTime)
		{
			ResetTimer();
			SetWidth(config.widthParam);
			SetLength(targetLength);
			// Zero sweeps skip straight to the close delay.
			if (config.numberOfSweeps == 0)
			{
				SwitchState(State.DELAY_BEFORE_CLOSE);
			}
			else
			{
				SwitchState(State.SPREAD_TO_SWEEP_DELAY);
			}
		}
		else
		{
			float param = timer / config.spreadTime;
			SetWidth(config.widthParam * param);
			SetLength(targetLength * param);
		}
	}

	private void SpreadToSweepDelay()
	{
		if (timer > config.spreadToSweepDelay)
		{
			ResetTimer();
			SwitchState(State.SWEEPING);
		}
	}

	/// <summary>
	/// Each arrival at an edge counts as one sweep, so the first pass from the centre counts too.
	/// With 30°/s, a limit of 30 and a start of 0, the beam reaches the edge after 1s, is clamped
	/// to 30, turns, and sweepCount becomes 1.
	/// </summary>
	private void Sweeping()
	{
		currentAngle += (direction * angularSpeed * Time.deltaTime);
		var directionSign = direction >= 0.0f ? "+" : "-";

		if (Mathf.Abs(currentAngle) >= maxSwingHalfAngle)
		{
			// Clamps using the old direction so the angle lands on the edge it reached, then
			// reverses.
			currentAngle = direction * maxSwingHalfAngle;
			direction = -direction;
			sweepCount++;
			ResetTimer();
			// An alert beam closes after its first edge whatever numberOfSweeps says.
			if (sweepCount == config.numberOfSweeps || (currentBeam == alertBeam && sweepCount == 1))
			{
				SwitchState(State.DELAY_BEFORE_CLOSE);
			}
			else
			{
				SwitchState(State.DELAY_BETWEEN_SWEEPS);
			}
		}

		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, currentAngle);
	}

	private void DelayBetweenSweeps()
	{
		// The timer was reset at the edge in Sweeping, so the pause is measured from there.
		if (timer > config.delayBetweenSweeps)
		{
			SwitchState(State.SWEEPING);
		}
	}

	private void DelayBeforeClose()
	{
		if (timer > config.beamCloseDelay)
		{
			ResetTimer();

			if (currentBeam == alertBeam)
			{
				// Clearing this lets the same patron raise another alert.
				lastTargetedPatron = null;
			}

			SwitchState(State.CLOSING);
		}
	}

	/// <summary>
	/// Narrows the width to 0 over closeTime; the length is left as it is until the next SetupBeam.
	/// </summary>
	private void Closing()
	{
		if (timer > config.closeTime)
		{
			ShutOffBeamAbruptlyAndEndWatchingIfActive(tomRunStarting: false);
		}
		else
		{
			SetWidth(config.widthParam * (1.0f - timer / config.closeTime));
		}
	}

	/// <summary>
	/// Stops the beam at once, wherever it was in its cycle, and chooses the waiting state that
	/// follows.
	/// </summary>
	private void ShutOffBeamAbruptlyAndEndWatchingIfActive(bool tomRunStarting = false)
	{
		DevDebug.Log("Shutting off beam abruptly");
		ResetTimer();

		SetWidth(0);

		currentBeam.cone.beamActive = false;

		if (currentBeam == alertBeam)
		{
			lastTargetedPatron = null;
		}

		WarningTrigger("reset");
		
		if (watcher.isWatching())
			watcher.StopWatching();

		// Returns to the normal beam, hidden, so the next PickBeam draws from the normal pool.
		if (currentBeam == alertBeam)
		{
			ToggleBeamType(normalBeam, showNewBeam: false);
		}

		if (!isPrincipal)
		{
			// While a distraction is active and a run is starting, the state is left unchanged.
			if (tomRunStarting && odieDistractingJon)
			{
				DevDebug.Log("ShutoffBeam: Jon's reaction skipped, does NOT turn to Idle");
			}
			else
			{
				DevDebug.Log("ShutoffBeam: turning to Idle");
				SwitchState(State.WAITING_TURN_TO_IDLE);
			}
		}
		else
		{
			SwitchState(State.WAITING_PRINCIPAL_HIDE);
		}
	}

	/// <summary>
	/// Records the patron's position as the alert target and closes the current beam from wherever
	/// it is.
	/// </summary>
	private void StartClosingForAlert(Patron patron)
	{
		DevDebug.Log("StartClosingForAlert - BEAM: " + state.ToString());

		alertBeamTarget = new Vector2(patron.transform.position.x, patron.transform.position.y);

		if (state == State.SPREADING)
		{
			// Continues the close from the current width. With closeTime 0.4 and currentWidth
			// 0.75, the timer starts at 0.1 and ClosingForAlert gives widthParam × 0.75, the same
			// width when widthParam is 1.
			timer = (1.0f - currentWidth) * config.closeTime;
			SwitchState(State.CLOSING_FOR_ALERT);
		}
		else if (state == State.SPREAD_TO_SWEEP_DELAY ||
				 state == State.SWEEPING ||
				 state == State.DELAY_BETWEEN_SWEEPS ||
				 state == State.DELAY_BEFORE_CLOSE)
		{
			ResetTimer();
			SwitchState(State.CLOSING_FOR_ALERT);
		}
		else if (state == State.CLOSING ||
				 state == State.CLOSING_FOR_ALERT)
		{
			// Already closing: the timer keeps running so the close is not restarted.
			SwitchState(State.CLOSING_FOR_ALERT);
		}
		else
		{
			// IDLE and the warning and waiting states have no open beam, so the alert beam is
			// prepared at once.
			SwitchState(State.PREPARE_ALERT_BEAM);
		}
	}

	private void ClosingForAlert()
	{
		if (timer > config.closeTime)
		{
			SwitchState(State.PREPARE_ALERT_BEAM);
		}
		else
		{
			SetWidth(config.widthParam * (1.0f - timer / config.closeTime));
		}
	}

	/// <summary>
	/// Once the watcher leaves WatchingToIdle, the next beam and its appear time are drawn before
	/// idling.
	/// </summary>
	private void WaitingTurnToIdle()
	{
		AnimatorStateInfo state = watcher.animator.GetCurrentAnimatorStateInfo(0);
		if (state.shortNameHash != hashWatchingToIdle)
		{
			PickBeam();
			ResetTimer();
			SwitchState(State.IDLE);
		}
	}

	/// <summary>
	/// After the hide animation, the next appearance is timed from principalAppearInterval. With
	/// principalMaxAppearances 2, the counts 1 and 2 return to IDLE and the third appearance ends
	/// in PRINCIPAL_LEFT_FOREVER.
	/// </summary>
	private void WaitingWatcherHide()
	{
		AnimatorStateInfo state = watcher.animator.GetCurrentAnimatorStateInfo(0);
		if (state.shortNameHash == nermalHiddenHash)
		{
			Game.game.room.CloseDoor();
			nextPrincipalAppearanceTime = Game.game.level.principalAppearInterval.GetRandom();
			if (principalAppearanceCount <= Game.game.level.principalMaxAppearances)
			{
				PickBeam();
				ResetTimer();
				SwitchState(State.IDLE);
			}
			else
			{
				SwitchState(State.PRINCIPAL_LEFT_FOREVER);
			}
		}
	}

	private void Distract()
	{
		watcher.Distract();
		SwitchState(State.DISTRACTED);
	}

	/// <summary>
	/// Only raises the flag; WaitingToEndDistraction finishes once the watcher's animation is
	/// tagged Idle.
	/// </summary>
	private void EndDistraction()
	{
		DevDebug.Log("distractionEndTriggered: ON");
		distractionEndTriggered = true;
		watcher.EndDistraction();
	}

	/// <summary>
	/// Needs both the end flag and an Idle-tagged animator state. It then resumes in priority
	/// order: a pending dance, an alert on the patron the hero is feeding if that patron is angry,
	/// or IDLE.
	/// </summary>
	private void WaitingToEndDistraction()
	{
		if (distractionEndTriggered)
		{
			DevDebug.Log(transform.parent + ": distractionEndTriggered catched, waiting for Idle");
			if (watcher.animator.GetCurrentAnimatorStateInfo(0).tagHash == hashIdle)
			{
				DevDebug.Log(transform.parent + ": distractionEndTriggered OFF");
				distractionEndTriggered = false;
				odieDistractingJon = false;
				ResetTimer();

				DevDebug.Log("dancePending: " + dancePending);
				if (dancePending)
				{
					dancePending = false;
					StartDancing();
				}
				else if (feedingAtAngryPatron())
				{
					lastTargetedPatron = null;
					alertBeamTarget = new Vector2(Game.game.hero.data.patron.transform.position.x, Game.game.hero.data.patron.transform.position.y);
					SwitchState(State.PREPARE_ALERT_BEAM);
				}
				else
				{
					SwitchState(State.IDLE);
				}
			}
		}
	}

	/// <summary>
	/// DANCING has no per-frame step; it ends through OnTomDanceEnded or the level-end handlers.
	/// </summary>
	private void StartDancing()
	{
		DevDebug.Log(transform.parent.name + ": Start dancing");
		SwitchState(State.DANCING);
		watcher.StartDancing();
	}

	private void ResetBeamToStartPosition()
	{
		PickBeam();
	}

	/// <summary>
	/// The updater is still Empty here, so nothing runs until gameplay starts. Detection is
	/// switched off until the first spread.
	/// </summary>
	private void OnLevelInitialized(LevelData levelData)
	{
		Init();

		PickBeam();
		ResetTimer();
		SwitchState(State.IDLE);

		currentBeam.cone.beamActive = false;
	}

	/// <summary>
	/// Removes all three routines before adding GamePlayUpdater, so it runs exactly once per frame.
	/// </summary>
	private void OnGameplayStarted()
	{
		transform.position = originalPosition;

		updater -= Empty;
		updater -= EndAnimationUpdater;
		updater -= GamePlayUpdater;
		updater += GamePlayUpdater;
	}

	private void SwitchToEndAnimationUpdater()
	{
		updater -= GamePlayUpdater;
		updater -= EndAnimationUpdater;
		updater += EndAnimationUpdater;
	}

	/// <summary>
	/// The timer is reset first so ClosingAfterEnd narrows the beam over the full closeTime.
	/// </summary>
	private void OnLevelWon(bool megawin)
	{
		ResetTimer();
		SwitchToEndAnimationUpdater();
		CloseBeamForLevelEnd();

		WarningTrigger("reset");

		if (!isPrincipal)
		{
			watcher.StartWinAnimation();
		}
	}

	private void OnLevelFailed(Game.LevelEndCause cause)
	{
		ResetTimer();
		SwitchToEndAnimationUpdater();
		CloseBeamForLevelEnd();

		WarningTrigger("reset");

		// A timeout plays no fail animation; the principal plays one only if it made the catch.
		if (cause != Game.LevelEndCause.FAIL_TIME_OUT)
		{
			if (!isPrincipal)
			{
				watcher.StartFailAnimation();
			}
			else if (Game.game.coughtBy == Game.CaughtBy.PRINCIPAL)
			{
				watcher.StartFailAnimation();
			}
		}
	}

	/// <summary>
	/// Open, dancing and distracted beams close through ClosingAfterEnd. Alert states keep their
	/// state so ClosingForAlertAfterEnd can finish the close, and the remaining states drop to
	/// IDLE.
	/// </summary>
	private void CloseBeamForLevelEnd()
	{
		WarningTrigger("reset");

		currentBeam.cone.beamActive = false;

		if (currentBeam == alertBeam)
		{
			lastTargetedPatron = null;
		}

		if (state == State.SPREAD_TO_SWEEP_DELAY ||
			state == State.SPREADING ||
			state == State.SWEEPING ||
			state == State.DELAY_BETWEEN_SWEEPS ||
			state == State.DELAY_BEFORE_CLOSE ||
			state == State.CLOSING ||
			state == State.DANCING ||
			state == State.DISTRACTED)
		{
			SwitchState(State.CLOSING);
		} 
		else if (state == State.PREPARE_ALERT_BEAM || 
				 state == State.CLOSING_FOR_ALERT)
		{
			// Do not switch the Beam state here!
		}
		else
		{
			SwitchState(State.IDLE);
		}
	}

	/// <summary>
	/// Same narrowing as Closing, but it ends in IDLE with the normal beam hidden instead of
	/// waiting on the watcher.
	/// </summary>
	private void ClosingAfterEnd()
	{
		if (timer > config.closeTime)
		{
			ResetTimer();
			SetWidth(0);

			if (currentBeam == alertBeam)
			{
				ToggleBeamType(normalBeam, showNewBeam: false);
			}
			
			SwitchState(State.IDLE);
		}
		else
		{
			SetWidth(config.widthParam * (1.0f - timer / config.closeTime));
		}
	}

	private void ClosingForAlertAfterEnd()
	{
		if (timer > config.closeTime)
		{
			ResetTimer();
			SwitchState(State.IDLE);
			SetWidth(0);
		}
		else
		{
			Debug.Log("param: " + config.widthParam * (1.0f - timer / config.closeTime));
			SetWidth(config.widthParam * (1.0f - timer / config.closeTime));
		}
	}

	/// <summary>
	/// True only while the hero is feeding a patron whose mood is ANGRY.
	/// </summary>
	private bool feedingAtAngryPatron()
	{
		return Game.game.hero.isFeeding() && Game.game.hero.data.patron.data.mood == PatronConfigData.Mood.ANGRY;
	}
	
	private void OnReviveStart(ModalPopupRevive.ReasonForRevive reason, float something1, bool something2)
	{
	}

	/// <summary>
	/// Coroutine that closes the door after the given delay.
	/// </summary>
	private System.Collections.IEnumerator WaitToCloseDoor(float delay)
	{
		yield return new WaitForSeconds(delay);
		Game.game.room.CloseDoor();
	}

	/// <summary>
	/// Returns to the gameplay routine with a freshly picked beam in IDLE, and clears the catch
	/// record. If the principal made the catch, the door closes half a second later.
	/// </summary>
	private void OnReviveSuccess(int additionalTimeRevive)
	{
		updater -= EndAnimationUpdater;
		updater -= GamePlayUpdater;
		updater += GamePlayUpdater;

		ResetBeamToStartPosition();
		ResetTimer();
		SwitchState(State.IDLE);

		if (Game.game.coughtBy == Game.CaughtBy.PRINCIPAL)
		{
			StartCoroutine(WaitToCloseDoor(0.5f));
		}

		watcher.ResetWatcher();

		currentBeam.cone.beamActive = true;

		lastTargetedPatron = null;

		WarningTrigger("reset");

		Game.game.coughtBy = Game.CaughtBy.NONE;
	}

	/// <summary>
	/// Drops the end-of-level routine and puts Empty back on the updater.
	/// </summary>
	private void OnReviveFail()
	{
		updater -= EndAnimationUpdater;
		updater -= Empty;
		updater += Empty;
	}

	/// <summary>
	/// Ignored by the principal and during a run, dance or distraction. A patron already targeted
	/// is ignored until lastTargetedPatron is cleared.
	/// </summary>
	private void OnAlertWatcher(Patron patron)
	{
		DevDebug.Log("<color=red>Patron( " + patron.name + ").OnAlertWatcher - StartClosingForAlert</red>");

		bool isEngaged = isPrincipal || tomDanceActivated || odieDistractingJon;

		if (!isEngaged && patron != lastTargetedPatron)
		{
			StartClosingForAlert(patron);
			lastTargetedPatron = patron;
		}
	}

	/// <summary>
	/// Both beams call HeadmasterGoOutside for this power-up. A non-principal also remembers an
	/// interrupted dance and shuts its beam before raising the distraction flag, so the shut-off
	/// still turns it toward idle.
	/// </summary>
	private void OnPowerUpStarted(Powerup power)
	{
		if (power.powerType == PowerupConfigData.Type.ODIE)
		{
			watcher.HeadmasterGoOutside();
			DevDebug.Log(transform.parent.name + ": ODDIE STARTED");

			if (!isPrincipal)
			{
				if (state == State.DANCING)
				{
					DevDebug.Log("dancePending: ON");
					dancePending = true;
				}

				ShutOffBeamAbruptlyAndEndWatchingIfActive(tomRunStarting: false);
				DevDebug.Log("odieDistractingJon: TRUE");
				odieDistractingJon = true;
				distractionEndTriggered = false;
			}
		}
	}

	/// <summary>
	/// Enters DISTRACTED, whose step waits for EndDistraction.
	/// </summary>
	private void OnOdieArrived()
	{
		DevDebug.Log(transform.parent.name + ": ODDIE ARRIVED");
		if (!isPrincipal)
		{
			Distract();
		}
	}

	private void OnPowerUpFinished(Powerup power)
	{
		if (power.powerType == PowerupConfigData.Type.ODIE && !isPrincipal)
		{
			DevDebug.Log(transform.parent.name + ": ODDIE FINISHED");
			EndDistraction();
		}
	}

	/// <summary>
	/// Sets the flag that blocks Idle and alerts. Passing true lets a distracted non-principal keep
	/// its state rather than turning to idle.
	/// </summary>
	private void OnTomRunStarted()
	{
		DevDebug.Log(transform.parent.name + ": TOM RUN STARTED");
		tomDanceActivated = true;
		watcher.HeadmasterGoOutside();

		if (!isPrincipal)
		{
			ShutOffBeamAbruptlyAndEndWatchingIfActive(tomRunStarting: true);
		}
		else
		{
			ShutOffBeamAbruptlyAndEndWatchingIfActive(tomRunStarting: false);
		}
	}

	/// <summary>
	/// During a distraction the dance is deferred until WaitingToEndDistraction resumes it.
	/// </summary>
	private void OnTomDanceStarted()
	{
		DevDebug.Log(transform.parent.name + ": TOM DANCE STARTED");

		if (!isPrincipal)
		{
			if (odieDistractingJon)
			{
				DevDebug.Log("dancePending: ON");
				dancePending = true;
			}
			else
			{
				StartDancing();
			}
		}
	}

	/// <summary>
	/// A distracted beam leaves the ending to WaitingToEndDistraction, where the pending dance has
	/// already been cleared.
	/// </summary>
	private void OnTomDanceEnded()
	{
		DevDebug.Log(transform.parent.name + ": TOM DANCE ENDED");
		tomDanceActivated = false;

		if (!isPrincipal)
		{
			dancePending = false;

			if (!odieDistractingJon)
			{
				watcher.EndDancing();
				SwitchState(State.IDLE);
			}
		}
	}

	/// <summary>
	/// Scans the invocation list by method name and adds Empty only if no entry is named Empty.
	/// </summary>
	private void SubscribeEmptyIfUnsubscribed()
	{
		bool isSubscribedToEmpty = false;
		foreach (var d in updater.GetInvocationList())
			if (d.Method.Name == "Empty")
				isSubscribedToEmpty = true;
		if (!isSubscribedToEmpty)
			updater += Empty;
	}

	private void OnTutorialStepStarted(TutorialLevel.TutorialStep currentStep)
	{}

	private void OnTutorialStepFinished(TutorialLevel.TutorialStep currentStep)
	{}
}
