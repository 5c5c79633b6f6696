/*
 * Drives the pre-level booster offer in level "3" through its two ways of granting the SummonTom
 * token: paying soft currency and watching a rewarded video. Both tests get the offer from Offer.
 * Offer sets the network check online, seeds Unity's random generator, then fires the objective
 * message's slide-in event and looks up the popup that results. Each test then checks the coin
 * balance and the item quantity before and after the purchase.
 */
using System.Linq;
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using Xunit;

public class BoosterTests
{
	/// <summary>Online, the objective message slides in and the booster offer's roll (over 50 of 0..100) comes up.</summary>
	static ModalPopupPrelevelBooster Offer(GameContext context)
	{
		context.Get<NetworkCheck>().Online = true;
		// Searches seeds 0..99 for the first whose System.Random first draw from Next(0, 101) is
		// over 50, and passes that seed to Random.InitState before the slide-in event triggers the
		// offer's roll.
		Random.InitState(Enumerable.Range(0, 100).First(seed => new System.Random(seed).Next(0, 101) > 50));
		Object.FindObjectOfType<LevelUIAnimEvents>().AnimEventObjectiveMsgSlideInFinished();
		return Object.FindObjectOfType<ModalPopupPrelevelBooster>();
	}

	[Fact]
	public void BuyingThePreLevelBoosterForCoinsChargesItsCostAndGrantsTheTokenThenTheLevelStarts()
	{
		// The callback runs on the map before the level loads, so the level starts with max level
		// 2 already recorded.
		var context = LevelScene.Load("3", c => c.Get<ProgressStateModel>().SetMaxLevel(2));
		var coins = context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT);
		var booster = Offer(context);

		booster.OnClickHandlerBuyForCoins();
		Assert.Equal(coins - 150, context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
		Assert.Equal(1, context.Get<ItemServices>().GetQuantityForItem("SummonTom"));
		// The purchase alone leaves the game in SHOWING_PRE_BOOSTER. PLAYING is reached only after
		// the booster's out-animation event, 0.4 simulated seconds, and the notification's
		// AnimaOutFinish.
		Assert.Equal(Game.State.SHOWING_PRE_BOOSTER, Game.game.state);

		booster.GetComponent<LevelUIAnimEvents>().AnimEventPreLevelBoosterAnimOutFinised();
		World.Run(0.4f);
		Object.FindObjectOfType<ModalBoosterNotification>().AnimaOutFinish();
		Assert.Equal(Game.State.PLAYING, Game.game.state);
	}

	[Fact]
	public void TheBoostersWatchButtonAsksForAVideoWhoseRewardIsTheToken()
	{
		var context = LevelScene.Load("3", c => c.Get<ProgressStateModel>().SetMaxLevel(2));
		((RewardedAdsService)context.Get<IRewardedAds>()).Ready = true;
		var coins = context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT);
		// With the ads service marked Ready on the line above, the watch button dispatches
		// RequestRewardedAdsSignal; this listener keeps the element it asks for.
		GameElementData requested = null;
		context.Get<RequestRewardedAdsSignal>().AddListener(reward => requested = reward);
		var booster = Offer(context);

		booster.OnClickHandlerWatch();
		Assert.Equal("SummonTom", requested.key);
		World.Run(1);
		// A full simulated second passes without the token. It is granted only when
		// RewardedAdResultSignal carries success true with the requested element, and no coins are
		// spent.
		Assert.Equal(0, context.Get<ItemServices>().GetQuantityForItem("SummonTom"));
		context.Get<RewardedAdResultSignal>().Dispatch(true, requested);
		Assert.Equal(1, context.Get<ItemServices>().GetQuantityForItem("SummonTom"));
		Assert.Equal(coins, context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
	}
}
