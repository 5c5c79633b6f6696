/*
 * Runs one patron's graffiti cycle. PatronAwake binds the patron and installs the per-frame
 * updater, and PatronStart finds graffiti positions on the Table under the patron; both must run
 * before Init, which needs the patron config. Init picks a phase config by weighted random choice
 * from the level's phase list. When feeding starts, the position whose seat belongs to this patron
 * is chosen. When a feed cycle finishes, graffiti is spawned there, and its completion pays the
 * reward, blocks the patron and adds a cooldown to the updater that reinitialises the patron.
 */
using UnityEngine;
using TabTale;
using Object = UnityEngine.Object;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
	public class PhaseManager : IPhaseManager
	{
		#region Injections

		[Inject]
		public PhaseConfigModel PhasesConfigModel { get; set; }

		[Inject]
		public GameStorage GameStorage { get; set; }

		[Inject]
		public SpriteStorage SpriteStorage { get; set; }

		[Inject]
		public FeedingStarted FeedingStarted { get; set; }

		[Inject]
		public FeedingEnded FeedingEnded { get; set; }

		[Inject]
		public PhaseCompleted PhaseCompleted { get; set; }

		[Inject]
		public LevelDropSoftCurrency LevelDropSoftCurrency { get; set; }

		[Inject]
		public SoundManager SoundManager { get; set; }

		[Inject]
		public IGraffitiManager GraffitiManager { get; set; }

		#endregion

		#region Fields

		private delegate void Updater();

		/// <summary>
		/// Called once per frame by PatronUpdate; Empty is added in PatronAwake so the delegate is
		/// never null, and RespawnCooldownUpdater is added only during the cooldown.
		/// </summary>
		private Updater _updater;

		private float _respawnTime;

		/// <summary>
		/// Counts up from zero in RespawnCooldownUpdater until it reaches _respawnTime.
		/// </summary>
		private float _respawnTimeLeft;

		private Patron _patron;

		private PatronConfigData _patronConfig;

		private GameObject _defaultPhase;
		private GameObject _sleepModeDryer;

		private Transform _defaultGraffitiHolder;

		/// <summary>
		/// Chosen in OnKissingStarted; stays null when no seat matched, and graffiti is then not
		/// spawned.
		/// </summary>
		public GraffityPosition GraffityPosition;

		private PhaseConfigData _currentPhaseConfig;

		/// <summary>
		/// First holds a phase config id and Second its weight, both taken from the level's phase
		/// list for Init's weighted pick.
		/// </summary>
		private Pair<string, int> _currentElement;

		private Pair<string, int> _previousElement;

		private GameObject _completedHaircutCoinsEffect;

		private int _kissingProgressCounter;

		/// <summary>
		/// Starts as the Obstacles mask for PatronStart's raycast; OnKissingStarted replaces it
		/// with TouchAreas and it is never reset.
		/// </summary>
		private int _mask = LayerMask.GetMask("Obstacles");
		private int _totalDifficulty;
		private RaycastHit2D _hit;

		private Table _targetObject;

		private List<GraffityPosition> _graffityPositions = new List<GraffityPosition>();

		private bool _graffitiCompleted;

		#endregion

		#region Functions

		public void PatronAwake(Patron patron)
		{
			_patron = patron;

			// Ensures PatronUpdate can invoke the delegate before any other updater is added.
			_updater += Empty;

			_graffityPositions = new List<GraffityPosition>();

			// These handlers must be removed in PatronOnDestroy using the same method groups.
			FeedingStarted.AddListener(OnKissingStarted);
			FeedingEnded.AddListener(OnKissingEnded);
		}

		public void PatronOnDestroy()
		{
			_graffityPositions.Clear();
			GraffityPosition = null;

			FeedingStarted.RemoveListener(OnKissingStarted);
			FeedingEnded.RemoveListener(OnKissingEnded);
		}

		public void PatronStart()
		{
			if (_patron != null)
			{
				_patronConfig = _patron.config;

				_defaultGraffitiHolder = _patron.DefaultHairstyleHolder;

				_completedHaircutCoinsEffect = _patron.CompletedHaircutCoinsEffect;

				// Casts along +z from the holder; if no Table is hit, the position list stays
				// empty and OnKissingStarted returns early.
				_hit = Physics2D.Raycast(_defaultGraffitiHolder.position, Vector3.forward, Mathf.Infinity, _mask);
				if (_hit.transform != null && _hit.transform.GetComponent<Table>() != null)
				{
					_targetObject = _hit.transform.GetComponent<Table>();
					_graffityPositions = _targetObject.GetComponentsInChildren<GraffityPosition>().ToList();
				}
			}

			if (_patronConfig == null)
			{
				Debug.LogError("Patron config _patronConfig is null!");
			}
		}

		public void PatronUpdate()
		{
			_updater();
		}

		public void Init()
		{
			// With no phase configs, nothing is reset and the previous phase stays.
			if (PhasesConfigModel.GetAllPhaseConfigs().Count == 0)
			{
				return;
			}

			// Throws if PatronStart has not set _patronConfig.
			_respawnTime = _patronConfig.nextPatronTime;
			_respawnTimeLeft = 0f;

			RemoveGraffiti();

			if (_defaultPhase != null && !_defaultPhase.activeSelf)
			{
				_defaultPhase.SetActive(true);
			}

			_currentPhaseConfig = null;
			_kissingProgressCounter = 0;

			// Roll 1–100 against the weights; with weights 30, 50 and 20 and a roll of 65, the
			// first range 1–30 fails, then the second check, 65 >= 30 and 65 <= 80, succeeds. The
			// lower bound comes from the previous element's weight, while the upper bound comes
			// from the running total.
			int probability = UnityEngine.Random.Range(1, 101);
			int total = 0;
			_currentElement = null;

			for (int i = 0; i < Game.game.level.phases.Count; i++)
			{
				if (_currentElement != null)
				{
					_currentElement = Game.game.level.phases[i];
					if (probability >= _previousElement.Second && probability <= total + _currentElement.Second)
					{
						_currentPhaseConfig = PhasesConfigModel.GetConfig(_currentElement.First);
						break;
					}
					_previousElement = _currentElement;
				}
				else
				{
					_currentElement = Game.game.level.phases[i];
					_previousElement = _currentElement;
					if (probability >= 1 && probability <= _currentElement.Second)
					{
						_currentPhaseConfig = PhasesConfigModel.GetConfig(_currentElement.First);
						break;
					}
				}
				total += _currentElement.Second;
			}

			// Falls back to the first phase when no range matched the roll.
			if (_currentPhaseConfig == null && Game.game.level.phases.Count > 0)
			{
				_currentElement = Game.game.level.phases[0];
				_currentPhaseConfig = PhasesConfigModel.GetConfig(_currentElement.First);
			}

			if (_currentPhaseConfig == null)
			{
				Debug.LogError("+++ For Patron " + _patron.gameObject.name + " _currentPhaseConfig is null, rnd: " + probability);
			}
		}

		private void OnKissingStarted(Patron patron)
		{
			// Skips events for other patrons and for patrons without graffiti positions.
			if (patron != _patron || _graffityPositions.Count == 0)
			{
				return;
			}

			_patron.target.enabled = false;
			GraffityPosition = null;

			_mask = LayerMask.GetMask("TouchAreas");

			for (int i = 0; i < _graffityPositions.Count; i++)
			{
				if (_graffityPositions[i] != null)
				{
					// Casts along -z from each position onto TouchAreas, and the first position
					// whose Seat belongs to this patron is chosen.
					_hit = Physics2D.Raycast(_graffityPositions[i].transform.position, Vector3.back, Mathf.Infinity, _mask);

					if (_hit.transform != null && _hit.transform.GetComponent<Seat>() != null && _hit.transform.GetComponent<Seat>().patron == patron)
					{
                        DevDebug.LogMardevmil("+++ _graffityPosition successful picked");
                        GraffityPosition = _graffityPositions[i];
						break;
					}
				}
			}

            if (GraffityPosition != null && Game.game.hero != null)
            {
                // All four spray emitters render on Foreground when the position is Occupied, and
                // on Default otherwise.
                Game.game.hero.SprayEmiterLeft.GetComponent<ParticleSystemRenderer>().sortingLayerName = !GraffityPosition.Occupied ? "Default" : "Foreground";
                Game.game.hero.SprayEmiterRight.GetComponent<ParticleSystemRenderer>().sortingLayerName = !GraffityPosition.Occupied ? "Default" : "Foreground";
                Game.game.hero.SprayGoldEmiterLeft.GetComponent<ParticleSystemRenderer>().sortingLayerName = !GraffityPosition.Occupied ? "Default" : "Foreground";
                Game.game.hero.SprayGoldEmiterRight.GetComponent<ParticleSystemRenderer>().sortingLayerName = !GraffityPosition.Occupied ? "Default" : "Foreground";
            }
		}

		private void OnKissingEnded(Patron patron, bool feedCycleFinished)
		{
			// Without a phase config there is nothing to spawn or restore.
			if (patron != _patron || _currentPhaseConfig == null)
			{
				return;
			}

			if (feedCycleFinished)
			{
				if (GraffityPosition != null)
				{
					if (_currentPhaseConfig != null)
					{
						GraffitiManager.SpawnGraffiti(GraffityPosition, _currentPhaseConfig.finalPhase, GraffitiCompleted, _currentPhaseConfig.difficulty);

						// Reports the first-spray tutorial step once, only for listed levels, and
						// only when the graffiti just spawned is at level 1.
						if (System.Array.IndexOf(Game.game.AnalyticAllowedLevelsFirstSprayApplied, Game.game.level.id) > -1 && !Game.game.isReportedFirstSprayApplied
							&& GraffityPosition.GraffitiController.GetGraffitiLevel() == 1)
						{
							Game.game.isReportedFirstSprayApplied = true;
							LevelLoader.Loader.analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_first_spray_applied");
						}
					}

					if (_defaultPhase != null)
					{
						_defaultPhase.SetActive(false);
					}
				}
			}

			// After completion, the target stays disabled until the respawn cooldown re-enables
			// it.
			if (!_graffitiCompleted)
			{
				_patron.target.enabled = true;
			}

			if (GraffityPosition != null && GraffityPosition.GraffitiController != null)
			{
				// Draws the target one sorting step above the graffiti's top level.
				_patron.target.sortingOrder = GraffityPosition.GraffitiController.GetLastLevelSortingOrder() + 1;
			}
		}

		private void GraffitiCompleted()
		{
			if (_currentPhaseConfig != null)
			{
				DevDebug.LogMardevmil("+++ Graffiti Completed! ");
				_graffitiCompleted = true;

				// The game-wide count is bumped before PhaseCompleted, so listeners receive the
				// new total.
				Game.game.CountFinishedGrffiti++;
                Game.game.allPatronsWithCompletedGraffiti.Add(_patron.transform);

				PhaseCompleted.Dispatch(Game.game.CountFinishedGrffiti, _patron);

				_completedHaircutCoinsEffect.SetActive(true);

				_patron.blocking = true;
				Game.game.softCurrencyCollectedInLevel += _currentPhaseConfig.reward;
				LevelDropSoftCurrency.Dispatch(_patron, _currentPhaseConfig.reward);

				Game.game.feedBar.gameObject.SetActive(false);

				_patron.SetPatronEmoticonVisibility(false);

				if (_defaultPhase != null)
				{
					_defaultPhase.SetActive(false);
				}

				// The job is started only after its completion handler is attached, which hides
				// the coins effect after 0.1 seconds.
				Job job = Job.Make(Wait(0.1f), false);

				job.OnJobComplete += wasKilled =>
				{
					_completedHaircutCoinsEffect.SetActive(false);
				};

				job.Start();

				_patron.data.mood = _patron.config.initialMood;

				// Starts the respawn cooldown, which removes itself once the time is up.
				_updater += RespawnCooldownUpdater;

				SoundManager.PlaySound(CustomSoundMapping.Map.HeroCuttingHairEnd, SoundLayer.Main, false);
			}
		}

		private IEnumerator Wait(float seconds)
		{
			yield return new WaitForSeconds(seconds);
		}

		private void Empty()
		{
		}

		private void RespawnCooldownUpdater()
		{
			// The cooldown only advances while the game is PLAYING, so pauses lengthen it.
			if (Game.game.state != Game.State.PLAYING)
			{
				return;
			}

			// With a nextPatronTime of 5 at 60 fps, the cooldown ends after about 300 playing
			// frames.
			_respawnTimeLeft += Time.deltaTime;

			if (_respawnTimeLeft >= _respawnTime)
			{
				_graffitiCompleted = false;
				_respawnTimeLeft = 0f;
				_patron.SwitchMood(_patronConfig.initialMood);

				_patron.target.sortingOrder = 0;
				_patron.target.enabled = false;
				_patron.target.enabled = true;

				_patron.blocking = false;

				_patron.data.succesiveFeedsCount = 0;
				_currentElement = null;

				SoundManager.PlaySound(CustomSoundMapping.Map.WizardVanish, SoundLayer.Main, false);

				_patron.SetVisibility(true);
				_patron.SetPatronEmoticonVisibility(false);
				// Init rolls a new phase for the respawned patron, and removing the updater
				// afterwards makes this run once per completion.
				Init();

				_updater -= RespawnCooldownUpdater;
			}
		}

		private void RemoveGraffiti()
		{
		}

		/// <summary>
		/// Parents the element under the default holder at unit scale and zero offset, or logs the
		/// prefab name when the element is null.
		/// </summary>
		private void SetOnDefaultHolder(GameObject element, string prefabName)
		{
			if (element != null)
			{
				element.transform.parent = _defaultGraffitiHolder;
				element.transform.localScale = Vector3.one;
				element.transform.localPosition = Vector3.zero;
			}
			else
			{
				Debug.Log(prefabName + " couldn't be found");
			}
		}
		#endregion
	}
}
