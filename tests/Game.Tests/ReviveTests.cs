/*
 * Times a level out and checks the revive offer. TimedOut loads the level with the rewarded ad's
 * readiness set and runs the optional setup. It then starts play, runs the optional action and
 * lets three seconds pass beyond the level's total time. Each test then checks the popup, the end
 * screen or the free revive.
 */
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using Xunit;

public class ReviveTests
{
	static GameContext TimedOut(string level, bool adReady, System.Action<GameContext> before = null, System.Action play = null)
	{
		var context = LevelScene.Load(level, c =>
		{
			((RewardedAdsService)c.Get<IRewardedAds>()).Ready = adReady;
			if (before != null) before(c);
		});
		LevelScene.StartGameplay();
		if (play != null) play();
		// The three extra seconds let the time-out and its popup happen before the checks.
		World.Run(Game.game.levelTotalTime + 3);
		return context;
	}

	[Fact]
	public void ContinuingWithAVideoRevivesTheLevelWithTheReviveTime()
	{
		var context = TimedOut("12", true);
		Assert.Equal(Game.State.WAITING_FOR_REVIVE, Game.game.state);
		var revive = Object.FindObjectOfType<ModalPopupRevive>();
		Assert.Equal("Time out!", revive.reviveTitle.text);
		var events = revive.GetComponent<LevelUIAnimEvents>();
		events.AnimEventReviveAnimationInFinished();
		GameElementData requested = null;
		// The listener keeps the reward that the continue button requests, so the ad result can be
		// sent back with that same reward.
		context.Get<RequestRewardedAdsSignal>().AddListener(reward => requested = reward);

		revive.OnClickHandlerContinue();
		// A success for the requested reward, followed by the out animation's end, stands for a
		// watched video.
		context.Get<RewardedAdResultSignal>().Dispatch(true, requested);
		events.AnimEventReviveAnimationOutFinished();
		Assert.Equal(Game.State.PLAYING, Game.game.state);
		// The revive gives 15 seconds; one second later about 14 are left, which shows the clock
		// runs again.
		Assert.Equal(15, Game.game.levelTimeLeft, 0.01);
		World.Run(1);
		Assert.Equal(14, Game.game.levelTimeLeft, 0.1);
	}

	[Fact]
	public void TheFirstTwoLevelsNeverOfferARevive()
	{
		// Level 2's summon tutorial waits until the friend is called.
		TimedOut("2", true, play: () => Object.FindObjectOfType<LevelUI>().OnClickHandlerPowerUp());
		Assert.Null(Object.FindObjectOfType<ModalPopupRevive>());
		Assert.Equal(Game.State.SHOWING_ENDSCREEN, Game.game.state);
	}

	[Fact]
	public void ClosingTheReviveFailsTheLevelForGood()
	{
		TimedOut("12", true);
		var revive = Object.FindObjectOfType<ModalPopupRevive>();
		revive.CloseButton();
		revive.GetComponent<LevelUIAnimEvents>().AnimEventReviveAnimationOutFinished();
		Assert.Equal(Game.State.SHOWING_ENDSCREEN, Game.game.state);
		Assert.Equal("Time out!", Object.FindObjectOfType<ModalPopupEndScreen>().loseTitle.GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void TheKingsCostumeRevivesForFreeOnceALevel()
	{
		TimedOut("12", false, c =>
		{
			c.Get<InventoryStateModel>().IncreaseQuantity("CostumeKing", 1);
			c.Get<InventoryStateModel>().SetItemInUse("CostumeKing");
		});
		Assert.Equal(Game.State.PLAYING, Game.game.state);
		// With no ad ready, the costume still revives. The time left may be anywhere from 12 to
		// 15, allowing for frames already run after the revive.
		Assert.InRange(Game.game.levelTimeLeft, 12, 15);

		// A second time-out ends the level, so the costume's revive is used only once.
		World.Run(15 + 3);
		Assert.Equal(Game.State.SHOWING_ENDSCREEN, Game.game.state);
	}
}
