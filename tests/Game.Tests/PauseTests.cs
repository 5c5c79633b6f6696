/*
 * Drives a loaded level's pause panel. Pausing must hold the timer still. Resuming shows a
 * three-two-one countdown that keeps the game paused until it ends. Quitting from the panel costs
 * a life, records a lost match and asks the loader for the map.
 */
using TabTale;
using UnityEngine;
using Xunit;

public class PauseTests
{
	[Fact]
	public void PausingFreezesTheLevelAndResumingCountsThreeTwoOneBeforeItGoesOn()
	{
		var context = LevelScene.Load("3");
		LevelScene.StartGameplay();
		Object.FindObjectOfType<LevelUI>().OnClickHandlerPause();
		var pause = Object.FindObjectOfType<ModalPopupPausePanel>();
		Assert.NotNull(pause);
		Assert.True(Game.game.isPaused);
		var timeLeft = Game.game.levelTimeLeft;
		World.Run(2);
		// Two seconds of frames pass while paused, so an unchanged time left shows the timer is
		// frozen.
		Assert.Equal(timeLeft, Game.game.levelTimeLeft);

		pause.OnClickHandlerResume();
		var countdown = Object.FindObjectOfType<ModalBigCountdown>();
		// The 0.3 s offset puts each check inside a digit's second, away from the moment the
		// digits switch.
		World.Run(0.3f);
		foreach (var shown in new[] { countdown.countdownThree, countdown.countdownTwo, countdown.countdownOne })
		{
			Assert.True(shown.activeSelf);
			Assert.True(Game.game.isPaused);
			World.Run(1);
		}
		// After the three seconds the countdown has closed and the clock runs again.
		Assert.False(Game.game.isPaused);
		Assert.Null(Object.FindObjectOfType<ModalBigCountdown>());
		Assert.True(Game.game.levelTimeLeft < timeLeft);
	}

	[Fact]
	public void QuittingFromThePauseCostsALifeLosesTheMatchAndGoesBackToTheMap()
	{
		var context = LevelScene.Load("5");
		var energy = context.Get<EnergySystemService>();
		var lives = energy.Energy;
		LevelScene.StartGameplay();
		Object.FindObjectOfType<LevelUI>().OnClickHandlerPause();
		Object.FindObjectOfType<ModalPopupPausePanel>().OnClickHandlerQuit();
		Assert.Equal(lives - 1, energy.Energy);
		Assert.Equal(MatchStatus.Lost, context.Get<MatchStateModel>().MatchStatus);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal("Map", LevelLoader.Loader.toLoad);
	}
}
