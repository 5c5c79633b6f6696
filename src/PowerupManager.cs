/*
 * Spawns, times and ends power-ups during a level, driven by injected signals. Start builds one
 * hidden instance per unlocked power, or only invisibility in the introducing tutorial, with
 * level-based durations and a running-total weight table. Once gameplay starts, Update runs
 * SpawnUpdater on each unpaused frame. SpawnUpdater counts down the active power, places a
 * weighted random power on a free seat when the spawn interval runs out, and removes that pickup
 * after its stay time. It also runs the dance timer for the TOM power. End-of-level and revive
 * signals pause this loop, while level initialization and revive success resume it.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using strange.extensions.mediation.impl;
using System;

public class PowerupManager : GameView
{
    /// <summary>
    /// Signature of the per-frame work that Update invokes.
    /// </summary>
    private delegate void Updater();
	
	[Inject] public GeneralParameterConfigModel generalParameterConfig { get; set; }
    [Inject] public LevelConfigModel levelConfigModel { get; set; }
    [Inject] public PowerupConfigModel powersConfigModel { get; set; }
   	[Inject] public InventoryStateModel inventoryStateModel { get; set; }
    [Inject] public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject] public ItemConfigModel itemConfigModel { get; set; }

	[Inject] public MapStateModel mapStateModel { get; set; }
	[Inject] public ItemServices itemServices { get; set; }

	[Inject] public GameplayStarted gameplayStarted { get; set; }
    [Inject] public LevelRestart levelRestart { get; set; }
    [Inject] public LevelInitialized levelInitialized { get; set; }
    [Inject] public LevelRetry levelRetry { get; set; }
    [Inject] public LevelWon levelWon { get; set; }
    [Inject] public LevelFailed levelFailed { get; set; }
    [Inject] public ReviveStart reviveStart { get; set; }
    [Inject] public ReviveSuccess reviveSuccess { get; set; }
    [Inject] public ReviveFailed reviveFailed { get; set; }
    [Inject] public ShowEndScreen showEndScreen { get; set; }
    [Inject] public EndScreenAnimationInFinished endScreenAnimationInFinished { get; set; }
    [Inject] public PowerUpStarted powerUpStarted { get; set; }
    [Inject] public PowerUpBlink powerupBlink { get; set; }
    [Inject] public PowerUpFinished powerUpFinished { get; set; }
    [Inject] public PowerUpTimerUpdated powerUpTimerUpdated { get; set; }
    [Inject] public TomPowerupPicked tomPowerupPicked { get; set; }
    [Inject] public TomRunStarted tomRunStarted { get; set; }
    [Inject] public TomDanceStarted tomDanceStarted { get; set; }
    [Inject] public TomDanceEnded tomDanceEnded { get; set; }
    [Inject] public TomDanceUpdate tomDanceUpdate { get; set; }
    [Inject] public TutorialIntroducingPowerupSpawned tutorialIntroducingPowerupSpawned { get; set; }
    [Inject] public TutorialOdiePowerupSpawned tutorialOdiePowerupSpawned { get; set; }
    [Inject] public SetupTutorialInLevel setupTutorialInLevel { get; set; }
	[Inject] public OutfitService outfitService { get; set; }

	[Inject] public TabTale.SoundManager soundManager { get; set; }
    [Inject] public OutroIn outroIn { get; set; }

    /// <summary>
    /// Prefab for the TOM power; its single instance, powerTom, is not in powers, so the spawn loop
    /// never places it and only its duration is used.
    /// </summary>
    public Powerup powerTomPrefab;

    /// <summary>
    /// Prefabs checked at setup; only unlocked types, or invisibility in the tutorial, get an
    /// instance in powers.
    /// </summary>
    public List<Powerup> powerPrefabs = new List<Powerup>();

    [HideInInspector]
    public List<Powerup> powers = new List<Powerup>();

    [HideInInspector]
    public Powerup powerTom;

    [HideInInspector]
    public Powerup activePower;

    public Transform discoFX;
    public Transform pickupSplashFX;
    ParticleEmitter pickupSplashEmit;
    ParticleSystem pickupSplashPS;

    /// <summary>
    /// Guards against restarting the dance while one is already running.
    /// </summary>
    private bool tomIsDancing;
    /// <summary>
    /// Seconds of dance left, counted down in SpawnUpdater.
    /// </summary>
    private float danceDuration;
    /// <summary>
    /// Pickup currently shown on a seat, always one of the powers entries; null when none is shown.
    /// </summary>
    private Powerup powerOnScreen;
    public List<ParticleSystem> discoLights = new List<ParticleSystem>();
    /// <summary>
    /// Seconds a spawned pickup stays before removal; pickupBlinkTime is the remaining time below
    /// which it starts blinking.
    /// </summary>
    private float pickupStayTime;
    private float pickupBlinkTime;

    /// <summary>
    /// Seconds until the next spawn attempt, redrawn from the level's min/max range each time it
    /// reaches zero.
    /// </summary>
    private float powerupSpawnInterval;
    public float PowerupSpawnInterval 
    {
        get 
        {
            return powerupSpawnInterval;
        }

        set 
        {
            powerupSpawnInterval = value;
        }
    }

    private float powerupSponChance;

    /// <summary>
    /// Seconds left on activePower.
    /// </summary>
    private float currentPowerUpTime;

    /// <summary>
    /// True from the moment a spawn is committed until the pickup is removed; it drives the stay
    /// countdown.
    /// </summary>
    private bool hasPowerPickup;
    /// <summary>
    /// Running totals of the powers' weights, e.g. weights 3, 5, 2 are stored as 3, 8, 10.
    /// </summary>
    private List<float> weights = new List<float>();
    private float chance;

    /// <summary>
    /// Seconds left for the on-screen pickup, reset on each spawn and on level initialization.
    /// </summary>
    private float stayCount;

    private bool isBlinking;

    /// <summary>
    /// When true, Update skips all per-frame work, freezing the spawn, power and dance timers.
    /// </summary>
    private bool pausedForScreen;

    /// <summary>
    /// Tutorial flags set by OnSetupTutorialInLevel.
    /// </summary>
    private bool isIntroduceInvisibilityPowerupLevel;
    private bool isIntroduceOdiePowerupLevel;
    /// <summary>
    /// Makes the fixed seat and index override apply only to the first tutorial spawn.
    /// </summary>
    private bool tutPowerupSpawned;

    /// <summary>
    /// Starts as the no-op Empty and gains SpawnUpdater only when gameplay starts, so nothing
    /// spawns or counts down before that.
    /// </summary>
    private Updater updater;

    /// <summary>
    /// Lift above the seat where a pickup is placed.
    /// </summary>
    private Vector3 _powerupOffset = Vector3.zero;

    /// <summary>
    /// Scratch list rebuilt on each spawn attempt.
    /// </summary>
    private List<Seat> freeSeats;
    /// <summary>
    /// Last value drawn by GetPowerupSponInterval; -1 until the first draw.
    /// </summary>
    private float _lastPowerupSpawnInterval = -1f;
    public float LastPowerupSpawnInterval {
        get {
            return _lastPowerupSpawnInterval;
        }
    }

    /// <summary>
    /// SetupPowers in Start reads the tutorial flag, so the tutorial setup is used only if
    /// setupTutorialInLevel is dispatched after this runs and before Start.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        levelWon.AddListener(OnLevelWon);
        levelFailed.AddListener(OnLevelFailed);
        reviveStart.AddListener(OnReviveStart);
        reviveSuccess.AddListener(OnReviveSuccess);
        reviveFailed.AddListener(OnReviveFailed);
        showEndScreen.AddListener(OnShowEndScreen);
        levelInitialized.AddListener(OnLevelInitialized);
        powerUpStarted.AddListener(OnPowerStarted);
        powerUpFinished.AddListener(OnPowerFinished);
        tomPowerupPicked.AddListener(OnTomPowerupPicked);
        tomRunStarted.AddListener(OnTomRunStart);
        tomDanceEnded.AddListener(OnTomDanceEnd);
        outroIn.AddListener(OnOutroIn);
        setupTutorialInLevel.AddListener(OnSetupTutorialInLevel);
    }

    protected override void Start()
    {
        base.Start();
		
		// Pickups sit 1.5 units above their seat.
		_powerupOffset = new Vector3 (0f, 1.5f, 0f);
		
        // Gives updater a target so Update can call it before gameplay starts.
        updater += Empty;
        freeSeats = new List<Seat>();
        // The splash ParticleSystem emits one particle per spawn.
        pickupSplashPS = pickupSplashFX.GetComponent<ParticleSystem>();
        gameplayStarted.AddListener(OnGameplayStarted);

        // Needs the injected models and the current Game.game level data to be ready at this
        // point.
        SetupPowers();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        levelWon.RemoveListener(OnLevelWon);
        levelFailed.RemoveListener(OnLevelFailed);
        reviveStart.RemoveListener(OnReviveStart);
        reviveSuccess.RemoveListener(OnReviveSuccess);
        reviveFailed.RemoveListener(OnReviveFailed);
        showEndScreen.RemoveListener(OnShowEndScreen);
        levelInitialized.RemoveListener(OnLevelInitialized);
        powerUpStarted.RemoveListener(OnPowerStarted);
        powerUpFinished.RemoveListener(OnPowerFinished);
        tomPowerupPicked.RemoveListener(OnTomPowerupPicked);
        tomRunStarted.RemoveListener(OnTomRunStart);
        tomDanceEnded.RemoveListener(OnTomDanceEnd);
        outroIn.RemoveListener(OnOutroIn);
        gameplayStarted.RemoveListener(OnGameplayStarted);
        setupTutorialInLevel.RemoveListener(OnSetupTutorialInLevel);

        // Stops a running Blinking repeat so it is not called after teardown.
        CancelInvoke("Blinking");
    }

    void SetupPowers()
    {
        // The TOM instance stays hidden; only its duration feeds the dance timer.
        powerTom = (Powerup)Instantiate(powerTomPrefab, new Vector3(0,0,0), Quaternion.identity);
        PowerupConfigData powerConfigData = powersConfigModel.GetConfig("TOM");
        powerTom.duration = 5;
        // Outside event mode, duration comes from the config array indexed by level id minus one,
        // e.g. level "3" reads durations[2]; event mode keeps the fixed 5.
        if(Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE)
        {
            powerTom.duration = powerConfigData.durations[ int.Parse(Game.game.level.id) - 1 ];            
        }
        powerTom.gameObject.SetActive(false);

        int outfitDuration = 0;

        // First interval drawn from the level range; the tutorial branch replaces it.
        powerupSpawnInterval = GetPowerupSponInterval();

        //timing setup

        if (isIntroduceInvisibilityPowerupLevel)
        {
            // Introducing tutorial: the pickup stays 10000 s, blinks only in its last 100 s, and
            // the first spawn comes after 3 s.
            pickupStayTime = 10000;
            pickupBlinkTime = 100;
            powerupSpawnInterval = 3;
            powerupSponChance = 100;
            stayCount = pickupStayTime;            
            
            // Only invisibility prefabs are instantiated, so index 0 is invisibility; its duration
            // is a fixed 12 s plus any outfit bonus.
            foreach (Powerup power in powerPrefabs)
            {
                if (power.powerType == PowerupConfigData.Type.INVISIBILITY)
                {
                    Powerup pow = Instantiate(power, new Vector3(0, 0, 0), Quaternion.identity) as Powerup;                    
                    pow.gameObject.SetActive(false);

                    if (Game.game.activeOutfit != null)
                    {
                        outfitDuration = outfitService.GetModedPowerDuration(PowerupConfigData.Type.INVISIBILITY);
                    }

                    pow.duration = 12 + outfitDuration;                     
                    powers.Add(pow);
                }
            }

            CreateWeightSubset();

            // Skips the normal unlock-based setup.
            return;
        }



        // Normal path: stay and blink times come from general parameters, and the spawn chance
        // comes from the level config.
        pickupStayTime = generalParameterConfig.GetFloat("pickupStayTime");
        pickupBlinkTime = generalParameterConfig.GetFloat("pickupBlinkTime");
        powerupSponChance = Game.game.levelData.config.powerupChance;
        stayCount = pickupStayTime;

        foreach (Powerup power in powerPrefabs)
        {
            // Turns the enum name into the item key, e.g. INVISIBILITY becomes "Invisibility",
            // which is then used for the unlock and item-group lookups.
            string powerName = UppercaseFirst(power.powerType.ToString().ToLower());


            DevDebug.Log("<color=aqua>" + powerName + " IS UNLOCKED : " + mapStateModel.ItemIsUnlocked(powerName) + "</color>");



            // Locked powers get no instance, so they can never spawn.
            if (mapStateModel.ItemIsUnlocked(powerName))
            {
                ItemGroupConfigData itemGroup = itemGroupConfigModel.GetConfig(powerName);
                int itemLevel = itemServices.GetLevelOfItem(itemGroup);

                float addedDurationLevel = 0f;
                // The upgrade bonus applies only at item level above 0; if several properties have
                // id "bonusDuration", the last one wins, parsed as a float.
                if (itemLevel > 0)
                {
                    ItemConfigData powerInUse = itemServices.GetInUsePower(itemGroup);

                    if (powerInUse != null)
                    {
                        foreach (GenericPropertyData prop in powerInUse.properties)
                        {
                            if (prop.id == "bonusDuration")
                            {
                                addedDurationLevel = float.Parse(prop.value);
                            }
                        }
                    }
                }
		
				Powerup pow = Instantiate(power, new Vector3(0,0,0), Quaternion.identity) as Powerup;                
                pow.gameObject.SetActive(false);

                powerConfigData = powersConfigModel.GetConfig(pow.powerType.ToString());


                // Reset because the variable is shared across loop iterations.
                outfitDuration = 0;

                if (Game.game.activeOutfit != null)
                {
                    outfitDuration = outfitService.GetModedPowerDuration(pow.powerType);
                }

                float basePowerDuration = 5;
                if (Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE)
                {
                    basePowerDuration = powerConfigData.durations[int.Parse(Game.game.level.id) - 1];
                }

                // Run time adds base, upgrade and outfit seconds, e.g. 6 + 2 + 1 = 9.
                pow.duration = basePowerDuration + addedDurationLevel + outfitDuration;


                // Spawn weight is a fixed 5 in event mode; otherwise it comes from config by level
                // index.
                pow.weight = 5;
                if (Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE)
                {
                    pow.weight = powerConfigData.weights[int.Parse(Game.game.level.id) - 1];
                }

                DevDebug.Log("<color=aqua>Power : " + powerConfigData.type + " with duration " + pow.duration +" sec </color>  weight: " + pow.weight);

				DevDebug.Log("<color=aqua>Power : " + powerConfigData.type + " base duration = " + basePowerDuration + " || power upgraded duration = " + addedDurationLevel + " || outfitDuration = " + outfitDuration + " sec </color>  weight: " + pow.weight);

				powers.Add(pow);
            }
        }

        CreateWeightSubset();
    }

    /// <summary>
    /// Each entry is the previous entry plus the current power's weight, in powers order; it only
    /// appends, so it is built once per setup.
    /// </summary>
    void CreateWeightSubset()
    {
        int powerCounter = 0;
        foreach (Powerup pow in powers)
        {
            if (powerCounter == 0)
            {
                weights.Add(pow.weight);
                
            }
            else
            {
                weights.Add(weights[powerCounter - 1] + pow.weight);
            }

            ++powerCounter;
        }
    }

	/// <summary>
	/// Reads activePower through the global Game.game.powerupManager, not this instance; true only
	/// while a POOKIE power runs.
	/// </summary>
	public bool isPookieActive()
	{
		return Game.game.powerupManager.activePower != null && Game.game.powerupManager.activePower.powerType == PowerupConfigData.Type.POOKIE;
	}

	/// <summary>
	/// Same lookup as isPookieActive, true only while a LASAGNA power runs.
	/// </summary>
	public bool isSuperActive()
	{
		return Game.game.powerupManager.activePower != null && Game.game.powerupManager.activePower.powerType == PowerupConfigData.Type.LASAGNA;
	}

    /// <summary>
    /// Removes any pickup left from the previous level, records where the disco effect rests for
    /// endDisco, resets the stay timer and unpauses.
    /// </summary>
    void OnLevelInitialized(LevelData lvlData)
    {
        if (powerOnScreen)
        {
            killPickupPower();
        }

        initialDiscoPosition = discoFX.position;

        stayCount = pickupStayTime;
        pausedForScreen = false;
    }

    /// <summary>
    /// Level end, revive start and the end screen freeze per-frame updates; revive success and
    /// level initialization unfreeze them.
    /// </summary>
    void OnLevelWon(bool massive)
    {
        pausedForScreen = true;
    }

    void OnLevelFailed(Game.LevelEndCause reasonForLevelEnd)
    {
        pausedForScreen = true;
    }

    void OnReviveStart(ModalPopupRevive.ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
    {
        pausedForScreen = true;
    }

    void OnReviveSuccess(int additionalTimeRevive)
    {
        pausedForScreen = false;
    }

    /// <summary>
    /// Revive failure leaves the pause flag unchanged.
    /// </summary>
    void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
    {
    }

    void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd)
    {
        pausedForScreen = true;
    }

    void OnEndScreenAnimationInFinished()
    {
    }

    /// <summary>
    /// Cancels first so the 0.1 s Blinking repeat cannot touch the pickup once it is cleared; then
    /// both sides of the seat link are cleared so the seat counts as free again.
    /// </summary>
    void killPickupPower()
    {
        CancelInvoke("Blinking");
        if (powerOnScreen)
        {
            hasPowerPickup = false;
            powerOnScreen.isBlinking = false;
            powerOnScreen.gameObject.SetActive(false);
            powerOnScreen.seat.hasPickup = false;
            powerOnScreen.seat.pickup = null;
            powerOnScreen.seat = null;
            powerOnScreen = null;
        }
    }

    /// <summary>
    /// A TOM pickup taken during the dance is ignored; otherwise it counts a used booster and
    /// dispatches run start, which sets up the timing.
    /// </summary>
    void OnTomPowerupPicked ()
    {
        if (!tomIsDancing)
        {
            Game.game.numberUsedBoosters++;
            
            tomRunStarted.Dispatch();
        }
    }

    void OnTomRunStart()
    {
        tomIsDancing = true;

        // Dance length is the TOM duration plus the outfit bonus, e.g. 5 + 2 = 7 s.
        int outfitDuration = outfitService.GetModedPowerDuration(PowerupConfigData.Type.TOM);

        danceDuration = powerTom.duration + outfitDuration;
        startDisco();
    }

    void OnTomDanceEnd()
    {
        tomIsDancing = false;
        endDisco();
    }

    /// <summary>
    /// A non-TOM power clears the on-screen pickup and its blinking; the TOM power leaves it in
    /// place. The timer starts at full duration.
    /// </summary>
    void OnPowerStarted(Powerup power)
    {
        activePower = power;
        if (activePower.powerType != PowerupConfigData.Type.TOM)
        {
            killPickupPower();
        }

        currentPowerUpTime = activePower.duration;

        soundManager.PlaySound(CustomSoundMapping.Map.PowerupTaken, SoundLayer.Main, false);

        DevDebug.Log("POWERUP DURATION =  " + currentPowerUpTime);
				
        // Each themed power swaps the music layer for a looping theme; TIMEFREEZE keeps the music
        // and plays its object's effect instead.
        switch (power.powerType)
        {
            case PowerupConfigData.Type.INVISIBILITY:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.MusicPowerupGhost, SoundLayer.Music, true);
                break;
            case PowerupConfigData.Type.ODIE:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.MusicPowerupOdie, SoundLayer.Music, true);
                break;
            case PowerupConfigData.Type.LASAGNA:
                soundManager.PlaySound(CustomSoundMapping.Map.PowerupSupercat, SoundLayer.Main, false);
                soundManager.StopSoundLayer(SoundLayer.Music);
                // The lasagna theme starts 0.5 s after the one-shot supercat sound.
                StartCoroutine(PlaySoundWithDelay(CustomSoundMapping.Map.MusicPowerupLasagna, SoundLayer.Music, true, 0.5f));
                break;
            case PowerupConfigData.Type.POOKIE:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.MusicPowerupPookie, SoundLayer.Music, true);
                break;
            case PowerupConfigData.Type.TIMEFREEZE:
                power.FxPlay();
                break;
        }
    }

    /// <summary>
    /// Coroutine that waits the given scaled-time seconds, then plays the sound.
    /// </summary>
    IEnumerator PlaySoundWithDelay(List<string> sndList, SoundLayer _layer, bool _loop, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        soundManager.PlaySound(sndList, _layer, _loop);
    }

    /// <summary>
    /// Clearing activePower lets SpawnUpdater spawn again; the four themed powers restore the
    /// looping game music, while TIMEFREEZE and TOM leave the music unchanged.
    /// </summary>
    void OnPowerFinished(Powerup power)
    {
        
		activePower = null;

        switch (power.powerType)
        {
            case PowerupConfigData.Type.INVISIBILITY:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
                break;
            case PowerupConfigData.Type.ODIE:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
                break;
            case PowerupConfigData.Type.LASAGNA:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
                break;
            case PowerupConfigData.Type.POOKIE:
                soundManager.StopSoundLayer(SoundLayer.Music);
                soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
                break;
        }
    }

    /// <summary>
    /// Sets flags read later by SetupPowers and SpawnUpdater; other tutorial types leave both flags
    /// false.
    /// </summary>
    void OnSetupTutorialInLevel(LevelConfigData levelData)
    {
        switch (levelData.tutorialType)
        {
            case TutorialLevel.TutorialLevelType.INTRODUCING_POWERUP:
                isIntroduceInvisibilityPowerupLevel = true;
                break;
            case TutorialLevel.TutorialLevelType.POWERUP_ODIE:
                isIntroduceOdiePowerupLevel = true;
                break;
        }
    }

    /// <summary>
    /// Called every 0.1 s by InvokeRepeating; flips each mesh renderer and the glitter object, so
    /// the pickup alternates between shown and hidden until killPickupPower cancels the repeat.
    /// </summary>
    void Blinking()
    {
        if (powerOnScreen.powerupMeshes.Count > 0)
        {
            for (int i = 0; i < powerOnScreen.powerupMeshes.Count; i++)
            {
                powerOnScreen.powerupMeshes[i].enabled = !powerOnScreen.powerupMeshes[i].enabled;
            }
        }

        powerOnScreen.glitter.gameObject.SetActive(!powerOnScreen.glitter.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// The level outro reuses the disco effect and plays the small win jingle on the main layer.
    /// </summary>
    void OnOutroIn()
    {
        startDisco();

        soundManager.StopSoundLayer(SoundLayer.Main);
        soundManager.PlaySound(CustomSoundMapping.Map.LevelWinSmall, SoundLayer.Main, false);
    }

    /// <summary>
    /// Moves the effect root to the origin and plays every light; endDisco stops them and returns
    /// the root to the position saved at level init.
    /// </summary>
    void startDisco()
    {
        foreach (ParticleSystem discoLight in discoLights)
        {            
            discoFX.transform.position = new Vector3(0,0,0);
            discoLight.Play();
        }
    }

    Vector3 initialDiscoPosition;

    void endDisco()
    {
        foreach (ParticleSystem discoLight in discoLights)
        {
            discoLight.Stop();
            discoFX.transform.position = initialDiscoPosition;
        }
    }

    /// <summary>
    /// Capitalizes only the first character and keeps the rest; null or empty input gives an empty
    /// string.
    /// </summary>
    string UppercaseFirst(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        char[] a = s.ToCharArray();
        a[0] = char.ToUpper(a[0]);
        return new string(a);
    }


    /// <summary>
    /// Draws uniformly between the level's min and max interval and clamps negative values to 0,
    /// e.g. min 5 and max 10 may give 7.3; the draw is also stored for LastPowerupSpawnInterval.
    /// </summary>
    float GetPowerupSponInterval() {
                        
        float chance = UnityEngine.Random.Range(Game.game.levelData.config.powerupIntervalMin, Game.game.levelData.config.powerupIntervalMax);

        if (chance < 0) {
            chance = 0;

           
        }
       _lastPowerupSpawnInterval = chance; 
            Debug.Log("<color=yellow>SPON CHANCE " + chance + "</color>");   
        return chance;
    }

    /// <summary>
    /// Ends the TOM dance at once; of the running powers only ODIE is finished, and the others keep
    /// their remaining time, which does not count down while Update is paused.
    /// </summary>
    public void ForcePowerupQuitOnReviveStart()
    {
        DevDebug.Log("<color=red>FORCED KILLING POWER</color>");

        if (tomIsDancing)
        {
            danceDuration = 0;
            tomDanceEnded.Dispatch();
        }

        if (activePower == null)
        {
            return;
        }

        if (activePower.powerType == PowerupConfigData.Type.ODIE)
        {
            currentPowerUpTime = 0;
            powerUpFinished.Dispatch(activePower);
        }
    }

    void Empty()
    {

    }

    private void SpawnUpdater()
    {
        // Counts down the active power each frame.
        if (activePower)
        {
            currentPowerUpTime -= Time.deltaTime;

            // In their last 2 seconds, these four types dispatch the blink signal on every frame;
            // ODIE does not.
            if (activePower.powerType == PowerupConfigData.Type.INVISIBILITY || activePower.powerType == PowerupConfigData.Type.LASAGNA || activePower.powerType == PowerupConfigData.Type.POOKIE || activePower.powerType == PowerupConfigData.Type.TIMEFREEZE)
            {
                if (currentPowerUpTime < 2.0f)
                {
                    powerupBlink.Dispatch(activePower);
                }
            }

            // At zero the finished signal fires and OnPowerFinished clears activePower; otherwise
            // listeners get the full and the remaining time.
            if (currentPowerUpTime <= 0)
            {
                powerUpFinished.Dispatch(activePower);
            }
            else
            {
                powerUpTimerUpdated.Dispatch(activePower.duration, currentPowerUpTime);
            }
        }

        // The spawn timer runs only when some power is available and the level's minimum interval
        // is non-zero.
        if (powers.Count > 0 && Game.game.level.powerupIntervalMin != 0 && Game.game.level.powerupIntervalMin != 0)
        {
            powerupSpawnInterval -= Time.deltaTime;

            if (powerupSpawnInterval <= 0)
            {
                // A new interval is drawn on every expiry, whether or not a spawn follows.
                powerupSpawnInterval = GetPowerupSponInterval();

                // Spawns only when nothing is on screen and no power is active.
                if (hasPowerPickup == false && activePower == null && powerOnScreen == null)
                {
                    hasPowerPickup = true;
                    freeSeats.Clear();
                    foreach (Seat seat in Game.game.allSeats)
                    {
                        // Candidate seats have no pickup and are not the hero's seat.
                        if (seat.pickup == null && seat != Game.game.hero.data.seat)
                        {
                            freeSeats.Add(seat);
                        }
                    }
                    // With no free seat, hasPowerPickup is cleared and no pickup is placed, so the
                    // stay timer below does not run.
                    if (freeSeats.Count < 1) {
                        hasPowerPickup = false;
                        return;
                    }
                    // The seat is picked uniformly from the free ones.
                    int seatRand = UnityEngine.Random.Range(0, freeSeats.Count);
                    Seat seatToSpawn = freeSeats[seatRand];
                    int powerRand = 0;

                    // Weighted pick: a value in [0, total] is matched to the range (previous
                    // total, own total]; with 3, 8, 10, a value of 6 picks index 1. A draw of
                    // exactly 0 matches no range, so index 0 stays.
                    float chance = UnityEngine.Random.Range(0, weights[weights.Count - 1]);

                    for (int n = 0; n < weights.Count; n++)
                    {
                        float firstHalf = n == 0 ? 0 : weights[n - 1];
                        float secondHalf = weights[n];

                        if (chance > firstHalf && chance <= secondHalf)
                        {
                            powerRand = n;
                        }
                    }

                    // The first tutorial spawn uses a fixed seat and index: seat 1 with index 0
                    // for invisibility, or seat 2 with index 1 for Odie.
                    if (isIntroduceInvisibilityPowerupLevel && tutPowerupSpawned == false)
                    {
                        seatToSpawn = Game.game.allSeats[1];
                        powerRand = 0;
                    }
                    if (isIntroduceOdiePowerupLevel && tutPowerupSpawned == false)
                    {
                        seatToSpawn = Game.game.allSeats[2];
                        powerRand = 1;
                    }
                    
                    powerOnScreen = powers[powerRand];
					// Placed above the seat, then z is forced to -0.1.
					powerOnScreen.transform.position = seatToSpawn.transform.position + _powerupOffset;
                    // The splash effect emits one particle at the pickup's spot.
                    pickupSplashFX.transform.position = powerOnScreen.transform.position;
                    pickupSplashFX.gameObject.SetActive(true);
                    powerOnScreen.glitter.gameObject.SetActive(true);
                    pickupSplashPS.Emit(1);
                    pickupSplashPS.startLifetime = pickupSplashPS.startLifetime;
                    Vector3 glitterPos = powerOnScreen.transform.position.GameZOffset() - new Vector3(0, 0, 2);
                    var tempPos = powerOnScreen.transform.position;
                    tempPos.z = -0.1f;
                    powerOnScreen.transform.position = tempPos;
                    // Linked both ways so the seat drops out of the free list and killPickupPower
                    // can undo the link.
                    powerOnScreen.seat = seatToSpawn;
                    powerOnScreen.seat.hasPickup = true;
                    seatToSpawn.pickup = powerOnScreen;
                    // Resets the blink state and shows every mesh, since a previous Blinking
                    // toggle may have left them hidden.
                    powerOnScreen.isBlinking = false;

                    if (powerOnScreen.powerupMeshes.Count > 0)
                    {
                        for (int i = 0; i < powerOnScreen.powerupMeshes.Count; i++)
                        {
                            powerOnScreen.powerupMeshes[i].enabled = true;
                        }
                    }

                    powerOnScreen.gameObject.SetActive(true);

                    // Spawn Powerup type stats
                    if (powerOnScreen != null)
                    {
                        // Report that the impression of a powerup was seen
                        if (Game.game.isReportedPowerupImpression == false && Array.IndexOf(Game.game.AnalyticAllowedLevelsPowerupImpression, Game.game.level.id) > -1)
                        {
                            LevelLoader.Loader.analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_" + "power_up_impression");
                            Game.game.isReportedPowerupImpression = true;
                        }

                        // Per-type spawn counters kept on Game.game.
                        switch (powerOnScreen.powerType)
                        {
                            case PowerupConfigData.Type.INVISIBILITY:
                                Game.game.invisibilitySpawn = Game.game.invisibilitySpawn + 1;
                                break;

                            case PowerupConfigData.Type.ODIE:
                                Game.game.odieSpawn = Game.game.odieSpawn + 1;
                                break;

                            case PowerupConfigData.Type.POOKIE:
                                Game.game.pookieSpawn = Game.game.pookieSpawn + 1;
                                break;

                            case PowerupConfigData.Type.TIMEFREEZE:
                                Game.game.timefreezeSpawn = Game.game.timefreezeSpawn + 1;
                                break;

                            case PowerupConfigData.Type.LASAGNA:
                                Game.game.lasagnaSpawn = Game.game.lasagnaSpawn + 1;
                                break;

                            default:
                                Debug.LogError("Spawned powerup doesn't have proper type! powerType: " + powerOnScreen.powerType);
                                break;
                        }
                    }

                    // Tutorial signals fire for the matching type; setting tutPowerupSpawned ends
                    // the fixed-seat override.
                    if (isIntroduceInvisibilityPowerupLevel && powerOnScreen.powerType == PowerupConfigData.Type.INVISIBILITY)
                    {
                        tutorialIntroducingPowerupSpawned.Dispatch(powerOnScreen);
                        if (tutPowerupSpawned == false)
                        {
                            tutPowerupSpawned = true;
                        }
                    }
                    else if (isIntroduceOdiePowerupLevel && powerOnScreen.powerType == PowerupConfigData.Type.ODIE)
                    {
                        tutorialOdiePowerupSpawned.Dispatch(powerOnScreen);
                        if (tutPowerupSpawned == false)
                        {
                            tutPowerupSpawned = true;
                        }
                    }

                    // The stay timer restarts for the new pickup.
                    stayCount = pickupStayTime;

                    soundManager.PlaySound(CustomSoundMapping.Map.PowerupSpawn, SoundLayer.Main, false);
                }
                else if (hasPowerPickup == false && activePower != null && powerOnScreen == null && activePower.powerType == PowerupConfigData.Type.TIMEFREEZE)
                {
                    // While TIMEFREEZE runs, an expired interval with nothing on screen adds a
                    // full duration instead of spawning, e.g. 4 s left plus 7 gives 11.
                    currentPowerUpTime += activePower.duration;

                    soundManager.PlaySound(CustomSoundMapping.Map.PowerupTaken, SoundLayer.Main, false);
                    Debug.LogError("LOOOOOG: added to timefreeze duration X");
                }
            }               
        }

        // Dance progress is 1 minus remaining over the TOM duration, e.g. 5 s total with 2 s left
        // gives 0.6.
        if (tomIsDancing)
        {
            danceDuration -= Time.deltaTime;

            if (danceDuration <= 0)
            {
                tomDanceEnded.Dispatch();
            }
            else
            {
                float progress = 1 - danceDuration / powerTom.duration;
                tomDanceUpdate.Dispatch(progress);
            }
        }

        // Blinking starts once the stay time drops below pickupBlinkTime; isBlinking makes
        // InvokeRepeating start only once. At zero the pickup is removed.
        if (hasPowerPickup)
        {
            stayCount -= Time.deltaTime;

            if (stayCount < pickupBlinkTime && powerOnScreen.isBlinking == false)
            {

                powerOnScreen.isBlinking = true;
                InvokeRepeating("Blinking", 0.1f, 0.1f);
            }

            if (stayCount <= 0)
            {
                killPickupPower();
            }
        }
    }

    /// <summary>
    /// While paused nothing runs, including the power and dance timers.
    /// </summary>
    void Update() 
    {
        if (pausedForScreen)
            return;

        updater();
    }

    private void OnGameplayStarted()
    {
        // Removing before adding keeps a single subscription if gameplayStarted fires more than
        // once.
        updater -= this.SpawnUpdater;
        updater += this.SpawnUpdater;
      
    }
}
