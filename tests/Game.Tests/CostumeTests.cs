/*
 * Exercises the costume popup and the yearbook catalog on a booted shop context. MapImages builds
 * the image holder the popup draws from and is called before OpenCostumes. OpenCostumes adds the
 * popup prefab through the modality manager, dispatches the started signal and looks the popup up
 * after a short run. Select clicks the one listed item whose data id matches. The tests check
 * which purchase panel each costume shows and how switching or buying changes inventory, currency
 * and the selected cheater. They also check that too few coins lead to the shop's Coins tab and
 * that yearbook phases unlock by max level.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class CostumeTests
{
	/// <summary>The map scene's image holder, which the costume popup takes its images from.</summary>
	internal static void MapImages()
	{
		// returnPoint and shopImages are assigned before any image is made, because the loop below
		// appends to the list.
		var holder = new GameObject("MapImagesHolder").AddComponent<MapImagesHolder>();
		holder.returnPoint = new GameObject("ReturnPoint");
		holder.shopImages = new System.Collections.Generic.List<UnityEngine.UI.Image>();
		// The prize images the mystery box view puts on its holder.
		foreach (var name in new[] { "soft_currency_mystery_box", "hard_currency_mystery_box", "tom_token" })
		{
			var image = new GameObject(name, typeof(RectTransform)).AddComponent<UnityEngine.UI.Image>();
			// Passing false to SetParent keeps the image's local layout instead of keeping its
			// world position under the holder.
			image.transform.SetParent(holder.transform, false);
			holder.shopImages.Add(image);
		}
	}

	/// <summary>Opens the costume popup as the map's Me button does.</summary>
	internal static ModalPopupCharacterSelection OpenCostumes(GameContext context)
	{
		context.Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/CharacterSelectionPopup", IModalMaskType.Masked));
		context.Get<CharacterSelectionModalStarted>().Dispatch();
		// Lets 0.2 simulated seconds pass before the lookup; FindObjectOfType returns null if the
		// popup is not yet in the scene.
		World.Run(0.2f);
		return Object.FindObjectOfType<ModalPopupCharacterSelection>();
	}

	internal static void Select(ModalPopupCharacterSelection popup, string costume)
	{
		// Passing true includes inactive items, and Single throws if zero or several items carry
		// the id, so a misspelt or duplicated costume fails here.
		popup.GetComponentsInChildren<ItemCharacter>(true).Single(c => c.itemData.id == costume).OnClickHandlerCharacterSelect();
	}

	[Fact]
	public void SwitchingWearsTheCostumeAndBuyingChargesIt()
	{
		var context = ShopTests.Boot();
		MapImages();
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;
		var inventory = context.Get<InventoryStateModel>();
		var currency = context.Get<CurrencyStateModel>();
		inventory.IncreaseQuantity("CostumeClassicTom", 1);
		inventory.SetItemInUse("CostumeClassicTom");
		// Classic Tom starts owned and worn; Taffy Classic is owned but not worn, so selecting it
		// should offer a switch, not a purchase.
		inventory.IncreaseQuantity("CostumeTaffyClassic", 1);

		var popup = OpenCostumes(context);
		popup.OnClickHandlerDances();
		Select(popup, "CostumeTaffyClassic");
		Assert.True(popup.buyPartSwitch.activeSelf);
		// Switching wears the selected costume, takes off the previous one, moves selectedCheater
		// to TAMMY and closes the popup.
		popup.OnClickHandlerSwitch();
		World.Run(0.1f);
		Assert.True(inventory.ItemInUse("CostumeTaffyClassic"));
		Assert.False(inventory.ItemInUse("CostumeClassicTom"));
		Assert.Equal(GameDefinitions.Cheaters.TAMMY, GameDefinitions.selectedCheater);
		Assert.Null(Object.FindObjectOfType<ModalPopupCharacterSelection>());

		// Adding 500 and paying the 500 price leaves 300, so the booted balance is 300 before this
		// top-up. The second test checks this same 300.
		currency.IncreaseCurrency(Currency.SOFT, 500);
		popup = OpenCostumes(context);
		popup.OnClickHandlerGarfield();
		Select(popup, "CostumeRockerTom");
		Assert.Equal("500", popup.priceStandard.text);
		popup.OnclickHandlerBuy();
		World.Run(0.1f);
		Assert.Equal(300, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.True(inventory.ItemInUse("CostumeRockerTom"));
		Assert.Equal(GameDefinitions.Cheaters.TOM, GameDefinitions.selectedCheater);
		// Buying also advances the New_Look achievement by one and switches the cheater back to
		// TOM for a Tom costume.
		Assert.Equal(1, context.Get<AchievementStateModel>().GetAchievementProgress("New_Look"));
	}

	[Fact]
	public void ACostumeShowsWhatItNeedsAndTooFewCoinsLeadToTheCoinsTab()
	{
		var context = ShopTests.Boot();
		MapImages();
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;
		var inventory = context.Get<InventoryStateModel>();
		inventory.IncreaseQuantity("CostumeClassicTom", 1);
		inventory.SetItemInUse("CostumeClassicTom");
		inventory.IncreaseQuantity("CostumeRockerTom", 1);
		var popup = OpenCostumes(context);

		// The worn costume shows the in-use panel. An owned, unworn costume shows the switch panel
		// and hides the standard buy panel.
		Assert.True(popup.buyPartInUse.activeSelf);
		Select(popup, "CostumeRockerTom");
		Assert.True(popup.buyPartSwitch.activeSelf);
		Assert.False(popup.buyPartStandardBuy.activeSelf);
		Assert.DoesNotContain(popup.GetComponentsInChildren<ItemCharacter>(true), c => c.itemData.id == "CostumeAgentTom");

		popup.OnClickHandlerDances();
		Select(popup, "CostumeTaffyGraffiti");
		Assert.True(popup.buyPartCollectProgress.activeSelf);
		// Taffy Graffiti is collected, not bought: the counter shows GraffitiToken progress out of
		// 5. Once progress is set to 5, selecting it again shows the switch panel.
		Assert.Equal("0/5", popup.currentCollectibleCounterText.text);
		context.Get<ProgressStateModel>().SetProgress("GraffitiToken", 5);
		Select(popup, "CostumeTaffyGraffiti");
		Assert.True(popup.buyPartSwitch.activeSelf);

		Select(popup, "CostumeTaffyStar");
		// Taffy Star cannot be bought with the 300 coins held, so nothing is added and the balance
		// is unchanged. A buy notice opens instead; its OK button and out-animation event lead to
		// the Shop window on its Coins tab.
		popup.OnclickHandlerBuy();
		World.Run(0.1f);
		Assert.False(inventory.HasItem("CostumeTaffyStar"));
		Assert.Equal(300, context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
		var notice = Object.FindObjectOfType<ModalBuyNotificationPopup>();
		notice.OnClickHandlerOkButton();
		notice.GetComponent<MapUIAnimEvents>().AnimEventShopNotificationAnimationOutFinished();
		World.Run(1);
		var shop = (ShopWindow)context.Get<IGUIManager>().GetWindowController("Shop");
		Assert.True(shop.Active);
		Assert.Equal("Coins", shop.CurrentTab.Id);
	}

	[Fact]
	public void TheYearbookLocksEachPhaseUntilTheMaxLevelReachesIt()
	{
		var context = ShopTests.Boot();
		context.Get<ProgressStateModel>().SetMaxLevel(7);
		var gui = context.Get<IGUIManager>();
		SettingsTutorialsAndToolsTests.Corridor().OnClickHandlerYearBook();
		World.Run(1);
		var catalog = gui.GetWindowController("Catalog");
		var phases = catalog.GetComponentsInChildren<CatalogItemController>();

		// With max level 7, the first two phases are open with blank level text, and the third
		// shows its padlock and "Level 10".
		Assert.Equal(new[] { false, false, true }, phases.Select(p => p.Padlock.gameObject.activeSelf));
		Assert.Equal(new[] { "", "", "Level 10" }, phases.Select(p => p.Level.text));
		// HandleBackButtonPress returns true when it handles the press; after a second the catalog
		// is no longer active.
		Assert.True(context.Get<IBackButtonService>().HandleBackButtonPress());
		World.Run(1);
		Assert.False(catalog.Active);
	}
}
