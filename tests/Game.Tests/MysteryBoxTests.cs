using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MysteryBoxTests
{
	/// <summary>A roll that drops a box (under 30 of 100) and a regular one (10 or over).</summary>
	static readonly int Lucky = Enumerable.Range(0, 1000).First(seed =>
	{
		var random = new System.Random(seed);
		return random.Next(0, 100) < 30 && random.Next(0, 100) >= 10;
	});

	/// <summary>The open box's reward view as the player goes through it: tap, the box opens (its animation), the prize shows, its prize list is seen, tap again.</summary>
	static string GoThrough(GameContext context, ModalMysteryBoxRewardView view)
	{
		view.OnDiplayTapClicked();
		view.normalBox.GetComponent<MysteryBoxAnimatorDispatch>().OpenBoxFinish();
		World.Run(2.5f);
		SeePrizeList(context, view, "MysteryBoxNormal");
		view.OnDiplayTapClicked();
		return view.prizeAmount.text;
	}

	/// <summary>The prizes button opens the box's prize list: each listed reward row of the box shows in its rarity's panel with its description and quantity; the list closes after its out animation.</summary>
	static void SeePrizeList(GameContext context, ModalMysteryBoxRewardView view, string box)
	{
		view.OnPrizesButtonCliced();
		var list = Object.FindObjectOfType<ModalMysteryBoxPrizeListView>();
		var items = context.Get<ItemConfigModel>();
		foreach (var row in context.Get<RewardService>().RewardsList(box))
		{
			var props = items.GetProperties(row.id).ToDictionary(p => p.id, p => p.value);
			if (!bool.Parse(props["visibleInPrizeList"])) continue;
			Assert.Contains(list.transform.Find(props["rarity"] + "_PANEL/ScrollView/ViewPort/ListOfItems").Cast<Transform>(), item =>
				item.Find("Description").GetComponent<Text>().text == props["description"]
				&& item.Find("Amount").GetComponent<Text>().text.TrimStart('x') == items.GetQuantity(row.id).ToString());
		}
		list.OnCloseButtomCliced();
		list.GetComponent<LevelUIAnimEvents>().AnimEventMysteryBoxPrizeListViewAnimationOutFinished();
		World.Run(0.1f);
		Assert.Null(Object.FindObjectOfType<ModalMysteryBoxPrizeListView>());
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
		Assert.Equal(soft > 0 ? soft + " COINS! " : hard > 0 ? hard + " CASH! " : tokens + " TOKEN!", GoThrough(context, view));

		view.GetComponent<LevelUIAnimEvents>().AnimEventMysteryBoxRewardViewAnimationOutFinished();
		World.Run(0.1f);
		Assert.Equal(0, inventory.GetQuantity("MysteryBoxPremium"));
		view = Object.FindObjectOfType<ModalMysteryBoxRewardView>();
		Assert.True(view.premiumBox.activeSelf);
		SeePrizeList(context, view, "MysteryBoxPremium");
		Assert.Null(Object.FindObjectOfType<ModalPopupEndScreen>());
	}
}
