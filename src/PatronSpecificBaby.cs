/*
 * Drives a baby patron that cycles DEFAULT, ANNOUNCING, CRYING and back to DEFAULT on a countdown
 * timer. Update invokes the updater chain, and each state handler calls TimerUpdate, which
 * subtracts frame time and reports when the timer drops below zero. The transition method then
 * swaps the handler through SwitchState and sets the next countdown. The wait before announcing is
 * drawn at random from config.timeToSignal, the announcement lasts config.signalDuration, and
 * crying lasts cryingDuration. OverrideArrival during the announcement and a successful revive
 * both calm the baby early.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatronSpecificBaby : IPatronSpecific
{
    public enum BabyState
    {
        DEFAULT,
        ANNOUNCING,
        CRYING,
    }

    delegate void Updater();

    Patron patron;

    Dictionary<BabyState, Updater> stateUpdaters = new Dictionary<BabyState, Updater>();

    BabyState babyState;
    float timer;

    Updater updater;

    public PatronSpecificBaby(Patron patron)
    {

        this.patron = patron;
        // Starts idle; OnGameplayStarted swaps Empty for DefaultUpdater.
        updater += Empty;
        babyState = BabyState.DEFAULT;
        stateUpdaters[BabyState.DEFAULT] = new Updater(DefaultUpdater);
        stateUpdaters[BabyState.ANNOUNCING] = new Updater(UpdateAnnouncing);
        stateUpdaters[BabyState.CRYING] = new Updater(UpdateCrying);
        // First countdown before the signal, drawn from the configured range.
        timer = UnityEngine.Random.Range(patron.config.timeToSignal.min, patron.config.timeToSignal.max);

    }

    /// <summary>
    /// Crying length in seconds, shared by every baby instance.
    /// </summary>
    static float cryingDuration = 3;

    public void Update()
    {
        updater();
    }

    public bool TimerUpdate()
    {
        // In the last quarter of the announcement the crying effect is hidden: with signalDuration
        // 4 it goes off once the timer is at or below 1.
        if (babyState == BabyState.ANNOUNCING && patron.cryingFX != null && patron.cryingFX.gameObject.activeSelf && timer <= patron.config.signalDuration / 4)
        {
            patron.cryingFX.gameObject.SetActive(false);
        }
        timer -= UnityEngine.Time.deltaTime;
        // True once the countdown passes below zero, for example 0.01 left minus a 0.02 frame.
        return timer < 0;
    }

    /// <summary>
    /// Clears the idle handlers, Empty and DefaultUpdater, before adding the new one.
    /// </summary>
    private void ToggleUpdater(Updater newUpdater)
    {
        updater -= Empty;
        updater -= DefaultUpdater;
        updater += newUpdater;
    }


    public void Empty()
    {
    }

    public void DefaultUpdater()
    {
        bool newState = TimerUpdate();
        if (newState)
        {
            AnnounceCrying();
        }
    }

    public void AnnounceCrying()
    {
        SwitchState(BabyState.ANNOUNCING);
        patron.animator.SetTrigger("announce");
        if (patron.faceController != null)
        {
            patron.faceController.Angry();
        }
        if (patron.cryingFX != null)
        {
            patron.cryingFX.gameObject.SetActive(true);
        }
        // The announcement lasts signalDuration, which the following TimerUpdate calls count down.
        timer = patron.config.signalDuration;

        patron.PlaySpecificPatronSound(CustomSoundMapping.Map.BabyCrySignal, false);
    }


    public void UpdateAnnouncing()
    {
        bool newState = TimerUpdate();
        if (newState)
        {
            StartCrying();
        }
    }

    public void StartCrying()
    {
        SwitchState(BabyState.CRYING);
        patron.animator.SetTrigger("cry");
        if (patron.cryingFX != null)
        {
            patron.cryingFX.gameObject.SetActive(true);
        }


        if (patron.faceController != null)
        {
            patron.faceController.Angry();
        }
        // Crying runs for cryingDuration; the cry sound started below is stopped in CalmDown.
        timer = cryingDuration;
        // Listeners on alertWatcher are told that this patron has started crying.
        patron.alertWatcher.Dispatch(patron);

        patron.PlaySpecificPatronSound(CustomSoundMapping.Map.BabyCry, true);

    }

    public void UpdateCrying()
    {
        bool newState = TimerUpdate();
        if (newState)
        {
            // The effect is hidden here because CalmDown itself does not touch it.
            if (patron.cryingFX != null)
            {
                patron.cryingFX.gameObject.SetActive(false);
            }
            CalmDown();
        }
    }

    public void CalmDown()
    {
        SwitchState(BabyState.DEFAULT);
        patron.animator.SetTrigger("calm");
        // Re-arms the wait before the next announcement.
        timer = UnityEngine.Random.Range(patron.config.timeToSignal.min, patron.config.timeToSignal.max);

        patron.StopSpecificPatronSound(CustomSoundMapping.Map.BabyCry);
    }

    public void SwitchState(BabyState newState)
    {
        // Guards the removal when the chain is null; += onto null simply creates a new chain.
        if (updater != null)
        {
            updater -= stateUpdaters[babyState];
        }

        babyState = newState;
        updater += stateUpdaters[newState];

    }

    public bool OverrideArrival()
    {
        // Interrupting the announcement calms the baby and reports achievement data; both paths
        // return false, so arrival is never overridden.
        if (babyState == BabyState.ANNOUNCING)
        {
            CalmDown();
            if (patron.cryingFX != null)
            {
                patron.cryingFX.gameObject.SetActive(false);
            }
            patron.ReportAchievementsData();
            return false;
        }
        return false;
    }

    public bool CanFeed()
    {
        return true;
    }

    public void FeedingUpdate()
    {
        // Each call draws a fresh wait from timeToSignal, pushing back the next announcement for
        // as long as feeding continues.
        timer = UnityEngine.Random.Range(patron.config.timeToSignal.min, patron.config.timeToSignal.max);

    }

    public void EndFeeding(bool feedCycleFinished)
    {

    }

    public void OnGameplayStarted()
    {
        ToggleUpdater(new Updater(DefaultUpdater));
    }

    public void OnLevelEnded()
    {
        ToggleUpdater(new Updater(Empty));
    }

    public void OnReviveSuccess()
    {
        // A baby caught announcing or crying is reset, with its effect and cry sound stopped,
        // before the idle handler is reinstalled.
        if (babyState != BabyState.DEFAULT)
        {
            CalmDown();
            if (patron.cryingFX != null)
            {
                patron.cryingFX.gameObject.SetActive(false);
            }
            patron.StopSpecificPatronSound(CustomSoundMapping.Map.BabyCry);
        }
        ToggleUpdater(new Updater(DefaultUpdater));
    }

    public bool allowedChangingFullPoints()
    {
        return true;
    }
}
