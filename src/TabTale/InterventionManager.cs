/*
 * Adjusts difficulty during a level by comparing meal progress with elapsed time at configured
 * time points. Init subscribes Update to the game's updater and loads the first point. Each frame,
 * ShouldBeIntervene checks whether the current point has been reached and is unfinished, then
 * DetermineDirection picks HELP, DISRUPT or NONE. A roll then either shifts the watcher beam timer
 * or changes the powerup spawn interval. Finished points are stored, the next one is loaded, and
 * the first three interventions are written to the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale
{
	public class InterventionManager : IInterventionManager
	{
		/// <summary>
		/// Effect kinds. Only WATCHER_WARNING_TIMER and SPAWN_POWERUP_TIMER are ever chosen in
		/// Update.
		/// </summary>
		public enum EffectOnGame
		{
			NONE                 = 0,
			WATCHER_WARNING_TIMER= 1,
			WATCHER_BEAM_TIMER	 = 2,
			SPAWN_POWERUP_TIMER	 = 3
		}
		public enum InterventionDirection
		{
			NONE 	    = 0,
			HELP 		= 1,
			DISRUPT 	= 2
		}

		private List<EffectOnGame> _listEffects = new List<EffectOnGame>
		{
			EffectOnGame.WATCHER_WARNING_TIMER,
			EffectOnGame.SPAWN_POWERUP_TIMER
		};
		
		private EffectOnGame        _currentEffectOnGame;
		private Game _game;
		private float 						_percentageTime;
		private float 						_percentagePlayerProgress;
		/// <summary>
		/// Default time point (percent elapsed) and threshold multipliers, used until
		/// PopulateNextInterventionPointData loads a point.
		/// </summary>
		private float 						_currentTimePoint = 50.0f;
		private float 						_currentDisruptThreshold = 1.15f;
		private float 						_currentHelpThreshold = 0.85f;
		private float 						_precentageTimeTreshold;
		/// <summary>
		/// These defaults are replaced in Init by config values, with 0 when a key is missing.
		/// </summary>
		private float 						_delayForNextBeamScanHelp = 50.0f;
		private float 						_delayForNextBeamScanDisrupt = 20.0f;
		private float 						_chanceForChangePowerupSpawnTimeHelp = 50.0f;
		private float 						_chanceForChangePowerupSpawnTimeDisrupt = 20.0f;
		/// <summary>
		/// Time points already acted on. It stays null if Init returns early, but Update is not
		/// subscribed in that case.
		/// </summary>
		private List<float>					_finishedInterventionPoints;
		private InterventionDirection       _currentDirection;
		private WatcherBeam 				_watcherBeam;
		private PowerupManager 				_powerupManager;
		private int 						_randomSelectedEffectNum = -1;
		private string						_logString = string.Empty;
		private LevelConfigData				_levelConfigData;
		/// <summary>
		/// Snapshot fields read only by GetLogString.
		/// </summary>
		private InterventionDirection 		tmpLogDirection;
		private float						tmpLogBeamTimerBefore;
		private float						tmpLogBeamTimerAfter;
		private float 						tmpLogPowerupSpawnIntervalBefore;
		private float 						tmpLogPowerupSpawnIntervalAfter;
		private int							tmpPrecentageTime;
		private int 						numOfIntervention;
		[Inject]
		public GeneralParameterConfigModel GeneralParameterConfigModel { get; set; }
		
		/// <summary>
		/// Returns before subscribing when dynamic difficulty is off or no points exist. The -=
		/// before += keeps a repeated Init from subscribing Update twice.
		/// </summary>
		public void Init()
		{
			_game = Game.game;
			if (_game != null)
			{
				_levelConfigData = (LevelConfigData)_game.level.Clone();
				if (!_levelConfigData.dynamicFuuuEnabled || _levelConfigData.interventionPoints.Count <= 0)
					return;
				
				_game.updater -= Update;
				_game.updater += Update;
				_watcherBeam = _game.watcherBeam;
				_powerupManager = _game.powerupManager;

				_randomSelectedEffectNum = -1;

				_currentEffectOnGame = EffectOnGame.NONE;
				_game.interventionOne = EffectOnGame.NONE.ToString();
				_game.interventionTwo = EffectOnGame.NONE.ToString();
				_game.interventionThree = EffectOnGame.NONE.ToString();
				
				// Loads the first point from _levelConfigData and removes it from that list.
				PopulateNextInterventionPointData(_levelConfigData);

				_delayForNextBeamScanHelp = GeneralParameterConfigModel.GetFloat("DelayForNextBeamScanHelp", 0.0f);
				_delayForNextBeamScanDisrupt = GeneralParameterConfigModel.GetFloat("DelayForNextBeamScanDisrupt", 0.0f);
				_chanceForChangePowerupSpawnTimeHelp = GeneralParameterConfigModel.GetFloat("ChanceForChangePowerupSpawnTimeHelp", 0.0f);
				_chanceForChangePowerupSpawnTimeDisrupt = GeneralParameterConfigModel.GetFloat("ChanceForChangePowerupSpawnTimeDisrupt", 0.0f);
				
				tmpLogDirection = InterventionDirection.NONE;
				tmpLogBeamTimerBefore = 0;
				tmpLogBeamTimerAfter = 0;
				tmpLogPowerupSpawnIntervalBefore = 0;
				tmpLogPowerupSpawnIntervalAfter = 0;
				
				numOfIntervention = 0;
				tmpPrecentageTime = 0;
			}
			_finishedInterventionPoints = new List<float>();
		}

		public bool ShouldBeIntervene()
		{
			if (_game == null)
			{
				_currentDirection =	InterventionDirection.NONE;
				return false;
			}

			// Elapsed and progress percentages. For example, 60 s left of 120 s gives 50, and 30
			// meals against a one-star score of 50 gives 60.
			_percentageTime        		= 100.0f - _game.levelTimeLeft / _game.levelTotalTime * 100.0f;
			_percentagePlayerProgress 	= (float)_game.mealsEaten / (float)_game.level.oneStarScore * 100.0f;
			// A point reached with direction NONE is not marked finished, so it is re-evaluated
			// every frame until HELP or DISRUPT applies.
			if (_percentageTime >= _currentTimePoint && !_finishedInterventionPoints.Contains(_currentTimePoint))
			{
				tmpPrecentageTime = (int)_percentageTime;
				_currentDirection = DetermineDirection();
				if (_currentDirection != InterventionDirection.NONE)
				{
					tmpLogDirection = _currentDirection;
					return true;
				}
			}

			_currentDirection	= InterventionDirection.NONE;
			return false;
		}

		/// <summary>
		/// No change while the beam is spreading or closing. That frame still counts as the
		/// intervention for this point.
		/// </summary>
		public void MakeInterventionOnBeam()
		{
			if (_watcherBeam.state != WatcherBeam.State.SPREADING && _watcherBeam.state != WatcherBeam.State.CLOSING)
			{
				DevDebug.LogMardevmil("+++ direction: " + _currentDirection + " *** " + _watcherBeam.Timer + " / " + _watcherBeam.BeamAppearTime);
				
				tmpLogBeamTimerBefore = _watcherBeam.Timer;
				if (_currentDirection == InterventionDirection.HELP)
				{
					// Shifts by a percentage of BeamAppearTime. For example, help 50 with
					// BeamAppearTime 10 lowers Timer by 5.
					_watcherBeam.Timer -= _delayForNextBeamScanHelp / 100.0f * _watcherBeam.BeamAppearTime;
				}
				else if (_currentDirection == InterventionDirection.DISRUPT)
				{
					_watcherBeam.Timer += _delayForNextBeamScanDisrupt / 100.0f * _watcherBeam.BeamAppearTime;
				}
				
				// A shift that crosses zero in either direction is clamped to 0 rather than
				// flipping sign.
				if (tmpLogBeamTimerBefore > 0 && _watcherBeam.Timer < 0 || tmpLogBeamTimerBefore < 0 && _watcherBeam.Timer > 0)
				{
					_watcherBeam.Timer = 0;
				}
				
				tmpLogBeamTimerAfter = _watcherBeam.Timer;
				
				DevDebug.LogMardevmil("+++ direction: " + _currentDirection + " *** " + _watcherBeam.Timer + " / " + _watcherBeam.BeamAppearTime);
			}
		}

		public void MakeInterventionOnPowerupsSpawning()
		{
			DevDebug.LogMardevmil("+++ powerupSpawnInterval before: " + _powerupManager.PowerupSpawnInterval);

			tmpLogPowerupSpawnIntervalBefore = _powerupManager.PowerupSpawnInterval;
			
			if (_currentDirection == InterventionDirection.HELP)
			{
				// Scales by the last spawn interval. For example, disrupt 20 with a last interval
				// of 10 adds 2, and help 50 subtracts 5.
				_powerupManager.PowerupSpawnInterval -= _chanceForChangePowerupSpawnTimeHelp / 100.0f * _powerupManager.LastPowerupSpawnInterval;
			}
			else if (_currentDirection == InterventionDirection.DISRUPT)
			{
				_powerupManager.PowerupSpawnInterval += _chanceForChangePowerupSpawnTimeDisrupt / 100.0f * _powerupManager.LastPowerupSpawnInterval;
			}

			tmpLogPowerupSpawnIntervalAfter = _powerupManager.PowerupSpawnInterval;
			
			DevDebug.LogMardevmil("+++ powerupSpawnInterval after: " + _powerupManager.PowerupSpawnInterval);
		}

		public string GetLogString()
		{
			// Builds the text from the snapshot fields and the effect last chosen.
			_logString = " Num Intervention: " + numOfIntervention + " elapsed time: " + tmpPrecentageTime + "% direction: " + tmpLogDirection;
			if (_currentEffectOnGame == EffectOnGame.WATCHER_WARNING_TIMER)
			{
				_logString += " \n beam timer *** from: 0 " + " *** to: " + _watcherBeam.BeamAppearTime + " \n before: " + tmpLogBeamTimerBefore + " after: " +
				              tmpLogBeamTimerAfter;
			} else if (_currentEffectOnGame == EffectOnGame.SPAWN_POWERUP_TIMER)
			{
				_logString += " \n pow spawn timer *** from: " + _powerupManager.LastPowerupSpawnInterval + " *** to: 0" +
				              " \n before: " + tmpLogPowerupSpawnIntervalBefore + " after: " + tmpLogPowerupSpawnIntervalAfter;
			}

			if (_randomSelectedEffectNum > -1)
			{
				_logString += " \n RandomSelectedEffectNum: " + _randomSelectedEffectNum;
			}
			return _logString;
		}

		public void Update()
		{
			if (ShouldBeIntervene())
			{
				// The integer overload excludes the upper bound, so the roll is 1 to 100. Each
				// effect gets half of the range.
				_randomSelectedEffectNum = UnityEngine.Random.Range(1, 101);
				if (_randomSelectedEffectNum >= 1 && _randomSelectedEffectNum <= 50)
				{
					_currentEffectOnGame = EffectOnGame.WATCHER_WARNING_TIMER;
					MakeInterventionOnBeam();
				}
				else if (_randomSelectedEffectNum >= 51 && _randomSelectedEffectNum <= 100)
				{
					_currentEffectOnGame = EffectOnGame.SPAWN_POWERUP_TIMER;
					MakeInterventionOnPowerupsSpawning();
				}
				
				DevDebug.LogMardevmil("+++ Intervention Finished " + _currentTimePoint + "%");
				
				// The count is incremented before SetDeltaDNAEvents, which maps counts 1 to 3 to
				// the game's three slots.
				numOfIntervention += 1;
				SetDeltaDNAEvents();
				_finishedInterventionPoints.Add(_currentTimePoint);
				PopulateNextInterventionPointData(_levelConfigData);
			}
		}

		/// <summary>
		/// Time-based percentage after scaling the time left. For example, 60 s left of 120 s with
		/// 1.15 gives 69, so the threshold is 100 - 57.5 = 42.5.
		/// </summary>
		private float ApplayTreshold(float threshold)
		{
			_calculatingVar = _game.levelTimeLeft * threshold;
			return 100.0f - _calculatingVar / _game.levelTotalTime * 100.0f;
		}

		private float _calculatingVar;
		
		/// <summary>
		/// Each entry holds help and disrupt multipliers in First and the time point in Second.
		/// With no entries left, the previous values stay, and that point is already finished, so
		/// no further interventions occur.
		/// </summary>
		private void PopulateNextInterventionPointData(LevelConfigData level)
		{
			if (level.interventionPoints.Count > 0)
			{
				_currentHelpThreshold	= level.interventionPoints[0].First.First;
				_currentDisruptThreshold= level.interventionPoints[0].First.Second;
				_currentTimePoint 		= level.interventionPoints[0].Second;
				level.interventionPoints.RemoveAt(0);
			}
		}

		/// <summary>
		/// DISRUPT is checked first. At 60 s left of 120 s, progress above 42.5 (1.15) disrupts,
		/// and progress below 57.5 (0.85) helps. Values in between give NONE.
		/// </summary>
		private InterventionDirection DetermineDirection()
		{
			_precentageTimeTreshold = ApplayTreshold(_currentDisruptThreshold);
			if (_percentagePlayerProgress > _precentageTimeTreshold)
			{
				return InterventionDirection.DISRUPT;
			}

			_precentageTimeTreshold = ApplayTreshold(_currentHelpThreshold);
			if (_percentagePlayerProgress < _precentageTimeTreshold)
			{
				return InterventionDirection.HELP;
			}
		
			return InterventionDirection.NONE;
		}

		/// <summary>
		/// Writes the direction and effect, such as "HELP_SPAWN_POWERUP_TIMER", into the slot for
		/// interventions 1 to 3. Later interventions are not recorded.
		/// </summary>
		private void SetDeltaDNAEvents()
		{
			if (_game != null && numOfIntervention == 1)
				_game.interventionOne = _currentDirection + "_" + _currentEffectOnGame;
			else if (_game != null && numOfIntervention == 2)
				_game.interventionTwo = _currentDirection + "_" + _currentEffectOnGame;
			else if (_game != null && numOfIntervention == 3)
				_game.interventionThree = _currentDirection + "_" + _currentEffectOnGame;
		}
	}
}
