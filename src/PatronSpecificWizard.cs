/*
 * Makes a patron vanish and reappear for random durations. After each reappearance a short window
 * opens during which allowedChangingFullPoints returns true. Update advances the timer and runs
 * the chain, where VisibleUpdater or InvisibleUpdater decides when to flip. Visible time only
 * counts while the patron is not being fed, and vanishing stops any feeding. The window is timed
 * by IncreaseTimerAllowedChangingPoints, an extra handler on the same chain that FeedingUpdate
 * removes and EndFeeding restores, so its 3 seconds count only unfed time.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatronSpecificWizard : IPatronSpecific
{
    public enum WizardState
    {
        VISIBLE,
        INVISIBLE,
    }

    delegate void Updater();

    Patron patron;
    WizardState wizardState;

    float timer;

    Updater updater;
    Updater updaterActiveOnLevelEnd;

    float invisibleDuration;
    float visibleDuration;

    /// <summary>
    /// State for the reappearance window: the flag, its elapsed seconds, and whether its timer is
    /// paused by feeding.
    /// </summary>
    bool allowedChangingPoints = false;
    float timerAllowedChangingPoints = 0;
    bool isStoppedTimerAllowedChangingPoints = false;

    Dictionary<WizardState, Updater> stateUpdaters = new Dictionary<WizardState, Updater>();

    public PatronSpecificWizard(Patron patron)
    {
        this.patron = patron;
        updater += Empty;
        wizardState = WizardState.VISIBLE;

        RandomizeDurations();
        ResetTimer();
    }

    public void Empty()
    {

    }

    public void Update()
    {
        IncreaseTimer();
        updater();
    }

    private void IncreaseTimer()
    {
        // Invisible time always counts; visible time pauses while feeding.
        if (wizardState == WizardState.INVISIBLE || ((wizardState == WizardState.VISIBLE) && !patron.isFeeding()))
        {
            timer += Time.deltaTime;
        }
    }

    private void ResetTimer()
    {
        timer = 0;
        RandomizeDurations();
    }

    private void RandomizeDurations()
    {
        invisibleDuration = UnityEngine.Random.Range(patron.config.timeSpentInvisible.min, patron.config.timeSpentInvisible.max);
        visibleDuration = UnityEngine.Random.Range(patron.config.timeSpentInClass.min, patron.config.timeSpentInClass.max);
    }

    public void VisibleUpdater()
    {
        if (timer >= visibleDuration)
        {
            ResetTimer();
            wizardState = WizardState.INVISIBLE;
            if (patron.isBlocking())
            {
                patron.SetVisibility(true);
            }
            patron.SetPatronEmoticonVisibility(false);

            ToggleUpdater(new Updater(InvisibleUpdater));
            if (patron.isFeeding())
            {
                Game.game.hero.StopFeeding(false);
            }

            // The puff is placed at the visual's position before the visual is deactivated.
            playPuffFX();

            patron.visual.gameObject.SetActive(false);

            // Vanishing cancels any open window and clears its pause flag and elapsed time.
            updater -= IncreaseTimerAllowedChangingPoints;
            isStoppedTimerAllowedChangingPoints = false;
            timerAllowedChangingPoints = 0;
        }
    }

    public void InvisibleUpdater()
    {
        if (timer >= invisibleDuration)
        {
            ResetTimer();
            wizardState = WizardState.VISIBLE;
            if (patron.isBlocking())
            {
                patron.SetVisibility(false);
            }

            ToggleUpdater(new Updater(VisibleUpdater));
            playPuffFX();

            patron.PlaySpecificPatronSound(CustomSoundMapping.Map.WizardVanish, false);

            patron.visual.gameObject.SetActive(true);

            // Opens the window; removing before adding keeps the handler from being on the chain
            // twice.
            allowedChangingPoints = true;
            updater -= IncreaseTimerAllowedChangingPoints;
            updater += IncreaseTimerAllowedChangingPoints;
        }
    }

    private void IncreaseTimerAllowedChangingPoints()
    {
        timerAllowedChangingPoints += Time.deltaTime;
        // After 3 s of counted time the window closes and the handler takes itself off the chain.
        if (timerAllowedChangingPoints >= 3)
        {
            allowedChangingPoints = false;
            timerAllowedChangingPoints = 0;
            updater -= IncreaseTimerAllowedChangingPoints;
        }
    }

    public bool OverrideArrival()
    {
        return false;
    }

    public bool CanFeed()
    {
        return wizardState == WizardState.VISIBLE;
    }

    public void FeedingUpdate()
    {
        // Pauses a running window once when feeding begins; the flag stops repeated removal on
        // later calls.
        if (!isStoppedTimerAllowedChangingPoints && timerAllowedChangingPoints > 0 && timerAllowedChangingPoints < 3.1f)
        {
            updater -= IncreaseTimerAllowedChangingPoints;
            isStoppedTimerAllowedChangingPoints = true;
        }
    }

    public void EndFeeding(bool feedCycleFinished)
    {
        // Resumes a paused window from its elapsed time: paused at 1.2 s, it stays open for
        // another 1.8 s once feeding ends.
        if (isStoppedTimerAllowedChangingPoints && timerAllowedChangingPoints > 0 && timerAllowedChangingPoints < 3)
        {
            updater -= IncreaseTimerAllowedChangingPoints;
            updater += IncreaseTimerAllowedChangingPoints;
            isStoppedTimerAllowedChangingPoints = false;
        }
    }

    private void ToggleUpdater(Updater newUpdater)
    {
        // Swaps the state handler; the window handler is not among those removed, so it survives
        // the swap.
        updater -= Empty;
        updater -= VisibleUpdater;
        updater -= InvisibleUpdater;
        updater += newUpdater;
    }

    void playPuffFX()
    {
        // Moves the effect to the visual, then toggles it off and on so that it plays again.
        patron.dissapearFX.position = patron.visual.transform.position;
        patron.dissapearFX.gameObject.SetActive(false);
        patron.dissapearFX.gameObject.SetActive(true);
    }

    public void OnGameplayStarted()
    {
        ToggleUpdater(new Updater(VisibleUpdater));
    }

    public void OnLevelEnded()
    {
        updaterActiveOnLevelEnd = updater;
        ToggleUpdater(new Updater(Empty));
    }

    public void OnReviveSuccess()
    {
        ToggleUpdater(updaterActiveOnLevelEnd);
    }

    public bool allowedChangingFullPoints()
    {
        return allowedChangingPoints;
    }
}
