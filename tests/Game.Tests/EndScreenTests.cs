/*
 * Tests the end screen: a three-star win on level "10" paid on Next, and a replay that pays only
 * new stars with boosts applied. It also covers retry against exit after a fail, and which levels
 * take a life on a final fail. Win feeds both patrons and waits past the end animation. Press
 * fires the slide-in event, lets the count-up run three seconds, calls the chosen button, then
 * fires the slide-out event. The payout and the scene to load are checked after that.
 */
using TabTale;
using UnityEngine;
using Xunit;

public class EndScreenTests
{
	static void Win()
	{
		LevelScene.WalkToPatron(0);
		World.Run(3);
		LevelScene.WalkToPatron(1);
		World.Run(3);
		// Half a second beyond levelEndAnimationDuration, so the end screen exists before Press
		// looks it up.
		World.Run(Game.levelEndAnimationDuration + 0.5f);
	}

	/// <summary>The end screen slides in, counts up, then the player presses a button and it slides out (the animation events).</summary>
	static ModalPopupEndScreen Press(System.Action<ModalPopupEndScreen> button)
	{
		var end = Object.FindObjectOfType<ModalPopupEndScreen>();
		var events = end.GetComponent<LevelUIAnimEvents>();
		events.AnimEventEndScreenSlideInFinished();
		World.Run(3);
		button(end);
		events.AnimEventEndScreenAnimationOutFinished();
		return end;
	}

	[Fact]
	public void NextOnAWinsEndScreenPaysTheStarBonusWithTheCollectedCoinsStoresTheStarsAndGoesToTheMap()
	{
		var context = LevelScene.Load("10");
		var currency = context.Get<CurrencyStateModel>();
		var coins = currency.GetCurrencyAmount(Currency.SOFT);
		LevelScene.StartGameplay();
		Win();
		var collected = Game.game.softCurrencyCollectedInLevel;
		Assert.True(collected >= 2 * 25);

		var end = Press(e => e.OnClickHandlerNextLevel());
		// The star bonus is 10, 20 and 30 for the three stars, plus the coins collected; e.g. with
		// 50 collected the text reads "110".
		Assert.Equal((10 + 20 + 30 + collected).ToString(), end.earnedCoinsText.text);
		Assert.Equal(coins + 10 + 20 + 30 + collected, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.Equal(3, context.Get<LevelStateModel>().GetLevelProgress("10", Game.LevelProgress.LEVEL_STARS).value);
		Assert.Equal("Map", LevelLoader.Loader.toLoad);
	}

	[Fact]
	public void AReplayPaysOnlyTheNewStarsAndTheOutfitThenTheDoublerScaleTheCoins()
	{
		var context = LevelScene.Load("10", c =>
		{
			var stars = new LevelStateData { id = "10" };
			stars.SetProgress(Game.LevelProgress.LEVEL_STARS.ToString(), 1);
			c.Get<LevelStateModel>().SetLevel(stars);
			c.Get<InventoryStateModel>().IncreaseQuantity("PirateOutfit", 1);
			c.Get<InventoryStateModel>().SetItemInUse("PirateOutfit");
			c.Get<InventoryStateModel>().IncreaseQuantity("CoinDoubler", 1);
		});
		var currency = context.Get<CurrencyStateModel>();
		var coins = currency.GetCurrencyAmount(Currency.SOFT);
		LevelScene.StartGameplay();
		Win();
		int total = 20 + 30 + Game.game.softCurrencyCollectedInLevel;
		// Starting from one star, only stars two and three pay (20 + 30). total / 2 is integer
		// division, adding half again. The doubler then doubles the sum: 50 collected gives 100,
		// then 150, then 300 paid.
		total += total / 2;
		Press(e => e.OnClickHandlerNextLevel());
		Assert.Equal(coins + 2 * total, currency.GetCurrencyAmount(Currency.SOFT));
	}

	[Theory]
	[InlineData(true, "Game")]
	[InlineData(false, "Map")]
	public void AfterAFailRetryRestartsTheLevelAndExitGoesBackToTheMap(bool retry, string scene)
	{
		var context = LevelScene.Load("4");
		LevelScene.StartGameplay();
		LevelScene.WalkToPatron(0);
		World.Run(6);
		Press(end => { if (retry) end.OnClickHandlerRetry(); else end.OnClickHandlerExit(); });
		Assert.Equal(scene, LevelLoader.Loader.toLoad);
		// Retry leaves the match Playing for the reloaded "Game" scene; exit records it as Lost
		// and loads "Map".
		Assert.Equal(retry ? MatchStatus.Playing : MatchStatus.Lost, context.Get<MatchStateModel>().MatchStatus);
	}

	[Theory]
	[InlineData("4", 0, 0)]
	[InlineData("14", 1, 1)]
	public void AFinalFailCostsALifeOnlyOnTheMapsLevelsThatUseEnergy(string level, int patron, int lives)
	{
		var context = LevelScene.Load(level);
		var energy = context.Get<EnergySystemService>();
		var before = energy.Energy;
		LevelScene.StartGameplay();
		LevelScene.WalkToPatron(patron);
		World.Run(6);
		Assert.Equal(Game.State.SHOWING_ENDSCREEN, Game.game.state);
		Assert.Equal(before - lives, energy.Energy);
	}
}
