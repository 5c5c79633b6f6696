/*
 * Drives a patron that moves to another empty seat after each completed feeding. All behaviour
 * runs through one Updater delegate chain called from Update. The constructor leaves only Empty on
 * it, OnGameplayStarted installs DefaultUpdater, and SwitchState swaps state handlers looked up in
 * stateUpdaters. A teleport goes DEFAULT, then TELEPORTING_OUT (hide halfway, then change seats),
 * then TELEPORTING_IN (show halfway), then DEFAULT again. Each phase is timed on the shared timer
 * against the teleport particle system's duration. OnLevelEnded parks the current chain and
 * OnReviveSuccess puts it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PatronSpecificAlien : IPatronSpecific
{
    public enum AlienState
    {
        DEFAULT,
        TELEPORTING_OUT,
        TELEPORTING_IN,
    }

    delegate void Updater();

    private Patron patron;

    /// <summary>
    /// Maps each state to its per-frame handler; SwitchState needs an entry for every enum value or
    /// the dictionary lookup throws.
    /// </summary>
    Dictionary<AlienState, Updater> stateUpdaters = new Dictionary<AlienState, Updater>();
    Updater updater;
    /// <summary>
    /// Chain saved by OnLevelEnded so OnReviveSuccess can restore whichever phase was running.
    /// </summary>
    Updater updaterActiveOnLevelEnd;

    AlienState alienState;

    float teleportOutTime;
    float hidePatronTime;
    float showPatronTime;
    float teleportInTime;
    ParticleSystem teleportParticleSystem;

    /// <summary>
    /// Seconds spent in the current state; counts up and is reset at each phase change.
    /// </summary>
    float timer;

    public PatronSpecificAlien(Patron patron)
    {
        this.patron = patron;

        alienState = AlienState.DEFAULT;

        stateUpdaters[AlienState.DEFAULT] = new Updater(DefaultUpdater);
        stateUpdaters[AlienState.TELEPORTING_IN] = new Updater(TeleportingInUpdater);
        stateUpdaters[AlienState.TELEPORTING_OUT] = new Updater(TeleportingOutUpdater);

        teleportParticleSystem = patron.teleportFX.GetComponent<ParticleSystem>();
        // Both phases last one particle duration and flip visibility at its midpoint: a 2 s effect
        // hides the patron at 1 s and moves it at 2 s.
        teleportOutTime = teleportParticleSystem.duration;
        hidePatronTime = teleportOutTime / 2;
        teleportInTime = teleportParticleSystem.duration;
        showPatronTime = teleportInTime / 2;

        // Nothing runs until OnGameplayStarted replaces Empty.
        updater = new Updater(Empty);
    }

    public void Update()
    {
        updater();
    }

    public void Empty()
    {

    }

    /// <summary>
    /// Removes every handler this class puts on the chain before adding the new one; delegate
    /// removal matches target and method, so newly created instances still come off.
    /// </summary>
    private void ToggleUpdater(Updater newUpdater)
    {
        updater -= Empty;
        updater -= DefaultUpdater;
        updater -= TeleportingInUpdater;
        updater -= TeleportingOutUpdater;

        updater += newUpdater;
    }

    public void DefaultUpdater()
    {
        IncreaseTimer();
    }

    private void IncreaseTimer()
    {
        timer += Time.deltaTime;
    }

    public void ResetTimer()
    {
        timer = 0;
    }

    public void StartTeleporting()
    {
        // Releases the hero and restarts the effect first; the timer is reset after SwitchState so
        // the out-phase is measured from zero.
        Game.game.hero.LeavePatron();
        playTeleportFX();
        SwitchState(AlienState.TELEPORTING_OUT);
        ResetTimer();
    }

    public void TeleportingOutUpdater()
    {
        IncreaseTimer();

        // The first frame past the midpoint hides the visual; after that this branch fails, so
        // later frames reach the seat move once the full duration has passed.
        if (timer > hidePatronTime && patron.visual.gameObject.activeSelf)
        {
            patron.visual.gameObject.SetActive(false);
        }
        else if (timer > teleportOutTime)
        {
            Seat oldSeat;

            oldSeat = patron.seat;
            Seat newSeat = oldSeat;
            // Retries until the pick differs from the current seat; PickEmptySeat only returns
            // seats whose patron is null.
            while (newSeat == oldSeat)
            {
                newSeat = PickEmptySeat();

                // With no free seat the state stays TELEPORTING_OUT and the timer keeps running,
                // so the move is retried on every frame.
                if (newSeat == null)
                {
                    Debug.LogError("LEVEL DESIGN ERROR: No free seats for alien to teleport to!");
                    return;
                }
            }
            patron.seat = newSeat;

            // Seat links are updated on both sides before the transform is moved.
            oldSeat.patron = null;
            patron.seat.patron = patron;
            Vector3 seatPosition;
            seatPosition = patron.seat.transform.position;
            patron.transform.position = seatPosition;

            Vector3 newPosition;
            // Visual depth follows seat height: a seat at y = 2 puts the visual at z = 11.
            newPosition = new Vector3(seatPosition.x, seatPosition.y, 1 + (seatPosition.y * 5));
            patron.visual.transform.position = newPosition;

            // The in-phase restarts the timer and effect, and listeners are told of the new seat
            // only after the HUD has followed the patron.
            ResetTimer();
            playTeleportFX();
            SwitchState(AlienState.TELEPORTING_IN);
            patron.patronStateHUD.transform.position = patron.seat.transform.position;
            patron.teleportationSucceeded.Dispatch(patron, patron.seat);
        }
    }

    public void TeleportingInUpdater()
    {
        IncreaseTimer();

        // Mirror of the out-phase: show at the midpoint, return to DEFAULT after the full
        // duration.
        if (timer > showPatronTime && !patron.visual.gameObject.activeSelf)
        {
            patron.visual.gameObject.SetActive(true);
        }


        else if (timer > teleportInTime)
        {
            SwitchState(AlienState.DEFAULT);
        }
    }

    /// <summary>
    /// Swaps only the current state's handler on the chain and leaves the other handlers in place.
    /// </summary>
    public void SwitchState(AlienState newState)
    {
        DevDebug.Log("ALIEN: " + alienState + " => " + newState);
        if (updater != null)
        {
            updater -= stateUpdaters[alienState];
        }

        alienState = newState;
        updater += stateUpdaters[newState];

    }

    void playTeleportFX()
    {
        // Deactivating and reactivating the effect object makes it start again for each teleport.
        teleportParticleSystem.gameObject.SetActive(false);
        teleportParticleSystem.gameObject.SetActive(true);
        teleportParticleSystem.startLifetime = teleportParticleSystem.startLifetime;

        patron.PlaySpecificPatronSound(CustomSoundMapping.Map.AlienBeam, false);
    }

    public bool OverrideArrival()
    {
        return false;
    }

    public bool CanFeed()
    {
        // Feeding is only possible while the hero sits at this patron's seat and no teleport is in
        // progress.
        return patron.seat == Game.game.hero.data.seat && alienState == AlienState.DEFAULT;
    }

    public void FeedingUpdate()
    {
    }

    public void EndFeeding(bool feedCycleFinished)
    {
        // Only a fully completed feed cycle sends the alien away.
        if (feedCycleFinished)
        {
            StartTeleporting();
        }
    }


    /// <summary>
    /// Returns a random seat with no patron, or null when every seat is taken; integer Random.Range
    /// excludes its upper bound, so the index runs from 0 to Count-1.
    /// </summary>
    public Seat PickEmptySeat()
    {
        List<Seat> freeSeats;
        freeSeats = new List<Seat>();
        foreach (Seat s in Game.game.allSeats)
        {
            if (s.patron == null)
            {
                freeSeats.Add(s);
            }
        }
        if (freeSeats.Count == 0)
        {
            return null;
        }

        int randomNumber;
        randomNumber = UnityEngine.Random.Range(0, freeSeats.Count);
        return freeSeats[randomNumber];
    }

    public void OnGameplayStarted()
    {
        ToggleUpdater(new Updater(DefaultUpdater));
    }

    public void OnLevelEnded()
    {
        // Keeps the live chain, including the current state handler, for OnReviveSuccess.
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
