/*
 * Makes a patron alternate between awake and asleep for random durations. Update advances the
 * shared timer and then runs the chain, whose state handler compares the timer with the current
 * duration and flips the state. Awake time only counts while the patron is not being fed, so
 * feeding postpones sleep, and falling asleep stops any feeding in progress. Both durations are
 * drawn again from config whenever the timer resets.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatronSpecificSleeper : IPatronSpecific
{
    public enum SleeperState
    {
        AWAKE,
        SLEEPING,
    }

    delegate void Updater();

    Patron patron;
    public SleeperState sleeperState;

    float timer;

    Updater updater;
    Updater updaterActiveOnLevelEnd;

    float sleepingDuration;
    float awakeDuration;

    Dictionary<SleeperState, Updater> stateUpdaters = new Dictionary<SleeperState, Updater>();

    public PatronSpecificSleeper(Patron patron)
    {
        this.patron = patron;
        updater += Empty;
        sleeperState = SleeperState.AWAKE;

        RandomizeDurations();
        ResetTimer();
    }

    void Empty()
    {
    }

    public void Update()
    {
        IncreaseTimer();
        updater();
    }

    private void IncreaseTimer()
    {
        // Asleep time always counts; awake time pauses while feeding.
        if (sleeperState == SleeperState.SLEEPING || ((sleeperState == SleeperState.AWAKE) && !patron.isFeeding()))
        {
            timer += Time.deltaTime;
        }
    }

    private void ResetTimer()
    {
        timer = 0;
        // Every reset draws both durations again, so each nap and each waking spell gets a new
        // length.
        RandomizeDurations();
    }

    private void RandomizeDurations()
    {
        sleepingDuration = UnityEngine.Random.Range(patron.config.timeSpentAsleep.min, patron.config.timeSpentAsleep.max);
        awakeDuration = UnityEngine.Random.Range(patron.config.timeSpentAwake.min, patron.config.timeSpentAwake.max);
    }

    public void AwakeUpdater()
    {
        // With an awakeDuration of 5, the patron falls asleep after five seconds of unfed awake
        // time.
        if (timer >= awakeDuration)
        {
            ResetTimer();
            sleeperState = SleeperState.SLEEPING;
            patron.BlockIcon.gameObject.SetActive(true);
            patron.animator.SetTrigger("sleep");
            patron.SetDryerOnHead(true);
            ToggleUpdater(new Updater(SleepingUpdater));

            // A feed that is running when sleep begins is stopped with StopFeeding(false).
            if (patron.isFeeding())
            {
                Game.game.hero.StopFeeding(false);
            }
        }
    }

    public void SleepingUpdater()
    {
        if (timer >= sleepingDuration)
        {
            ResetTimer();
            patron.BlockIcon.gameObject.SetActive(false);
            patron.animator.SetTrigger("awaken");
            patron.SetDryerOnHead(false);
            sleeperState = SleeperState.AWAKE;
            ToggleUpdater(new Updater(AwakeUpdater));
        }
    }

    public bool OverrideArrival()
    {
        return false;
    }

    public bool CanFeed()
    {
        // Feeding is refused while asleep.
        return sleeperState == SleeperState.AWAKE;
    }

    public void FeedingUpdate()
    {

    }

    public void EndFeeding(bool feedCycleFinished)
    {

    }

    private void ToggleUpdater(Updater newUpdater)
    {
        updater -= Empty;
        updater -= AwakeUpdater;
        updater -= SleepingUpdater;
        updater += newUpdater;
    }
    public void OnGameplayStarted()
    {
        ToggleUpdater(new Updater(AwakeUpdater));
    }

    public void OnLevelEnded()
    {
        // Saves the active chain so that a revive resumes the same phase.
        updaterActiveOnLevelEnd = updater;
        ToggleUpdater(new Updater(Empty));
    }

    public void OnReviveSuccess()
    {
        ToggleUpdater(updaterActiveOnLevelEnd);
    }

    public bool allowedChangingFullPoints()
    {
        return true;
    }
}
