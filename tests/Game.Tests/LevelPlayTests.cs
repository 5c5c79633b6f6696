/*
 * Plays level "10" from load to a massive win, checking the layout counts, the meals and score per
 * patron, the stars at the thresholds and the HUD.
 */
using TabTale;
using UnityEngine;
using Xunit;

public class LevelPlayTests
{
	[Fact]
	public void PlayingALevelFeedsPatronsForMealsTimesScoreAndStarsAtTheLevelsThresholds()
	{
		var context = LevelScene.Load("10");
		var game = Game.game;
		Assert.Equal(2, game.allPatrons.Count);
		Assert.Equal(3, game.allSeats.Count);
		Assert.Equal(3, game.allObstacels.Count);
		Assert.Equal("Kid", game.allPatrons[0].GetComponent<Patron>().config.id);
		bool? won = null;
		context.Get<LevelWon>().AddListener(massive => won = massive);
		LevelScene.StartGameplay();
		Assert.Equal(Game.State.PLAYING, game.state);
		// StartGameplay's run already ticks the level countdown, so time left is under 60.
		Assert.True(game.levelTimeLeft < 60);

		LevelScene.WalkToPatron(0);
		World.Run(3);
		Assert.Equal(3, game.mealsEaten);
		Assert.Equal(3 * 10, game.score);
		// Three meals from patron 0 score 10 each and earn the first star. Six meals reach star
		// index 3, with the HUD score text "6" and the third checkpoint's star full.
		Assert.Equal(1, game.levelData.starsEarned);

		LevelScene.WalkToPatron(1);
		World.Run(3);
		Assert.Equal(6, game.mealsEaten);
		Assert.Equal(6 * 10, game.score);
		Assert.Equal(3, game.levelData.currentStarIndex);
		Assert.True(won);
		var ui = Object.FindObjectOfType<LevelUI>();
		Assert.Equal("6", ui.scoreText.text);
		Assert.Equal(ui.LevelProgress.Star_Full, ui.LevelProgress.ThirdCheckpoint.GetComponentInChildren<UnityEngine.UI.Image>().sprite);
	}
}
