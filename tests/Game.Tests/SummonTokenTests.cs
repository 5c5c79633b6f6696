/*
 * Checks the level's power-up button. With one SummonTom token, a click spends it, starts one Tom
 * run, moves the distracting friend to its spot and sets the watcher dancing. With no token left,
 * a second click changes nothing.
 */
using TabTale;
using UnityEngine;
using Xunit;

public class SummonTokenTests
{
	[Fact]
	public void ThePowerUpButtonSpendsATokenOnTheFriendWhoDistractsTheWatcherAndWithoutATokenNothingHappens()
	{
		// The token is added in the load callback, so it exists before gameplay starts.
		var context = LevelScene.Load("3", c => c.Get<ItemServices>().AddSummonTom(1));
		var runs = 0;
		context.Get<TomRunStarted>().AddListener(() => runs++);
		LevelScene.StartGameplay();
		var ui = Object.FindObjectOfType<LevelUI>();
		var items = context.Get<ItemServices>();
		var friend = Object.FindObjectOfType<DistractingFriend>();

		ui.OnClickHandlerPowerUp();
		Assert.Equal(0, items.GetQuantityForItem("SummonTom"));
		Assert.Equal(1, runs);
		World.Run(1.5f);
		Assert.Equal(new Vector3(2.3f, 14, 90), friend.transform.position);
		Assert.Equal(WatcherBeam.State.DANCING, Game.game.watcherBeam.state);

		// Seven more seconds end the dance, so the later click is made while the watcher is not
		// dancing and the unchanged run count comes from the empty stock.
		World.Run(7);
		Assert.NotEqual(WatcherBeam.State.DANCING, Game.game.watcherBeam.state);
		ui.OnClickHandlerPowerUp();
		Assert.Equal(0, items.GetQuantityForItem("SummonTom"));
		Assert.Equal(1, runs);
	}
}
