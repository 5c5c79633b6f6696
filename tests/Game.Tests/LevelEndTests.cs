/*
 * LevelEndTests and GameModeTests check how levels end: a timeout in level "1", and each game
 * mode's objective failing or being met. Failures records LevelFailed causes in the order they
 * arrive. Comparing it with a one-element array therefore checks that exactly one failure
 * happened, with that cause.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class LevelEndTests
{
	[Fact]
	public void RunningOutOfTimeFailsTheLevelOnTheHudAndOpensTheEndScreen()
	{
		var context = LevelScene.Load("1");
		var failed = LevelScene.Failures(context);
		LevelScene.StartGameplay();
		var ui = Object.FindObjectOfType<LevelUI>();
		World.Run(30);
		// Thirty seconds in, the HUD timer reads 00:30.
		Assert.Equal("00:30", ui.levelTimer.text);

		// Thirty-one more seconds pass zero. One FAIL_TIME_OUT is recorded, the timer clamps at
		// 00:00 and the fail cause reads "TIME OUT!". Three seconds later the end screen's lose
		// title reads "Time out!".
		World.Run(31);
		Assert.Equal(new[] { Game.LevelEndCause.FAIL_TIME_OUT }, failed);
		Assert.Equal("00:00", ui.levelTimer.text);
		Assert.True(ui.failCauseText.gameObject.activeSelf);
		Assert.Equal("TIME OUT!", ui.failCauseText.text);

		World.Run(3);
		Assert.Equal(Game.State.SHOWING_ENDSCREEN, Game.game.state);
		Assert.Equal("Time out!", Object.FindObjectOfType<ModalPopupEndScreen>().loseTitle.GetComponent<UnityEngine.UI.Text>().text);
	}
}

public class GameModeTests
{
	[Fact]
	public void AnAngryPatronFailsAngerManagementsObjective()
	{
		var context = LevelScene.Load("4");
		var failed = LevelScene.Failures(context);
		LevelScene.StartGameplay();
		// Requirements hold at the start. One angry patron breaks them and shows that patron's x
		// mark.
		Assert.True(Game.game.levelRequirementsMet());
		var patron = LevelScene.WalkToPatron(0);
		World.Run(3.5f);
		Assert.Equal(PatronConfigData.Mood.ANGRY, patron.data.mood);
		Assert.Equal(new[] { Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED }, failed);
		Assert.False(Game.game.levelRequirementsMet());
		Assert.True(patron.xMark.gameObject.activeSelf);
		Assert.Equal("Don't activate car alarms", Object.FindObjectOfType<LevelUI>().failCauseText.text);
	}

	[Fact]
	public void APatronLeavingFailsFirstToFinishsObjective()
	{
		var context = LevelScene.Load("14");
		var failed = LevelScene.Failures(context);
		LevelScene.StartGameplay();
		World.Run(6);
		Assert.Equal(new[] { Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED }, failed);
		// Level "14" fails when a patron leaves: the left x mark shows and one patron remains.
		Assert.True(Game.game.patronLeftXMark.gameObject.activeSelf);
		Assert.Single(Game.game.allPatrons);
	}

	[Fact]
	public void AllPatronsGoneFailsTheLevel()
	{
		var context = LevelScene.Load("18");
		var failed = LevelScene.Failures(context);
		LevelScene.StartGameplay();
		World.Run(15);
		Assert.Empty(Game.game.allPatrons);
		Assert.Equal(new[] { Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT }, failed);
		// Level "18" fails with FAIL_ALL_PATRONS_LEFT once every patron is gone after fifteen
		// seconds.
		Assert.Equal("ALL CLIENTS LEFT!", Object.FindObjectOfType<LevelUI>().failCauseText.text);
	}

	[Fact]
	public void BellyRumblesHungerIsFedByMealsUpToItsStartAndFailsWhenEmpty()
	{
		var context = LevelScene.Load("16");
		var failed = LevelScene.Failures(context);
		var hunger = new System.Collections.Generic.List<float>();
		context.Get<HungerChanged>().AddListener(hunger.Add);
		LevelScene.StartGameplay();
		LevelScene.WalkToPatron(0);
		World.Run(1.5f);
		Assert.True(Game.game.mealsEaten > 0);
		// Meals refill hunger, so more than 18 seconds remain and the cheat bar pointer sits
		// beyond x 100.
		Assert.True(Game.game.levelTimeLeft > 18);
		Assert.True(Game.game.levelRequirementsMet());
		Assert.NotEmpty(hunger);
		Assert.True(Object.FindObjectOfType<LevelUI>().cheatBarSliderPointer.transform.localPosition.x > 100);

		Game.game.hero.StartWalkingToSeat(Game.game.hero.data.startSeat);
		// With the hero back at its start seat and 25 seconds run, hunger runs out as
		// FAIL_TIME_OUT and requirements no longer hold.
		World.Run(25);
		Assert.Equal(new[] { Game.LevelEndCause.FAIL_TIME_OUT }, failed);
		Assert.False(Game.game.levelRequirementsMet());
	}

	[Fact]
	public void AngerXClientsIsMetOnceEnoughPatronsAreAngry()
	{
		var context = LevelScene.Load("17");
		var angry = 0;
		// The listener keeps the latest count. One angry patron is not enough in level "17"; two
		// meet the objective.
		context.Get<AngryPatronsNewCount>().AddListener((count, patron) => angry = count);
		LevelScene.StartGameplay();
		LevelScene.WalkToPatron(0);
		World.Run(3);
		Assert.Equal(1, angry);
		Assert.False(Game.game.levelRequirementsMet());
		LevelScene.WalkToPatron(1);
		World.Run(3);
		Assert.Equal(2, angry);
		Assert.True(Game.game.levelRequirementsMet());
	}

	[Fact]
	public void TimeOutWithTheFirstStarsMealsIsAFeebleWin()
	{
		var context = LevelScene.Load("10");
		bool? won = null;
		context.Get<LevelWon>().AddListener(massive => won = massive);
		LevelScene.StartGameplay();
		LevelScene.WalkToPatron(0);
		World.Run(1.4f);
		Game.game.hero.StartWalkingToSeat(Game.game.hero.data.startSeat);
		// Feeding patron 0 for only 1.4 seconds gives two meals. The sixty seconds then time out,
		// and LevelWon reports false, a feeble win.
		World.Run(60);
		Assert.Equal(2, Game.game.mealsEaten);
		Assert.False(won);
	}
}
