/*
 * Follows one graffiti spot in level "11" while the hero feeds patron 0. The layer count rises
 * over time, and only the layer that reaches 4 completes the phase. That completion fires
 * PhaseCompleted with count 1 and drops 25 coins. The patron then blocks until the hero leaves,
 * and feeding patron 1 wins the level. List and nullable listeners record each signal for the
 * asserts.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using Xunit;

public class GraffitiTests
{
	[Fact]
	public void EachFinishedFeedAddsALayerAndTheLastCompletesThePhaseAndPaysItsReward()
	{
		var context = LevelScene.Load("11");
		var completed = new List<(int, Patron)>();
		context.Get<PhaseCompleted>().AddListener((count, p) => completed.Add((count, p)));
		var drops = new List<(Patron, int)>();
		context.Get<LevelDropSoftCurrency>().AddListener((p, coins) => drops.Add((p, coins)));
		bool? won = null;
		context.Get<LevelWon>().AddListener(massive => won = massive);
		LevelScene.StartGameplay();

		var patron = LevelScene.WalkToPatron(0);
		var spot = Game.game.allObstacels[0].GetComponentInChildren<GraffityPosition>();
		World.Run(0.5f);
		Assert.Equal(1, spot.GraffitiController.GetGraffitiLevel());
		World.Run(1);
		Assert.Equal(2, spot.GraffitiController.GetGraffitiLevel());
		Assert.Empty(completed);

		World.Run(1.2f);
		Assert.Equal(4, spot.GraffitiController.GetGraffitiLevel());
		Assert.Equal(new[] { (1, patron) }, completed);
		Assert.Contains((patron, 25), drops);
		Assert.True(patron.isBlocking());
		Assert.Null(won);
		// The hero walks back to its start seat, and 5.5 seconds later the patron no longer
		// blocks.
		Game.game.hero.StartWalkingToSeat(Game.game.hero.data.startSeat);
		World.Run(5.5f);
		Assert.False(patron.isBlocking());

		LevelScene.WalkToPatron(1);
		World.Run(3);
		// LevelWon's argument is true here, the massive win.
		Assert.True(won);
	}
}
