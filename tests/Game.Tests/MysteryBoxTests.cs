using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class MysteryBoxTests
{
	/// <summary>A roll that drops a box (under 30 of 100) and a regular one (10 or over).</summary>
	static readonly int Lucky = Enumerable.Range(0, 1000).First(seed =>
	{
		var random = new System.Random(seed);
		return random.Next(0, 100) < 30 && random.Next(0, 100) >= 10;
	});

	/// <summary>The open box's reward view as the player goes through it: tap, the box opens (its animation), the prize shows, tap again.</summary>
	static string GoThrough(ModalMysteryBoxRewardView view)
	{
		view.OnDiplayTapClicked();
		view.normalBox.GetComponent<MysteryBoxAnimatorDispatch>().OpenBoxFinish();
		World.Run(2.5f);
		view.OnDiplayTapClicked();
		return view.prizeAmount.text;
	}

	[Fact]
	public void ABoxSpawnedInTheLevelIsPickedAndAtTheLevelsEndEachBoxOpensInTurnForAPrize()
	{
		var context = LevelScene.Load("11", c => c.Get<InventoryStateModel>().IncreaseQuantity("MysteryBoxPremium", 1));
		var inventory = context.Get<InventoryStateModel>();
		var coins = context.Get<CurrencyStateModel>();
		LevelScene.StartGameplay();
		while (Game.game.allSeats.All(s => s.pickup == null))
		{
			Random.InitState(Lucky);
			Engine.RunFrames(1);
		}
		var seat = Game.game.allSeats.Single(s => s.pickup != null);
		Assert.Equal("mystery", seat.pickup.pickupType);
		Game.game.hero.StartWalkingToSeat(seat);
		World.Run(2);
		Assert.Null(seat.pickup);
		Assert.Equal(1, inventory.GetQuantity("MysteryBox"));

		var balance = (coins.GetCurrencyAmount(Currency.SOFT), coins.GetCurrencyAmount(Currency.HARD), inventory.GetQuantity("SummonTom"));
		LevelScene.WalkToPatron(0);
		World.Run(3);
		LevelScene.WalkToPatron(1);
		World.Run(8.5f);
		Assert.Equal(0, inventory.GetQuantity("MysteryBox"));
		Assert.Equal(1, inventory.GetQuantity("MysteryBoxPremium"));
		var (soft, hard, tokens) = (coins.GetCurrencyAmount(Currency.SOFT) - balance.Item1, coins.GetCurrencyAmount(Currency.HARD) - balance.Item2, inventory.GetQuantity("SummonTom") - balance.Item3);
		var view = Object.FindObjectOfType<ModalMysteryBoxRewardView>();
		Assert.True(view.normalBox.activeSelf);
		Assert.Equal(soft > 0 ? soft + " COINS! " : hard > 0 ? hard + " CASH! " : tokens + " TOKEN!", GoThrough(view));

		Object.FindObjectOfType<LevelUIAnimEvents>().AnimEventMysteryBoxRewardViewAnimationOutFinished();
		World.Run(0.1f);
		Assert.Equal(0, inventory.GetQuantity("MysteryBoxPremium"));
		view = Object.FindObjectOfType<ModalMysteryBoxRewardView>();
		Assert.True(view.premiumBox.activeSelf);
		Assert.Null(Object.FindObjectOfType<ModalPopupEndScreen>());
	}
}
