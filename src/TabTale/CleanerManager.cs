/*
 * Drives one cleaner character per patron: it takes the cleaner from a shared object pool, places
 * it beside the patron, and plays cleaning, happy, angry or idle states in response to injected
 * signals. Init stores the patron, computes the cleaner's inside and outside positions, and
 * subscribes to the graffiti-completed, mood-switch and return-to-map signals. PatronOnDestroy
 * unsubscribes from them and returns the cleaner to the pool. Timed steps run as Job coroutines
 * that wait a number of seconds, and their callbacks re-check the last mood seen, so a switch to
 * ANGRY stops the cleaning sequence. The controller's onInsidePosition flag records whether the
 * cleaner is currently placed beside the patron.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Common;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale;
using UniRx;
using RSG;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using Stopwatch = System.Diagnostics.Stopwatch;


namespace TabTale
{
	public class CleanerManager : ICleanerManager
	{

		[Inject]
		public GameStorage GameStorage { get; set; }

		/// <summary>
		/// Null until Init receives a non-null patron; signals carrying any other patron are
		/// ignored by comparing against it.
		/// </summary>
		private Patron _patron;

		private PatronConfigData _patronConfig;

		private GameObject _cleanerPrefab;

        private GoTweenConfig _tweenConfig;

		/// <summary>
		/// Pooled instance in use, returned to the pool by CleanerHasWent, PatronOnDestroy or
		/// OnReturnToMap.
		/// </summary>
		private GameObject _cleaner;

        private CleanerController _cleanerController;

        /// <summary>
        /// Last mood seen, starting with the patron's mood at Init; each new mood is compared with
        /// it to detect entering or leaving ANGRY.
        /// </summary>
        private PatronConfigData.Mood _currentPatronMood;

        /// <summary>
        /// Off-screen point on the patron's side: x is -20 for a patron left of 0 and 20 otherwise,
        /// with the patron's y and a z of 0.
        /// </summary>
        private Vector3 _cleanerOutsidePos = Vector3.zero;

        /// <summary>
        /// Patron position pushed 1.2 units further from the centre: a patron at x = -3 gives -4.2,
        /// and one at x = 2 gives 3.2.
        /// </summary>
        private Vector3 _cleanerInsidePos = Vector3.zero;

        /// <summary>
        /// Arrival and departure scales; which one is used depends on the sign of the outside x.
        /// </summary>
        private Vector3 _flipOnRight = new Vector3(-1, 1, 1);

        private Vector3 _flipOnLeft = new Vector3(1, 1, 1);

        private float _cleanerOffset = 1.2f;

        [Inject]
        public PhaseCompleted PhaseCompleted { get; set; }

        [Inject]
        public PatronSwitchMood PatronSwitchMood { get; set; }

        [Inject]
        public GoToMap GoToMap { get; set; }
        

        private PhaseManager _phaseManager;

        public void Init(Patron patron, PhaseManager phaseManager)
		{
			// A null patron leaves the manager uninitialized and subscribed to nothing.
			if (patron != null)
			{
                _phaseManager = phaseManager;

                _patron = patron;

				_patronConfig = _patron.config;

                // The prefab is fetched by asset key, registered with the shared pool and recorded
                // in the game's list of cleaners.
                _cleanerPrefab = GameStorage.Get("CT5_prefab_cleaner");
                Game.game.ObjectPool.AddToPool(_cleanerPrefab, 1);

                Game.game.allCleaners.Add(_cleanerPrefab);
                
                _tweenConfig = new GoTweenConfig();

                _cleanerOutsidePos = new Vector3((_patron.gameObject.transform.position.x < 0f) ? -20f : 20f, _patron.gameObject.transform.position.y, 0f);

                _currentPatronMood = _patron.data.mood;

                _cleanerInsidePos = _patron.gameObject.transform.position;

                if (_patron.gameObject.transform.position.x < 0f)
                {
                    _cleanerInsidePos.x -= _cleanerOffset;
                } else
                {
                    _cleanerInsidePos.x += _cleanerOffset;
                }
                
                // The matching RemoveListener calls are in PatronOnDestroy.
                PhaseCompleted.AddListener(OnGraffitiCompleted);

                PatronSwitchMood.AddListener(OnPatronSwitchMood);

                GoToMap.AddListener(OnReturnToMap);
            }
        }

        public void PatronOnDestroy()
        {
            if (_cleaner != null)
            {
                Game.game.ObjectPool.Release(_cleaner);
            }

            PhaseCompleted.RemoveListener(OnGraffitiCompleted);

            PatronSwitchMood.RemoveListener(OnPatronSwitchMood);

            GoToMap.RemoveListener(OnReturnToMap);
        }

        private void CleanerGoInside(Action cleanerHasCome)
        {
            // If the prefab is not in the pool, only a log is written and _cleaner keeps its
            // previous value.
            if (Game.game.ObjectPool.IsInPool(_cleanerPrefab))
            {
                _cleaner = Game.game.ObjectPool.Allocate(_cleanerPrefab);

            } else
            {
                DevDebug.LogMardevmil("CT5_PREFAB_CLEANER isn't in pool!");
            }

            if (_cleaner != null)
            {
                if (_cleaner.GetComponent<CleanerController>() != null)
                {
                    _cleanerController = _cleaner.GetComponent<CleanerController>();
                }

                _cleaner.transform.position = _cleanerInsidePos;

                // The arrival callback runs after positioning but before the scale flip.
                cleanerHasCome();

                // Arrival scale: a left-side patron (outside x = -20) gets (-1,1,1) and a
                // right-side one gets (1,1,1); CleanerGoOutside uses the opposite pair.
                _cleaner.transform.localScale = (_cleanerOutsidePos.x < 0f) ? _flipOnRight : _flipOnLeft;
            }
        }

        private void CleanerGoOutside()
        {
            if (_cleaner != null)
            {
                // Relies on _cleanerController set by an earlier CleanerGoInside; the cleaner
                // leaves only when the poof effect has a ParticleSystem.
                ParticleSystem poofEffectPS = _cleanerController.poofEffect.GetComponent<ParticleSystem>();
                if (poofEffectPS != null)
                {
                    DevDebug.LogMardevmil("+++ Play poof again");

                    poofEffectPS.Clear();
                    poofEffectPS.Play();

                    // The move off-screen and the pool release happen 0.2 s after the poof starts.
                    Job wait = Job.Make(Wait(0.2f));
                    wait.OnJobComplete += (wasKilled) =>
                    {
                        _cleaner.transform.position = _cleanerOutsidePos;

                        CleanerHasWent();

                        _cleaner.transform.localScale = (_cleanerOutsidePos.x < 0f) ? _flipOnLeft : _flipOnRight;
                    };
                    wait.Start();
                }
            }
        }

        private void CleanerHasComeCleaning()
        {
            DevDebug.LogMardevmil("+++ CleanerHasCome");

            if (_cleanerController != null)
            {
                _cleanerController.poofEffect.SetActive(true);

                _cleanerController.onInsidePosition = true;

                _cleanerController.Cleaning();
            }

            // Sequence: clean for cleanerCleaningTime, be happy for cleanerHappyTime, then idle
            // and leave; each stage stops if the mood became ANGRY in the meantime, leaving the
            // angry handling in charge.
            Job wait = Job.Make(Wait(Game.game.cleanerCleaningTime));
            wait.OnJobComplete += (wasKilled) =>
            {
                if (_currentPatronMood == PatronConfigData.Mood.ANGRY)
                {
                    return;
                }

                if (_cleanerController != null)
                {
                    _cleanerController.Happy();
                }

                Job job = Job.Make(Wait(Game.game.cleanerHappyTime));
                job.OnJobComplete += (wasKilledInHappyState) =>
                {
                    if (_currentPatronMood == PatronConfigData.Mood.ANGRY)
                    {
                        return;
                    }

                    if (_cleanerController != null)
                    {
                        _cleanerController.Idle();
                    }

                    CleanerGoOutside();
                };
                job.Start();
            };
            wait.Start();
        }

        private void CleanerHasComeAngry()
        {
            DevDebug.LogMardevmil("+++ CleanerHasComeAngry");

            if (_cleanerController != null)
            {
                _cleanerController.poofEffect.SetActive(true);

                _cleanerController.onInsidePosition = true;

                // The angry state starts 0.7 s after arrival; the cleaner does not leave here, and
                // its exit comes from a later switch out of ANGRY.
                Job wait = Job.Make(Wait(0.7f));
                wait.OnJobComplete += (wasKilled) =>
                {
                    _cleanerController.Angry();
                };
                wait.Start();
            }
        }

        private void CleanerHasWent()
        {
            if (_cleanerController != null)
            {
                // Cleared so that the next completed graffiti brings the cleaner in again instead
                // of only restarting Cleaning.
                _cleanerController.onInsidePosition = false;
            }

            if (_cleaner != null)
            {
                Game.game.ObjectPool.Release(_cleaner);
            }
        }


        private IEnumerator Wait(float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }

        private void OnGraffitiCompleted(int count, Patron patron)
        {
            if (patron != _patron)
            {
                return;
            }

            // After 1.5 s, a cleaner already beside the patron only restarts cleaning; otherwise
            // it is brought in, which also happens when no controller has been found yet.
            Job wait = Job.Make(Wait(1.5f));
            wait.OnJobComplete += (wasKilled) =>
            {
                if (_cleanerController != null)
                {
                    if (!_cleanerController.onInsidePosition)
                    {
                        CleanerGoInside(CleanerHasComeCleaning);
                    } else
                    {
                        _cleanerController.Cleaning();
                    }
                } else
                {
                    CleanerGoInside(CleanerHasComeCleaning);
                }
            };
            wait.Start();
        }

        private void OnPatronSwitchMood(PatronConfigData.Mood newMood, Patron patron)
        {

            if (_patron != null && _patron == patron)
            {
                // Entering ANGRY: a cleaner already beside the patron turns angry in place,
                // otherwise it arrives angry.
                if (_currentPatronMood != PatronConfigData.Mood.ANGRY && newMood == PatronConfigData.Mood.ANGRY)
                {
                    if (_cleanerController != null && _cleanerController.onInsidePosition)
                    {
                        CleanerHasComeAngry();
                    } else
                    {
                        CleanerGoInside(CleanerHasComeAngry);
                    }
                }

                // Leaving ANGRY for any other mood makes the cleaner idle and depart; a change
                // between two non-ANGRY moods only updates the stored mood.
                if (_currentPatronMood == PatronConfigData.Mood.ANGRY && newMood != PatronConfigData.Mood.ANGRY)
                {
                    if (_cleanerController != null)
                    {
                        _cleanerController.Idle();
                    }

                    CleanerGoOutside();
                }

                // Stored last, so both checks above compare against the previous mood.
                _currentPatronMood = newMood;
            }
        }

        private void OnReturnToMap(GoToMap.ReasonForLeavingLevel reason)
        {
            // The reason is not used; the cleaner is returned to the pool, while the signal
            // subscriptions remain until PatronOnDestroy.
            if (_cleaner != null)
            {
                DevDebug.LogMardevmil("+++ OnReturnToMap _cleaner release");
                Game.game.ObjectPool.Release(_cleaner);
            }
        }
    }
}
