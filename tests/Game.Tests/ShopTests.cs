/*
 * Exercises the game's two shops, the tabbed shop window and the modal shop reached from the
 * costumes screen, by booting a context through Boot, pressing item buttons through their click
 * handlers and advancing simulated time with World.Run. After each step the tests check currency,
 * inventory and the rows' labels. Money purchases go through the billing service, whose Paid flag
 * the tests turn on to compare an unpaid round, which grants nothing, with a paid one. Tests that
 * buy set NetworkCheck.Online, and the last one leaves it unset to see the no-connection dialog.
 * Corridor, map and costume screens come from helpers in other test classes.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ShopTests
{
	/// <summary>Starts the context and runs the first scene's KickOff chain, which builds the GUI and the managers.</summary>
	internal static GameContext Boot()
	{
		// The loader and KickOff are created before World.Run(1), which advances the simulation so
		// their startup code runs. The returned context is the one World.Start created.
		var context = World.Start();
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader"));
		var kickOff = new GameObject("KickOff").AddComponent<KickOff>();
		kickOff.BackButtonListener = Resources.Load<GameObject>("Prefabs/TapToPlayBackButtonListener");
		World.Run(1);
		return context;
	}

	/// <summary>
	/// Passing true also collects rows under inactive children. The titles come back in hierarchy
	/// order, so a tab's rows can be compared against an exact ordered list.
	/// </summary>
	static string[] Titles<T>(Component tab, System.Func<T, UnityEngine.UI.Text> title) where T : Component
	{
		return tab.GetComponentsInChildren<T>(true).Select(i => title(i).text).ToArray();
	}

	[Fact]
	public void ShowingTheShopFillsItsTabsFromTheItemGroups()
	{
		var context = Boot();
		var gui = context.Get<IGUIManager>();
		int quits = 0;
		// Counts quit-prompt dispatches so the check further down can show that back never reached
		// the corridor's quit handling.
		context.Get<QuitAppModalOpen>().AddListener(() => quits++);
		// Gives the corridor scene a back handler of its own, which competes with the open shop
		// for the back press.
		new GameObject("BackHandler").AddComponent<CorridorNativeBackHandler>();
		var corridor = SettingsTutorialsAndToolsTests.Corridor();
		corridor.OnClickHandlerShop();
		World.Run(1);
		var shop = (ShopWindow)gui.GetWindowController("Shop");
		Assert.Same(shop, ((GUIManager)gui).CurrentWindow);
		// Upgrades is the tab the shop opens on.
		Assert.Equal("Upgrades", shop.CurrentTab.Id);
		Assert.Equal(new[] { "Invisibility level 1", "Odie level 1", "Pookie level 1", "Timefreeze level 1", "Lasagna level 1" },
			Titles<UpgradeItemController>(shop.CurrentTab, i => i.Title));

		// Switching tabs through the button's OnClick deactivates the previous tab's object, as
		// the next assertions check.
		shop.transform.Find("TabButtons/Coins").GetComponent<TabButton>().OnClick();
		var coins = shop.CurrentTab;
		Assert.Equal("Coins", coins.Id);
		Assert.False(shop.transform.Find("Tabs/Upgrades").gameObject.activeSelf);
		// The coins tab also holds the No ads row among its coin items, and a separate reward row
		// for the video.
		Assert.Equal(new[] { "PocketChange", "BagOfCoins", "HandfulOfCash", "No ads" }, Titles<CoinItemController>(coins, i => i.Title));
		Assert.Equal(new[] { "Watch a video" }, Titles<RewardItemController>(coins, i => i.Title));

		shop.transform.Find("TabButtons/Special").GetComponent<TabButton>().OnClick();
		Assert.Equal(new[] { "Coin doubler", "Mystery box" }, Titles<SpecialItemSingle>(shop.CurrentTab, i => i.Title));
		Assert.Equal(new[] { "3 tokens" }, Titles<SpecialItemSimplePack>(shop.CurrentTab, i => i.Title));

		// Back hides the window, over the corridor and over the map, instead of acting on the scene below it.
		Assert.True(context.Get<IBackButtonService>().HandleBackButtonPress());
		World.Run(1);
		Assert.False(shop.Active);
		Assert.Equal(0, quits);
		// The same back check is repeated from the map scene. The corridor is removed first so its
		// handler cannot take the press.
		Object.Destroy(corridor.gameObject);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Map");
		// SceneManager.LoadScene completes on a later frame, so time is advanced before the map's
		// back handler is added.
		World.Run(0.1f);
		new GameObject("BackHandler").AddComponent<MapNativeBackHandler>();
		MapScenes.Stars(context, "1", 1);
		var map = LivesTests.MapScene(context);
		World.Run(2.5f);
		map.OnClickHandlerShop();
		World.Run(1);
		Assert.True(shop.Active);
		Assert.True(context.Get<IBackButtonService>().HandleBackButtonPress());
		World.Run(1);
		Assert.False(shop.Active);
		// Back only closed the shop, and the map scene stayed active.
		Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void UpgradingAPowerUpRaisesItsLevelAndChargesTheCoins()
	{
		var context = Boot();
		var gui = context.Get<IGUIManager>();
		gui.ShowWindow("Shop");
		World.Run(1);
		var shop = (ShopWindow)gui.GetWindowController("Shop");
		// The same row object is kept and checked again after the purchase, when its title has
		// moved to level 2.
		var invisibility = shop.GetComponentsInChildren<UpgradeItemController>().First(i => i.Title.text == "Invisibility level 1");
		var currency = context.Get<CurrencyStateModel>();
		int coins = currency.GetCurrencyAmount(Currency.SOFT);

		invisibility.OnPurchaseButtonClicked();
		World.Run(1);

		Assert.True(context.Get<InventoryStateModel>().HasItem("Invisibility_1"));
		// The level 1 upgrade costs 100 soft coins, the price the next test also reads from the
		// row.
		Assert.Equal(coins - 100, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.Equal("Invisibility level 2", invisibility.Title.text);
	}

	[Fact]
	public void BuyingCoinsAndPacksGrantsOnlyWhatIsPaid()
	{
		var context = Boot();
		context.Get<NetworkCheck>().Online = true;
		var gui = context.Get<IGUIManager>();
		gui.ShowWindow("Shop");
		World.Run(1);
		var shop = (ShopWindow)gui.GetWindowController("Shop");
		var coins = shop.GetComponentsInChildren<CoinItemController>(true).First(i => i.Title.text == "BagOfCoins");
		var pack = shop.GetComponentsInChildren<SpecialItemSimplePack>(true).Single();
		var box = shop.GetComponentsInChildren<SpecialItemSingle>(true).Single(i => i.Title.text == "Mystery box");
		// Being online leaves the coin pack's button enabled.
		Assert.True(coins.GetComponentInChildren<UnityEngine.UI.Button>(true).interactable);
		var currency = context.Get<CurrencyStateModel>();
		var inventory = context.Get<InventoryStateModel>();
		int soft = currency.GetCurrencyAmount(Currency.SOFT);

		// Unpaid round: three purchases are started together and, after three seconds, none has
		// granted coins or items.
		coins.OnPurchaseButtonClicked();
		pack.OnPurchaseButtonClicked();
		box.OnPurchaseButtonClicked();
		World.Run(3);
		Assert.Equal(soft, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.Equal(0, inventory.GetQuantity("SummonTom"));
		Assert.Equal(0, inventory.GetQuantity("MysteryBox"));

		((BillingService)context.Get<IBillingService>()).Paid = true;
		// Paid round: each purchase gets its own three seconds before the next one starts.
		coins.OnPurchaseButtonClicked();
		World.Run(3);
		pack.OnPurchaseButtonClicked();
		World.Run(3);
		box.OnPurchaseButtonClicked();
		World.Run(3);
		// BagOfCoins grants 5000 soft coins, the pack three SummonTom tokens, matching its "3
		// tokens" title, and the box one MysteryBox.
		Assert.Equal(soft + 5000, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.Equal(3, inventory.GetQuantity("SummonTom"));
		Assert.Equal(1, inventory.GetQuantity("MysteryBox"));
	}

	[Fact]
	public void AnUpgradeNeedsItsUnlockEnoughCoinsAndALevelLeft()
	{
		var context = Boot();
		var inventory = context.Get<InventoryStateModel>();
		var currency = context.Get<CurrencyStateModel>();
		// Leaves 50 coins, per the later assertion, which is below the 100 needed for Invisibility
		// level 1.
		currency.DecreaseCurrency(Currency.SOFT, 250);
		var gui = context.Get<IGUIManager>();
		gui.ShowWindow("Shop");
		World.Run(1);
		var shop = (ShopWindow)gui.GetWindowController("Shop");
		var rows = shop.GetComponentsInChildren<UpgradeItemController>();
		// Matches on the title prefix so the lookup still works when the level suffix in the title
		// changes.
		UnityEngine.UI.Text Price(string title) => rows.First(r => r.Title.text.StartsWith(title)).Price;

		// A row that is not yet unlocked shows its unlocking level where the price would be.
		Assert.Equal("Level 6", Price("Pookie").text);
		Assert.Equal("100", Price("Invisibility").text);

		// With only 50 coins the purchase fails. The shop switches to the Coins tab and leaves the
		// balance untouched.
		rows.First(r => r.Title.text.StartsWith("Invisibility")).OnPurchaseButtonClicked();
		World.Run(3);
		Assert.Equal("Coins", shop.CurrentTab.Id);
		Assert.False(inventory.HasItem("Invisibility_1"));
		Assert.Equal(50, currency.GetCurrencyAmount(Currency.SOFT));

		// Owning Invisibility_1 through Invisibility_5 means no level is left. Clicking the tab
		// again rebuilds the rows from the inventory.
		for (int level = 1; level <= 5; level++) inventory.IncreaseQuantity("Invisibility_" + level, 1);
		shop.transform.Find("TabButtons/Upgrades").GetComponent<TabButton>().OnClick();
		Assert.Equal("Max Level", Price("Invisibility").text);
		Assert.False(Price("Invisibility").GetComponentInParent<UnityEngine.UI.Button>().interactable);
	}

	[Fact]
	public void AFreshStartHasInvisibilityUnlockedSoTheModalShopSellsItAndStartsItsUpgradeTutorial()
	{
		var context = Boot();
		CostumeTests.MapImages();
		// The coin '+' on the costumes screen opens the modal shop.
		CostumeTests.OpenCostumes(context).OnClickHandlerSoftCurrencyPlus();
		World.Run(0.5f);
		var shop = Object.FindObjectOfType<ModalPopupShop>();
		// Modal rows are identified by their config id, not their displayed title.
		Assert.True(shop.GetComponentsInChildren<ShopListItem>(true).Single(i => i.itemGroupConfigData.id == "Invisibility").buyButton.interactable);
		// The summon token comes with level 2's gift box.
		Assert.Equal("FINISH \n LEVEL 2", shop.GetComponentsInChildren<ShopListItem>(true).Single(i => i.itemGroupConfigData.id == "SummonTom").statusLabel.text);
		// The upgrade tutorial started on a fresh start leaves the close button disabled.
		Assert.False(shop.closeButton.interactable);
		// The coin '+' opens the Store tab, shown with the coin packs.
		Assert.Equal(new[] { "PocketChange", "BagOfCoins", "HandfulOfCash" }, shop.contentStore.GetComponentsInChildren<ShopListItem>().Select(i => i.title.text));
	}

	[Fact]
	public void AWatchedShopVideoGivesItsReward()
	{
		var context = Boot();
		context.Get<NetworkCheck>().Online = true;
		var gui = context.Get<IGUIManager>();
		gui.ShowWindow("Shop");
		World.Run(1);
		var video = ((ShopWindow)gui.GetWindowController("Shop")).GetComponentInChildren<RewardItemController>(true);
		var currency = context.Get<CurrencyStateModel>();
		int soft = currency.GetCurrencyAmount(Currency.SOFT);
		// Captures the element the shop sends with its rewarded-ad request, so the test can reply
		// with that same element.
		GameElementData requested = null;
		context.Get<RequestRewardedAdsSignal>().AddListener(r => requested = r);

		video.OnPurchaseButtonClicked();
		World.Run(1);
		// Clicking only requests the ad; the balance does not change until a result arrives.
		Assert.Equal(soft, currency.GetCurrencyAmount(Currency.SOFT));

		// A successful result for the requested element adds 100 coins at once, without advancing
		// time.
		context.Get<RewardedAdResultSignal>().Dispatch(true, requested);
		Assert.Equal(soft + 100, currency.GetCurrencyAmount(Currency.SOFT));
	}

	[Fact]
	public void TheModalShopBuysPowerUpsSingleUseItemsPacksAndTheTutorialBox()
	{
		var context = Boot();
		CostumeTests.MapImages();
		context.Get<NetworkCheck>().Online = true;
		var map = context.Get<MapStateModel>();
		var inventory = context.Get<InventoryStateModel>();
		var currency = context.Get<CurrencyStateModel>();
		var energy = context.Get<EnergySystemService>();
		// Spends one energy so that MaxOutHearts has something to refill, as checked after the
		// paid round.
		energy.ConsumeEnergy(1);
		bool tutorialBought = false;
		context.Get<MysteryBoxTutorialBought>().AddListener(() => tutorialBought = true);

		CostumeTests.OpenCostumes(context).OnClickHandlerSoftCurrencyPlus();
		World.Run(0.2f);
		var shop = Object.FindObjectOfType<ModalPopupShop>();
		int soft = currency.GetCurrencyAmount(Currency.SOFT);
		// Both local functions look the row up again on every call because rows can disappear, as
		// the MysteryBoxTutorial row does at the end. Buy asserts the button is enabled before
		// clicking it.
		UnityEngine.UI.Button Row(string row) => shop.GetComponentsInChildren<ShopListItem>(true).Single(i => i.itemGroupConfigData.id == row).buyButton;
		void Buy(string row)
		{
			Assert.True(Row(row).interactable);
			Row(row).onClick.Invoke();
		}
		// Unpaid door purchase: it only shows a buy notification. The test presses OK, then raises
		// the out-animation's finished event directly, after which no popup remains.
		Buy("CorridorDoors");
		World.Run(0.2f);
		var notice = Object.FindObjectOfType<ModalBuyNotificationPopup>();
		notice.OnClickHandlerOkButton();
		notice.GetComponent<MapUIAnimEvents>().AnimEventShopNotificationAnimationOutFinished();
		World.Run(0.1f);
		Assert.Null(Object.FindObjectOfType<ModalBuyNotificationPopup>());
		Assert.False(inventory.HasItem("CorridorDoor_MirrorMall"));

		((BillingService)context.Get<IBillingService>()).Paid = true;
		Buy("Invisibility");
		Buy("MaxOutHearts");
		Buy("CorridorDoors");
		World.Run(0.2f);

		Assert.True(inventory.HasItem("Invisibility_1"));
		Assert.Equal(energy.MaxEnergy, energy.Energy);
		Assert.Equal(2, currency.GetCurrencyAmount(Currency.HARD));
		Assert.False(Row("MaxOutHearts").interactable);
		Assert.Equal("MAX \n HEARTS", shop.GetComponentsInChildren<ShopListItem>(true).Single(i => i.itemGroupConfigData.id == "MaxOutHearts").statusLabel.text);
		// Of the three paid purchases, only Invisibility took soft coins, namely 100.
		Assert.Equal(soft - 100, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.True(inventory.HasItem("CorridorDoor_MirrorMall"));

		Buy("MysteryBoxTutorial");
		World.Run(0.1f);
		// The tutorial box costs 300 more soft coins, fires MysteryBoxTutorialBought, marks the
		// tutorial shown and removes its row.
		Assert.Equal(soft - 100 - 300, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.True(tutorialBought);
		Assert.True(map.IsMysteryBoxTutorialShown());
		Assert.DoesNotContain(shop.GetComponentsInChildren<ShopListItem>(true), i => i.itemGroupConfigData.id == "MysteryBoxTutorial");
	}

	[Fact]
	public void AnOwnedItemIsActiveAndNothingIsBoughtOffline()
	{
		var context = Boot();
		var inventory = context.Get<InventoryStateModel>();
		// Owned RemoveAds and CoinDoubler make their rows read ACTIVE. Paid is set so that only
		// the missing connection can stop the purchases below.
		inventory.IncreaseQuantity("RemoveAds", 1);
		inventory.IncreaseQuantity("CoinDoubler", 1);
		((BillingService)context.Get<IBillingService>()).Paid = true;
		var gui = context.Get<IGUIManager>();
		gui.ShowWindow("Shop");
		World.Run(1);
		var shop = (ShopWindow)gui.GetWindowController("Shop");
		var coins = shop.GetComponentsInChildren<CoinItemController>(true);
		var boosts = shop.GetComponentsInChildren<SpecialItemSingle>(true);

		Assert.Equal("ACTIVE", coins.Single(i => i.Title.text == "No ads").Price.text);
		Assert.False(coins.Single(i => i.Title.text == "No ads").GetComponentInChildren<UnityEngine.UI.Button>(true).interactable);
		Assert.Equal("ACTIVE", boosts.Single(i => i.Title.text == "Coin doubler").Price.text);
		var pack = shop.GetComponentInChildren<SpecialItemSimplePack>(true);
		Assert.Equal("$1.99", pack.Price.text);

		int soft = context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT);
		// Online is never set in this test, so neither purchase grants anything and a general
		// dialog reports the missing connection.
		coins.Single(i => i.Title.text == "BagOfCoins").OnPurchaseButtonClicked();
		pack.OnPurchaseButtonClicked();
		World.Run(1);
		Assert.Equal(soft, context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
		Assert.False(inventory.HasItem("SummonTom"));
		Assert.Equal("No Internet Connection", Object.FindObjectOfType<GeneralDialogView>().Data.title);
	}
}
