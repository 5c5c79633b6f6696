/*
 * Checks level "15"'s difficulty interventions. At the first intervention point the game shifts
 * either the watcher beam timer or the power-up spawn interval, depending on whether the player is
 * behind or ahead. RunToTheFirstIntervention steps one frame at a time until interventionOne
 * leaves "NONE". It returns the intervention name with the change of each value in that frame, the
 * frame's own time removed.
 */
using TabTale;
using UnityEngine;
using Xunit;

public class DifficultyTests
{
	/// <summary>Runs to the level's first intervention point and tells how the beam timer and the power-up interval moved in that frame, beyond the frame's own time.</summary>
	static (string intervention, float beam, float powerups) RunToTheFirstIntervention()
	{
		var game = Game.game;
		while (true)
		{
			float beam = game.watcherBeam.Timer, powerups = game.powerupManager.PowerupSpawnInterval;
			Engine.RunFrames(1);
			// Removing deltaTime from the beam change and adding it back to the interval change
			// cancels one frame of normal running, leaving only the intervention's shift.
			if (game.interventionOne != "NONE")
				return (game.interventionOne, game.watcherBeam.Timer - beam - Time.deltaTime, game.powerupManager.PowerupSpawnInterval - powerups + Time.deltaTime);
		}
	}

	[Fact]
	public void APlayerBehindAtAnInterventionPointGetsTheBeamLaterOrThePowerUpsSooner()
	{
		var context = LevelScene.Load("15");
		LevelScene.StartGameplay();
		var (intervention, beam, powerups) = RunToTheFirstIntervention();
		// An idle player reaches the point with 42 seconds left, within 0.1. Help then moves the
		// beam by -0.18 or the power-up interval by -2.0, each within 0.05.
		Assert.Equal(60 * 0.7f, Game.game.levelTimeLeft, 0.1);
		if (intervention == "HELP_WATCHER_WARNING_TIMER") Assert.Equal(-3f / 100 * 6, beam, 0.05);
		else
		{
			Assert.Equal("HELP_SPAWN_POWERUP_TIMER", intervention);
			Assert.Equal(-0.5f * 4, powerups, 0.05);
		}
	}

	[Fact]
	public void APlayerAheadAtAnInterventionPointGetsTheBeamSoonerOrThePowerUpsLater()
	{
		var context = LevelScene.Load("15");
		LevelScene.StartGameplay();
		LevelScene.WalkToPatron(0);
		var (intervention, beam, powerups) = RunToTheFirstIntervention();
		Assert.True(Game.game.mealsEaten > 0);
		// After feeding patron 0, the disrupting shift is +0.12 on the beam or +2.0 on the
		// power-up interval.
		if (intervention == "DISRUPT_WATCHER_WARNING_TIMER") Assert.Equal(2f / 100 * 6, beam, 0.05);
		else
		{
			Assert.Equal("DISRUPT_SPAWN_POWERUP_TIMER", intervention);
			Assert.Equal(0.5f * 4, powerups, 0.05);
		}
	}
}
