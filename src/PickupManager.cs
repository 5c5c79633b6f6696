/*
 * Spawns mystery-box pickups on random free seats at a fixed interval while play is running. Start
 * subscribes to level and revive signals, reads timing from the injected config, and finds the
 * object pools on this object by poolType. Update counts mistBoxSponCounter down, and each time it
 * passes zero it rolls a drop chance and then a premium weight before calling SponMysteryBox. Win,
 * fail, revive start and the end screen set pausedForScreen, which freezes the countdown; revive
 * success and level initialization clear it.
 */
using TabTale;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PickupManager : GameView
{
    /// <summary>
    /// Injected config models and signals; Start adds listeners to eight of these signals and
    /// OnDestroy removes the same eight.
    /// </summary>
    [Inject] public GeneralParameterConfigModel generalParameterConfig { get; set; }
    [Inject] public LevelConfigModel levelConfigModel { get; set; }
    [Inject] public PowerupConfigModel powersConfigModel { get; set; }
    [Inject] public FeedingEnded feedingEnd { get; set; }
    [Inject] public LevelRestart levelRestart { get; set; }
    [Inject] public LevelInitialized levelInitialized { get; set; }
    [Inject] public LevelRetry levelRetry { get; set; }
    [Inject] public LevelWon levelWon { get; set; }
    [Inject] public LevelFailed levelFailed { get; set; }
    [Inject] public ReviveStart reviveStart { get; set; }
    [Inject] public ReviveSuccess reviveSuccess { get; set; }
    [Inject] public ReviveFailed reviveFailed { get; set; }
    [Inject] public ShowEndScreen showEndScreen { get; set; }

    float pickupStayTime;
    float pickupBlinkTime;
    /// <summary>
    /// Seconds left until the next spawn roll.
    /// </summary>
    float mistBoxSponCounter = 0;

    ObjectPooler mysteryBoxPool;
    ObjectPooler mysteryBoxPremiumPool;

    ObjectPooler currencyPool;

    List<Seat> freeSeats;

    /// <summary>
    /// Default kept if reading the level's powerupChance throws.
    /// </summary>
    float sponChance = 30f;
    float mistBoxSponInterval = 15f;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        levelWon.AddListener(OnLevelWon);
        levelFailed.AddListener(OnLevelFailed);
        reviveStart.AddListener(OnReviveStart);
        reviveSuccess.AddListener(OnReviveSuccess);
        reviveFailed.AddListener(OnReviveFailed);
        showEndScreen.AddListener(OnShowEndScreen);
        levelInitialized.AddListener(OnLevelInitialized);
        feedingEnd.AddListener(OnFeedEnded);

        //config
        pickupStayTime = generalParameterConfig.GetFloat("pickupStayTime");
        pickupBlinkTime = generalParameterConfig.GetFloat("pickupBlinkTime");
        mistBoxSponInterval = generalParameterConfig.GetFloat("mysteryBoxSponInterval");

        // Any exception while reading the level config is logged, and sponChance keeps its
        // default.
        try
        {
            sponChance = Game.game.levelData.config.powerupChance;
        }
        catch (System.Exception)
        {
            Debug.LogError("CONFIG PROBLEM");
        }

        freeSeats = new List<Seat>();
        // Pools are matched by poolType: a pool of any other type is ignored, and a type with no
        // matching pool leaves its field null.
        var pools = transform.GetComponents<ObjectPooler>();
        foreach (var pool in pools)
        {
            if (pool.poolType == "mystery")
            {
                mysteryBoxPool = pool;
            }
            else if (pool.poolType == "currency")
            {
                currencyPool = pool;
            }
            else if (pool.poolType == "mysteryPremium")
            {
                mysteryBoxPremiumPool = pool;
            }
        }
        // The first roll comes one full interval after Start.
        mistBoxSponCounter = mistBoxSponInterval;
    }

    /// <summary>
    /// True while an end, fail or revive screen is up; Update then returns at once.
    /// </summary>
    bool pausedForScreen = false;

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
        feedingEnd.RemoveListener(OnFeedEnded);
    }

    private void OnLevelInitialized(LevelData lvlData)
    {
        // A new level restarts the countdown from a full interval.
        mistBoxSponCounter = mistBoxSponInterval;
        pausedForScreen = false;
    }

    private void OnLevelWon(bool massive)
    {
        pausedForScreen = true;
    }

    private void OnLevelFailed(Game.LevelEndCause reasonForLevelEnd)
    {
        pausedForScreen = true;
    }

    private void OnReviveStart(ModalPopupRevive.ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
    {
        pausedForScreen = true;
    }

    private void OnReviveSuccess(int additionalTimeRevive)
    {
        pausedForScreen = false;
    }

    private void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
    {

    }

    private void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd)
    {
        pausedForScreen = true;
    }

    private void OnFeedEnded(Patron patron, bool isDone)
    {
        if (!isDone)
        {
            return;
        }
    }

    void SponMysteryBox(bool isPremium)
    {
        Debug.LogError("TRY SPON");

        // Candidate seats have no pickup and are not the hero's seat; a patron sitting there does
        // not exclude it.
        freeSeats.Clear();
        foreach (Seat s in Game.game.allSeats)
        {
            if (s.pickup == null && s != Game.game.hero.data.seat)
            {
                freeSeats.Add(s);
            }
        }

        // With no free seat nothing spawns, and since the counter was already reset, the next
        // chance is one interval away.
        if (freeSeats.Count < 1)
        {
            return;
        }
        int randomNumber = UnityEngine.Random.Range(0, freeSeats.Count);
        Seat seat = freeSeats[randomNumber];

        GameObject newPickupObj;
        if (isPremium)
        {
            newPickupObj = mysteryBoxPremiumPool.GetPooledObject();
        }
        else
        {

            newPickupObj = mysteryBoxPool.GetPooledObject();
        }

        // An empty pool also skips this spawn.
        if (newPickupObj == null)
        {
            return;
        }
        Vector3 betterOffsetToZOne = new Vector3(0, 0, 2);
        // Placed 4 units below the seat and 2 units lower on z: a seat at (0, 5, 10) gives (0, 1,
        // 8).
        newPickupObj.transform.position = seat.transform.position + new Vector3(0, -4, 0) - betterOffsetToZOne;

        newPickupObj.transform.rotation = transform.rotation;

        newPickupObj.gameObject.SetActive(true);

        // The pooled prefab must carry PickupPoolObject; its type records which pool it came from.
        PickupPoolObject pickupPoolObject = newPickupObj.transform.GetComponent<PickupPoolObject>();

        pickupPoolObject.pickupType = isPremium ? "mysteryPremium" : "mystery";

        // Both links are set so that the pickup can clear the seat when it expires.
        seat.pickup = pickupPoolObject;
        pickupPoolObject.seat = seat;
    }

    void Update()
    {
        // Paused screens freeze the countdown rather than reset it.
        if (pausedForScreen)
        {
            return;
        }

        mistBoxSponCounter -= Time.deltaTime;

        if (mistBoxSponCounter < 0)
        {
            mistBoxSponCounter = mistBoxSponInterval;

            // Integer Random.Range excludes 100, so a drop chance of 40 spawns on 40 of 100 rolls;
            // with a premium weight of 25, one spawn in four is premium, or 10% of intervals
            // overall.
            var randomNumber = UnityEngine.Random.Range(0, 100);
            if (randomNumber < generalParameterConfig.GetInt("mysteryBoxDropChance"))
            {
                var randomNumberPremium = UnityEngine.Random.Range(0, 100);
                if (randomNumberPremium < generalParameterConfig.GetInt("mysteryBoxPremiumWeight"))
                {
                    SponMysteryBox(true);
                }
                else
                {
                    SponMysteryBox(false);
                }
            }
        }
    }
}
