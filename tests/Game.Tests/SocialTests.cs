/*
 * Tests the Facebook sign-in rewards in the booted game context. One test goes from the costume
 * screen's Facebook button, through the prompt, to the login-completed signal. The other calls the
 * reward service directly. Both check one grant of 500 soft currency, three SummonTom tokens and
 * the CostumeAgentTom costume.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class SocialTests
{
	[Fact]
	public void SigningInFromThePromptGivesTheSignInRewards()
	{
		var context = ShopTests.Boot();
		CostumeTests.MapImages();
		// Social networking is allowed in saved preferences and the network check is set online
		// before the costume screen opens, so the Facebook purchase part is expected to show at
		// 21.
		PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
		context.Get<NetworkCheck>().Online = true;
		var inventory = context.Get<InventoryStateModel>();
		var currency = context.Get<CurrencyStateModel>();
		// The soft balance is read before any reward, so later checks can compare against it plus
		// 500.
		int soft = currency.GetCurrencyAmount(Currency.SOFT);
		var costumes = CostumeTests.OpenCostumes(context);
		CostumeTests.Select(costumes, "CostumeAgentTom");
		Assert.True(costumes.buyPartFacebook.activeSelf);

		costumes.OnClickHandlerFacebook();
		var prompt = Object.FindObjectOfType<ModalPopupPrompt>();
		Assert.True(prompt.faceBookGift.activeSelf);
		Assert.Equal("x500", prompt.rewardSoftCurrencyNumberText.text);
		prompt.OnFacebookButtonClick();
		// Clicking the prompt's button grants nothing yet; the rewards come only after the
		// login-completed signal is dispatched next.
		Assert.False(inventory.HasItem("FbConnect"));
		context.Get<SocialNetworkLoginCompletedSignal>().Dispatch(true, "player");

		Assert.True(inventory.ItemInUse("FbConnect"));
		Assert.Equal(soft + 500, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.Equal(3, inventory.GetQuantity("SummonTom"));
		Assert.True(inventory.HasItem("CostumeAgentTom"));
		// After 0.1 s of frames the prompt's closing animation event is fired by hand, and only
		// then is its modal handle cleared.
		World.Run(0.1f);
		prompt.GetComponent<MapUIAnimEvents>().AnimEventPromptPopupAnimationOutFinished();
		Assert.Null(prompt.GetComponent<AppModalView>().Handle);
	}

	[Fact]
	public void TheSignInRewardsAreGivenOnceAndTheirCostumeCanBeWorn()
	{
		var context = ShopTests.Boot();
		CostumeTests.MapImages();
		PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
		var inventory = context.Get<InventoryStateModel>();
		var currency = context.Get<CurrencyStateModel>();
		int soft = currency.GetCurrencyAmount(Currency.SOFT);

		// The second call leaves the amounts unchanged, as the assertions at 52 and 53 check: one
		// grant of 500 and three tokens.
		context.Get<GeneralServices>().GiveTheFbRewardsToPlayer();
		context.Get<GeneralServices>().GiveTheFbRewardsToPlayer();
		Assert.Equal(soft + 500, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.Equal(3, inventory.GetQuantity("SummonTom"));

		// A prompt popup is queued and its start signal dispatched after the rewards were granted;
		// no ModalPopupPrompt is then found, so the prompt does not show once the rewards are
		// owned.
		context.Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked));
		context.Get<PromptModalStarted>().Dispatch(true, false);
		World.Run(0.1f);
		Assert.Null(Object.FindObjectOfType<ModalPopupPrompt>());

		var costumes = CostumeTests.OpenCostumes(context);
		CostumeTests.Select(costumes, "CostumeAgentTom");
		// With the costume owned, the screen shows its switch part instead of the Facebook
		// purchase part.
		Assert.True(costumes.buyPartSwitch.activeSelf);
		Assert.False(costumes.buyPartFacebook.activeSelf);
	}
}
