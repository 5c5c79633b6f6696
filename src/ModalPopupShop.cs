/*
 * Builds the shop modal's item tiles from item group configs the first time the shop is opened and
 * sorts them into three tab contents: Upgrades, Free Stuff and Store. Each tile's price, status,
 * stars and owned state are filled from the inventory, currency, energy and map state. Buy clicks
 * are routed by group category to store purchase flows, and their async results refill tiles and
 * open a notification popup. All built tiles are shared through allItems, keyed by group id.
 * Frame-based work runs through the updater delegate called from Update: showing the shop one
 * frame later, the star stamp animation and the tutorial scroll. OnShopModalStarted must run
 * before any click, because it sets mapConfigData and builds the tiles.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Publishing;

public class ModalPopupShop : BaseModalView, IBackButtonListener
{
	/// <summary>
	/// Set by OnModelSyncCompletedSignal. When tiles already exist, the next OnShopModalStarted
	/// only refreshes them and then clears this flag.
	/// </summary>
	public static bool reloadShop;
	/// <summary>
	/// Set from outside this class. It works like reloadShop, and both flags are cleared together
	/// by the refresh path in OnShopModalStarted.
	/// </summary>
	public static bool refreshAfterPurchasesRestored;
	/// <summary>
	/// Source tag sent with every ShopEnteredEvent. The coin bar plus button changes it, and
	/// closing the shop resets it to "MAP".
	/// </summary>
	public static string ShopOpenedFrom = "MAP";
	public enum ShopTabs
	{
		/// <summary>
		/// NONE means no tab is forced on open. forcedTab returns to NONE after OpenShopInNextFrame
		/// applies a forced tab.
		/// </summary>
		NONE = 0,
		UPGRADES = 1,
		FREE_STUFF = 2,
		STORE = 3,
	}

	/// <summary>
	/// All per-frame work is chained onto one delegate of this type, and Update invokes that
	/// delegate.
	/// </summary>
	private delegate void Updater();

	[Inject] public ShopModalStarted shopModalStarted { get; set; }
	[Inject] public ShopPopupAnimationInFinished shopPopupAnimationInFinished { get; set; }
	[Inject] public ShopPopupAnimationOutFinished shopPopupAnimationOutFinished { get; set; }
	[Inject] public CurrencyStateModel currencyStateModel { get; set; }
	[Inject] public CurrencyStateChanged currencyStateChanged { get; set; }
    [Inject] public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject] public ItemConfigModel itemConfigModel { get; set; }
    [Inject] public InventoryStateModel inventoryStateModel { get; set; }
    [Inject] public NewStuffUnlocked newStuffUnlocked { get; set; }
	[Inject] public BuyNotificationPopupStarted buyNotificationPopupStarted { get; set; }
	[Inject] public ItemServices itemServices { get; set; }
	[Inject] public GeneralServices generalServices { get; set; }
    [Inject] public MapStateModel mapStateModel { get; set; }
	[Inject] public IStoreManager storeManager { get; set; }
    [Inject] public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged { get; set; }
	[Inject] public IModalityManager modalityManager { get; set; }
    [Inject] public RewardConfigModel rewardConfigModel { get; set; }
    [Inject] public RewardItemConfigModel rewardItemConfigModel { get; set; }
    [Inject] public RewardStateModel rewardStateModel { get; set; }
    [Inject] public RewardService rewardService { get; set; }
    [Inject] public IBillingService billingService { get; set; }
	[Inject] public IRewardedAds rewardedAds { get; set; }
    [Inject] public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
    [Inject] public RewardedAdResultSignal rewardedAdResultSignal { get; set; }
    [Inject] public OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }
    [Inject] public MapConfigModel mapConfigModel { get; set; }
    [Inject] public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }
    [Inject] public PromptModalStarted promptModalStarted { get; set; }
    [Inject] public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }
    [Inject] public ModalMysteryBoxRewardStarted modalMysteryBoxRewardStarted { get; set; }
    [Inject] public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }
    [Inject] public SoundManager soundManager { get; set; }
    [Inject] public EnergySystemService energySystemService { get; set; }
	[Inject] public ShopOpenedSignal shopOpenedSignal { get; set; }
	[Inject] public ShopClosedSignal shopClosedSignal { get; set; }
	[Inject] public DeltaDNAEventsService analytics { get; set; }
	[Inject] public AchievementManager achievementManager { get; set; }
	[Inject] public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }
	[Inject] public CollectGameElementsSignal collectGameElementsSignal { get; set; }
	[Inject] public NetworkCheck networkCheck { get; set; }
	[Inject] public ModalMysteryBoxPrizeListStarted modalMysteryBoxPrizeListStarted { get; set; }
	[Inject] public MysteryBoxTutorialBought mysteryBoxTutorialBought { get; set; }
    [Inject] public PowerupUpgradedFirstTimeInShop powerupUpgradedFirstTimeInShop { get; set; }
	[Inject] public CorridorDoorUnlocked corridorDoorUnlocked { get; set; }

    public ScrollRect scrollList;


    public GameObject contentUpgradesBoosts;
    public GameObject contentUpgradesSingleUse;
    public GameObject contentUpgradesPowerups;  
    
    public RectTransform contentUpgrades;
    public RectTransform contentFreeStuff;
    public RectTransform contentStore;

    public Button unpressedUpgradesButton;
    public Button unpressedFreeStuffButton;
    public Button unpressedStoreButton;

	public Image pressedUpgradesButton;
	public Image pressedFreeStuffButton;
	public Image pressedStoreButton;

    public Text softCurrency;

	public GameObject contactingStoreOverlay;

	public GameObject middlePart;
	public GameObject topPart;
	public GameObject bottomPart;

    //TUTORIAL
    public GameObject tutorialHand;
    public Transform tutorialHandPosHolder;

    /// <summary>
    /// Tab currently shown. GoToStoreTab reads it to skip calling EnableTab when the Store is
    /// already open.
    /// </summary>
    ShopTabs pressedTab = ShopTabs.UPGRADES;
    List<string> newUnlockedItems = new List<string>();

    /// <summary>
    /// Maps a config category to the GameObject its tiles are parented to. It is filled once, on
    /// the first open, and an empty dictionary is how OnShopModalStarted knows the tiles still have
    /// to be built.
    /// </summary>
    Dictionary<string, GameObject> categoryScrollContents = new Dictionary<string, GameObject>();
	/// <summary>
	/// Every built tile, keyed by item group id, except Tutorial Shop tiles, which have their own
	/// fields. Dictionary.Add throws on a repeated key, so each group can be loaded only once.
	/// </summary>
	Dictionary<string, GameObject> allItems = new Dictionary<string, GameObject>();

	/// <summary>
	/// Currency key from the open request. OpenShopInNextFrame passes it to GoToStoreTab to choose
	/// which end of the store to scroll to.
	/// </summary>
	string insufficientCurrencyType = string.Empty;

	/// <summary>
	/// Queue of full upgrade stars waiting for the stamp animation. StampStarEffect only ever works
	/// on the first entry.
	/// </summary>
	List<GameObject> starForAnimationStampGameObject = new List<GameObject>();
	Vector3 stampStarRotation = Vector3.zero;
	Vector3 stampStarScale = Vector3.one;

	/// <summary>
	/// World position of the MysteryBox tile, raised slightly. AddTutorialElementInShopContent
	/// places tutorial tiles there.
	/// </summary>
	Vector3 tutorialElementPos = Vector3.zero;
    string groupPackCostItemId = string.Empty;

	/// <summary>
	/// Reused list that hands one rewarded-ad prize to collectGameElementsSignal. It is cleared
	/// before each use.
	/// </summary>
	List<GameElementData> gameElementsData = new List<GameElementData>();

    public Button closeButton;

    private NotConnectedPart notConnectedPart;

    /// <summary>
    /// The RewardVideo tile, remembered by FillItem so that each ad-readiness check can switch its
    /// buy button.
    /// </summary>
    private ShopListItem rvMemorizedShopListItem;
    /// <summary>
    /// Set after a successful social login, so the next click on the Upgrades tab refreshes all
    /// tiles first.
    /// </summary>
    private bool refreshAllUpgrades;
    /// <summary>
    /// Controls OpenShopInNextFrame: when false, the next call only sets it; when true, the next
    /// call shows the shop. OnClickHandlerClose clears it.
    /// </summary>
    private bool openShop;

    /// <summary>
    /// Update calls this without a null check, so it must never become null; the Empty handler
    /// attached in Awake keeps it non-null.
    /// </summary>
    Updater updater;
    /// <summary>
    /// Tab requested by the open request. OpenShopInNextFrame applies it one frame later and then
    /// resets it to NONE.
    /// </summary>
    ShopTabs forcedTab = ShopTabs.NONE;

    /// <summary>
    /// Tile and star being stamped right now. FillItem leaves starForStampGameObject's transform
    /// alone so that a refill does not cut its animation short.
    /// </summary>
    ShopListItem starForStampShopListItem;
    GameObject starForStampGameObject;

    /// <summary>
    /// Tiles built from Tutorial Shop groups. They sit under the modal root and are not in
    /// allItems.
    /// </summary>
    GameObject tutorialMysteryBoxElement;
    GameObject tutorialUpgradeElement;

    /// <summary>
    /// The open-request listener is attached here and stays for the object's whole lifetime, unlike
    /// the shop listeners that follow OnEnable and OnDisable.
    /// </summary>
    protected override void Awake()
    {
		base.Awake();
        // Attached first so that updater has a target before anything else is chained on or
        // removed.
        updater += Empty;
        shopModalStarted.AddListener(OnShopModalStarted);
    }

    protected override void Start()
    {
        base.Start();
		// The new-unlock and model-sync listeners also stay attached until OnDestroy.
		newStuffUnlocked.AddListener(OnNewStuffUnlocked);
        modelSyncCompletedSignal.AddListener (OnModelSyncCompletedSignal);
    }

    void Update()
    {
        // Runs whatever is chained at the moment: OpenShopInNextFrame, StampStarEffect and
        // ScrollOnItemForUpgrade add and remove themselves here.
        updater();
    }

    void Empty () {}

    /// <summary>
    /// Refills the MaxOutHearts tile only when its buy button disagrees with the energy state:
    /// disabled while energy is not full, or enabled while it is full. Needs "MaxOutHearts" in
    /// allItems.
    /// </summary>
    private void RefreshMaxOutHeartsIfNecessary()
    {
        if((!allItems["MaxOutHearts"].GetComponent<ShopListItem>().buyButton.interactable && !energySystemService.IsEnergyFull) ||
            (allItems["MaxOutHearts"].GetComponent<ShopListItem>().buyButton.interactable && energySystemService.IsEnergyFull))
        {
            ItemGroupConfigData itemGroupConfigData = itemGroupConfigModel.GetConfig("MaxOutHearts");
            RefillItem(itemGroupConfigData);
        }
    }

    #region Animations

    /// <summary>
    /// Each frame the first queued star turns by -85 degrees per second and shrinks by 3.2 per
    /// second on each axis, starting from its current scale. Once its x scale reaches 1 it is
    /// snapped back to scale 1 with no rotation, the tile shakes and the star leaves the queue, so
    /// the next queued star starts on the next frame. Example: from scale 2 this takes (2-1)/3.2 ≈
    /// 0.31 s and turns the star about 27 degrees.
    /// </summary>
    private void StampStarEffect()
    {
        if (starForAnimationStampGameObject.Count > 0)
        {
            stampStarRotation = starForAnimationStampGameObject[0].transform.localRotation.eulerAngles;
            stampStarScale = starForAnimationStampGameObject[0].transform.localScale;
            stampStarRotation.z -= 85f * Time.deltaTime;
            stampStarScale.x -= 3.2f * Time.deltaTime;
            stampStarScale.y -= 3.2f * Time.deltaTime;
            stampStarScale.z -= 3.2f * Time.deltaTime;
            starForAnimationStampGameObject[0].transform.localRotation = Quaternion.Euler(stampStarRotation);
            starForAnimationStampGameObject[0].transform.localScale = stampStarScale;
            if (starForAnimationStampGameObject[0].transform.localScale.x <= 1f)
            {
                if (starForAnimationStampGameObject.Count == 0)
                {
                    updater -= StampStarEffect;
                    starForAnimationStampGameObject.Clear();
                    starForStampGameObject = null;
                    starForStampShopListItem = null;
                }
                // The last shrink step usually passes below 1, so the star is set exactly to its
                // resting pose.
                starForAnimationStampGameObject[0].transform.localScale = Vector3.one;
                starForAnimationStampGameObject[0].transform.localRotation = Quaternion.Euler(Vector3.zero);
                starForStampShopListItem.shakeAnimator.SetTrigger("Shake");
                starForAnimationStampGameObject.Remove(starForAnimationStampGameObject[0]);
            }
        }
    }
    #endregion

    /// <summary>
    /// After the delay, starts the first-upgrade tutorial if Invisibility is unlocked and that
    /// tutorial has not been shown. It pulses the hand, locks the Free Stuff, Store and close
    /// buttons, and points the scroll at the Free Stuff content. RefreshPowerupItem releases these
    /// locks once Invisibility reaches level 1.
    /// </summary>
    IEnumerator TryToStartTutorial(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (mapStateModel.ItemIsUnlocked("Invisibility") && !mapStateModel.IsTutorialFirstPowerupUpgradeShown())
        {
            tutorialHand.transform.GetComponent<Pulsar>().StartPulse(false);
            unpressedFreeStuffButton.interactable = false;
            unpressedStoreButton.interactable = false;
            closeButton.interactable = false;
            scrollList.content = contentFreeStuff;
			analytics.TutorialStepStartEvent("TUTORIAL_SHOP_2");
        }
    }

    /// <summary>
    /// Runs from updater. The first call after scheduling only sets openShop, so the shop appears
    /// one Update later, after OnShopModalStarted has built and filled the tiles. The second call
    /// applies any forced tab, shows the object, announces the opening, starts the tutorial check
    /// 0.2 s later and detaches itself.
    /// </summary>
    private void OpenShopInNextFrame()
    {
        if (openShop)
        {
            if (forcedTab != ShopTabs.NONE)
            {
                // Any forced tab goes through GoToStoreTab, which scrolls the store by the stored
                // currency type. After that, pressedTab records the tab that was requested.
                GoToStoreTab(insufficientCurrencyType);
                pressedTab = forcedTab;
                forcedTab = ShopTabs.NONE;
            }
            gameObject.SetActive(true);
			shopOpenedSignal.Dispatch ();
            StartCoroutine(TryToStartTutorial(.2f));
            updater -= OpenShopInNextFrame;
        }
        else
        {
            openShop = true;
        }
    }

    protected override void OnDestroy()
    {
        // Detaches the lifetime listeners. It also detaches the shop listeners in case the object
        // is destroyed while still enabled.
        base.OnDestroy();
        shopModalStarted.RemoveListener(OnShopModalStarted);
        newStuffUnlocked.RemoveListener(OnNewStuffUnlocked);
        modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
        RemoveShopListeners();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Shop listeners follow the enabled state, so currency, ad, popup and login events update
        // tiles only while the shop is enabled.
        AddShopListeners();
    }

    protected override void OnDisable()
    {
		base.OnDisable ();
		RemoveShopListeners ();
    }

    private void AddShopListeners()
    {
        shopPopupAnimationInFinished.AddListener(OnShopPopupAnimationInFinished);
        shopPopupAnimationOutFinished.AddListener(OnShopPopupAnimationOutFinished);
        currencyStateChanged.AddListener(OnCurrencyStateChanged);
        singleUseItemQuantuityChanged.AddListener(OnSingleUseItemQuantuityChanged);
        rewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
        buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
        socialLoginCompletedSignal.AddListener(OnSocialLoginCompletedSignal);
        modalMysteryBoxRewardOutFinished.AddListener(AddShopListeners);
        modalMysteryBoxRewardOutFinished.AddListener(RefreshCurrencyChangeTextAfterMysteryBoxClose);
    }
	
    private void RemoveShopListeners()
    {
        shopPopupAnimationInFinished.RemoveListener(OnShopPopupAnimationInFinished);
        shopPopupAnimationOutFinished.RemoveListener(OnShopPopupAnimationOutFinished);
        currencyStateChanged.RemoveListener(OnCurrencyStateChanged);
        singleUseItemQuantuityChanged.RemoveListener(OnSingleUseItemQuantuityChanged);
        rewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);
        buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
        socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
        modalMysteryBoxRewardOutFinished.RemoveListener(AddShopListeners);
        modalMysteryBoxRewardOutFinished.RemoveListener(RefreshCurrencyChangeTextAfterMysteryBoxClose);
    }

    private void RefreshAllItemsAfterRestore(bool b)
    {
        DevDebug.LogDralara("+++ Shop RefreshAllItemsAfterRestore");
        RefreshAllItems();
    }

    private void RefreshAllItemsAfterPurchased(PurchaseIAPResult b)
    {
        RefreshAllItems();
    }

    public void SubscribeToBackButtonEvent()
    {}

    public void UnSubscribeFromBackButtonEvent()
    {}

    public bool HandleBackButtonPress()
    {
        // The back button closes the shop the same way the close button does. Returning true
        // reports the press as handled.
        OnClickHandlerClose();
        return true;
    }

	void RefreshCurrencyChangeTextAfterMysteryBoxClose()
    {
		// Dispatching currencyStateChanged again makes OnCurrencyStateChanged redraw the coin text
		// after the mystery box reward closes.
		currencyStateChanged.Dispatch ();
    }

    #region tabs

	/// <summary>
	/// Shows one tab. It points scrollList at that tab's content, shows the pressed image only for
	/// the chosen tab, activates only that content and records the tab in pressedTab. A
	/// shop-entered analytics event is sent on every call. With NONE, no content is active, every
	/// unpressed button is shown, and the scroll content is left unchanged.
	/// </summary>
	void EnableTab(ShopTabs tab)
	{
		bool upgradeTabEnabled = tab == ShopTabs.UPGRADES;
		bool freeTabEnabled = tab == ShopTabs.FREE_STUFF;
		bool storeTabEnabled = tab == ShopTabs.STORE;
		ReportShopToAnalytics(tab.ToString(), tab.ToString(), "SHOP");

		if (upgradeTabEnabled)
			scrollList.content = contentUpgrades;
		else if (freeTabEnabled)
			scrollList.content = contentFreeStuff;
		else if (storeTabEnabled)
			scrollList.content = contentStore;

        pressedUpgradesButton.gameObject.SetActive(upgradeTabEnabled);
        unpressedUpgradesButton.gameObject.SetActive(!upgradeTabEnabled);

        pressedFreeStuffButton.gameObject.SetActive(freeTabEnabled);
		unpressedFreeStuffButton.gameObject.SetActive(!freeTabEnabled);

        pressedStoreButton.gameObject.SetActive(storeTabEnabled);
        unpressedStoreButton.gameObject.SetActive(!storeTabEnabled);

        contentUpgrades.gameObject.SetActive(upgradeTabEnabled);
        contentFreeStuff.gameObject.SetActive(freeTabEnabled);
        contentStore.gameObject.SetActive(storeTabEnabled);

		pressedTab = tab;           
    }     
    #endregion

    /// <summary>
    /// Enables the remembered RewardVideo tile only when an ad is ready and there is an internet
    /// connection; otherwise it shows the not-available label in place of the price prefix and
    /// icon. Does nothing until FillItem has remembered a tile. It also writes
    /// interactableBuyButton, the scratch field that FillItem resets for each tile.
    /// </summary>
    void CheckIsVideoReadyAndSetElementsForBuyButton()
    {
        if (rvMemorizedShopListItem != null)
        {
            if (rewardedAds.IsAdReady() && networkCheck.HasInternetConnection())
            {
                rvMemorizedShopListItem.buyButton.interactable = true;
                interactableBuyButton = true;
                rvMemorizedShopListItem.buyButtonImage.gameObject.SetActive(true);
                rvMemorizedShopListItem.priceLabelPrefix.gameObject.SetActive(true);
                rvMemorizedShopListItem.notAvailableLabel.gameObject.SetActive(false);
            }
            else
            {
                rvMemorizedShopListItem.buyButton.interactable = false;
                interactableBuyButton = false;
                rvMemorizedShopListItem.buyButtonImage.gameObject.SetActive(false);
                rvMemorizedShopListItem.priceLabelPrefix.gameObject.SetActive(false);
                rvMemorizedShopListItem.notAvailableLabel.gameObject.SetActive(true);
            }
        }
    }

    #region Populate Shop Entries

	/// <summary>
	/// Takes the value of the asset whose id is "prefabPath" (the last match wins), loads that path
	/// from Resources and instantiates it. If no such asset exists, it logs an error and returns
	/// null.
	/// </summary>
	GameObject InstantiateItemPrefab(List<AssetData> assets)
    {
        string itemPrefab = string.Empty;

        foreach (AssetData assetData in assets)
        {
            if (assetData.id == "prefabPath")
            {
                itemPrefab = assetData.value;
            }
        }

        if (itemPrefab == string.Empty)
        {
            Debug.LogError("Not possible populate this item because prefabPath is not found!");
            return null;
        }

		Object prefab = Resources.Load (itemPrefab);
		return Object.Instantiate (prefab) as GameObject;
    }

	/// <summary>
	/// Scratch state for the FillItem call in progress. FillItem resets both fields at its start
	/// and combines them into the final buy button state.
	/// </summary>
	bool interactableBuyButton = true;
	bool freeUpgrade = false;

	/// <summary>
	/// Also written by BuyPowerup, which reads the level after a purchase.
	/// </summary>
	int currentItemLevel;
	bool itemIsUpgradebale;

	bool isUpgradeTab;
	bool isFreeTab;
	bool isStoreTab;

	/// <summary>
	/// The "Default" map config, set in OnShopModalStarted before any tile is filled. FillItem
	/// reads its unlocks to build the "FINISH LEVEL" text.
	/// </summary>
	MapConfigData mapConfigData;

	/// <summary>
	/// Counters rebuilt from zero by every ReportAchievementData call.
	/// </summary>
	int numberOfPowerups;
	int powerupsWithFiveStars;

	/// <summary>
	/// Set outside this class. When it is true and the upgrade tutorial tile exists, opening the
	/// shop scrolls down to that tile.
	/// </summary>
	public static bool showUpgradeTut;

	/// <summary>
	/// Working state shared by CountPurchesedItemsInPackage and CheckAllClassesPack. It is filled
	/// for one pack and then reset by CheckAllClassesPack before the next pack.
	/// </summary>
	int countPurchesedItems;
	int countItemsWithIAPConfigId;

	/// <summary>
	/// Writes one item config into a tile: price and currency icon, reward-video or social-login
	/// state, owned marks, property texts and images, quantity counter, level status, upgrade stars
	/// and the buy click handler. It is used for the first build (refresh false) and for every
	/// refill (refresh true). Refills always pass the config for the group's current level.
	/// </summary>
	void FillItem(GameObject item, ItemConfigData data, ItemGroupConfigData groupData, bool refresh = false)
    {
		ShopListItem shopListItem = item.GetComponent<ShopListItem>();
		shopListItem.itemConfigData = data;
		shopListItem.itemGroupConfigData = groupData;

		interactableBuyButton = true;
		freeUpgrade = false;

		// Items without a store product id are priced in game currency or are rewards. Items with
		// one are in-app purchases, priced by the billing service.
		if (data.iapConfigId == string.Empty || data.iapConfigId == "EMPTY")
        {
			// Every currency cost sets the icon and label, so with several costs the last one
			// decides. Enum.Parse throws if a cost key is not a Currency name.
			if (data.itemType == ItemType.Powerup ||
                (data.itemType == ItemType.Reward && groupData.category == "Single Use") || groupData.category == "Tutorial Shop")
            {
				shopListItem.priceIconHolder.gameObject.SetActive(data.costs.Count > 0);

				foreach (GameElementData gd in data.costs) 
                {                
					if (gd.type == GameElementType.CURRENCY)
                    {
						Currency currency = (Currency)System.Enum.Parse (typeof(Currency), gd.key);
						if (currency == Currency.SOFT)
							shopListItem.priceIconHolder.sprite = itemServices.mapImagesHolder.softCurrencyImage;
						else if (currency == Currency.HARD)
							shopListItem.priceIconHolder.sprite = itemServices.mapImagesHolder.hardCurrencyImage;
						if ( shopListItem.priceLabelAdditional == null)
						{
							shopListItem.priceLabel.text = gd.value.ToString ();
							// If it is invisibility powerup and shop tutorial is not shown or shop tutorial is shown once. 
							if (mapStateModel.ItemIsUnlocked ("Invisibility") && shopListItem.freeText != null) 
                            {
								// A cost of 0 shows the free text instead of price and icon.
								// interactableBuyButton becomes false, but freeUpgrade becomes
								// true, and the final interactable state is the OR of the two, so
								// the button stays clickable.
								shopListItem.priceLabel.gameObject.SetActive (gd.value > 0);
								shopListItem.priceIconHolder.gameObject.SetActive (gd.value > 0);
								shopListItem.freeText.gameObject.SetActive (gd.value == 0);	
								freeUpgrade = gd.value == 0;
								interactableBuyButton = gd.value > 0;
							}
						}
						else
                        {
							shopListItem.priceLabel.gameObject.SetActive (false);
							shopListItem.priceLabelAdditional.gameObject.SetActive (true);
							shopListItem.priceLabelAdditional.text = gd.value.ToString ();
						}

					}
				} 
			}
			else if (data.itemType == ItemType.Reward)
            {
				shopListItem.buyButton.gameObject.SetActive(true);
                // The RewardVideo tile's state depends on ad readiness, so it is remembered and
                // checked now and again on every later check.
                if (data.category == "RewardVideo")
                {
                    rvMemorizedShopListItem = item.GetComponent<ShopListItem>();
                    CheckIsVideoReadyAndSetElementsForBuyButton();
                }
                else if(data.id == "FbConnect")
                {
                	// PlayerPrefs.GetInt returns 0 for a missing key, so the tile is hidden unless
                	// the flag was stored as a non-zero value.
                	if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
                    { 
                		shopListItem.gameObject.SetActive(false);
                    }
                    shopListItem.buyButton.gameObject.SetActive(false);
                    // The buy button is always hidden on this tile. A player who is not logged in
                    // sees the connect button, wired to OnClickHandlerFbConnect; a logged-in
                    // player sees the claimed button.
                    if (!generalServices.FacebookIsLoggedInAndVerified())
                    {
                        shopListItem.FbConnectButton.gameObject.SetActive(true); 
                        shopListItem.FbConnectButton.onClick.AddListener(OnClickHandlerFbConnect); 
                    }   
                    else
                    {
                        shopListItem.claimedButton.gameObject.SetActive(true);
                        shopListItem.FbConnectButton.gameObject.SetActive(false);
                    }                 	
                }
                else	// if it is reward item (and not RewardVideo)
                {
					if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
                    { 
						shopListItem.gameObject.SetActive(false);
                    }
					// Other reward tiles show the amount of the currency reward they grant, read
					// from the reward item config. With several currency rewards the last one
					// decides.
					RewardItemConfigData rewardItemConfigData = rewardItemConfigModel.GetItemById(data.itemTypeKey);
					foreach (GameElementData gameElementData in rewardItemConfigData.rewards)
					{
						if(gameElementData.type == GameElementType.CURRENCY)
						{
							Currency currency = (Currency)System.Enum.Parse (typeof(Currency), gameElementData.key);
							if (shopListItem.priceIconHolder != null)
							{
								if(currency == Currency.SOFT)
									shopListItem.priceIconHolder.sprite = itemServices.mapImagesHolder.softCurrencyImage;
								else
								if(currency == Currency.HARD)
									shopListItem.priceIconHolder.sprite = itemServices.mapImagesHolder.hardCurrencyImage;										
								shopListItem.priceLabel.text = gameElementData.value.ToString();
							}
						}
					}
                }
			}
		}
		else
        {
            // For in-app Boost tiles that have a checkmark, owning the item in inventory decides
            // between showing the checkmark and showing the buy button.
            if(shopListItem.itemConfigData != null)
            {
                if(shopListItem.itemConfigData.category == "Boost")
                {
                    if(shopListItem.onCheckmark != null)
                    {
                        Debug.Log("<<<++ REFRESH ITEM (RemoveAds or CoinDoubler), item: " + data.id + " configID: " + shopListItem.itemConfigData.id + " inInventory: " + inventoryStateModel.HasItem(shopListItem.itemConfigData.id));
                        shopListItem.onCheckmark.SetActive(inventoryStateModel.HasItem(shopListItem.itemConfigData.id));
                        shopListItem.buyButton.gameObject.SetActive(!inventoryStateModel.HasItem(shopListItem.itemConfigData.id));
                    }
                }  
            }
            
            // The billing service supplies the localized price string, looked up by product id.
            shopListItem.priceLabel.text = billingService.GetLocalizedPriceString(data.iapConfigId);
		}
			
		// Each property id fills its matching part of the tile. The flag properties go through
		// bool.Parse, which accepts only "true" or "false" in any letter case and throws on other
		// text.
		foreach (GenericPropertyData gd in data.properties) 
        {
			if (gd.id == "title")
				if(shopListItem.title != null)
					shopListItem.title.text = gd.value;

			if (gd.id == "description")
				shopListItem.description.text = gd.value;

			if (gd.id == "image") 
            {
				if (gd.type == PropertyType.Image) {
					itemServices.SetImageOnItemHolder (shopListItem.imageHolder, gd.value);
				}
				else
             {
					Debug.LogError("Item image in shop have a wrong type in editor!");
				}
			}

			if (gd.id == "marker") 
            {
				shopListItem.marker.gameObject.SetActive (true);
				shopListItem.markerText.text = gd.value;
			}

			if (gd.id == "priceLabelPrefix")
				shopListItem.priceLabelPrefix.text = gd.value;
				
            if (gd.id == "doubleMark")
                shopListItem.doubleMark.gameObject.SetActive(bool.Parse(gd.value));

            if (gd.id == "markerPopular")
                shopListItem.markerPopular.gameObject.SetActive(bool.Parse(gd.value));

            if (gd.id == "markerBest")
                shopListItem.markerBest.gameObject.SetActive(bool.Parse(gd.value));
		}

        // Any non-empty showCounterLabel property turns on the "YOU HAVE" counter, filled with the
        // inventory quantity.
        string showCounter = itemServices.GetPropertyFromItemDataById(data, "showCounterLabel");
        if (showCounter != string.Empty)
        {
            int qty = inventoryStateModel.GetQuantity(data.id);
            shopListItem.quantityLabel.text = "YOU HAVE: " + qty.ToString();
            shopListItem.quantityLabel.transform.gameObject.SetActive(true);
        }

        // On refills the old buy listeners are removed first. The handler is added again at the
        // end, and without this it would fire once per refill.
        if (refresh)
			shopListItem.buyButton.onClick.RemoveAllListeners();

		// Tiles with a claimed button show it in place of the buy button once the item is in
		// inventory.
		if (shopListItem.claimedButton != null)
        {
            bool hasIt = inventoryStateModel.HasItem(data.id);
            shopListItem.buyButton.gameObject.SetActive(!hasIt);
            shopListItem.claimedButton.gameObject.SetActive(hasIt);
            shopListItem.claimedButton.onClick.AddListener(() => OnClickHandlerBuyInStore(groupData.id, data.id));
		}


		// Level and upgradability are looked up for the group, not for the single item.
		currentItemLevel = itemServices.GetLevelOfItem (groupData);
		itemIsUpgradebale = itemServices.isUpgradebale (groupData);
		if (itemIsUpgradebale || data.category == "Single Use")
        {
			int unlockLevel = 0;
			// unlocks map a level number, stored as key text, to the group id unlocked at that
			// level; the matching key becomes the level shown in the status text. If nothing
			// matches or the key does not parse, the level stays 0.
			foreach (KeyValuePair<string, string> entry in mapConfigData.unlocks)
            {
				if (entry.Value == groupData.id) {
					int.TryParse (entry.Key, out unlockLevel);
				}
			}

			// Checked in this order. Example for a group of 5 items: a locked group at level 0
			// shows "FINISH LEVEL n"; level 5 shows "MAX LEVEL"; otherwise MaxOutHearts with full
			// energy shows "MAX HEARTS". Each of these disables buying.
			if (!mapStateModel.ItemIsUnlocked (groupData.id) && currentItemLevel == 0) 
            {	
					shopListItem.statusLabel.text = "FINISH \n LEVEL " + unlockLevel;
					interactableBuyButton = false;
			}
			else if (currentItemLevel >= groupData.items.Count)
            {
				shopListItem.statusLabel.text = "MAX \n LEVEL";
				interactableBuyButton = false;					
			}
			else if (data.id == "MaxOutHearts" && energySystemService.IsEnergyFull)
            {
				shopListItem.statusLabel.text = "MAX \n HEARTS";
				interactableBuyButton = false;	
			}

			if (itemIsUpgradebale)
            {
				int numOfEmptyStars = shopListItem.emptyUpgradeStars.Length;
				int numOfFullStars = shopListItem.fullUpgradeStars.Length;
				// Stars are drawn only on prefabs with exactly five empty and five full stars.
				// Example: at level 3, indices 0 to 2 are full and 3 and 4 are empty.
				if(numOfEmptyStars == 5 && numOfFullStars == 5)
                {
					for (int index = 0; index <= 4; index++) 
                    {
						if (index + 1 <= currentItemLevel)
                        {
                            shopListItem.fullUpgradeStars[index].SetActive(true);
                            // The star being stamped keeps its animated transform. If it is the
                            // only queued star, StampStarEffect is attached again; removing it
                            // first makes sure it is attached once, not twice.
                            if (shopListItem.fullUpgradeStars[index] != starForStampGameObject)
                            {
                                shopListItem.fullUpgradeStars[index].transform.localScale = Vector3.one;
                                shopListItem.fullUpgradeStars[index].transform.localRotation = Quaternion.Euler(Vector3.zero);
                            }
                            else
                            {
                                if (starForAnimationStampGameObject.Count == 1)
                                {
                                    updater -= StampStarEffect;
                                    updater += StampStarEffect;
                                }
                            }
						}
						else if (index + 1 == currentItemLevel)
                        {
                            Debug.Log("<<<+++++ " + currentItemLevel + " / " + shopListItem.fullUpgradeStars[index].GetInstanceID() + " // " + shopListItem.fullUpgradeStars[index].name + " / " + item.name);
						}
						else
                        {
							shopListItem.emptyUpgradeStars[index].SetActive(true);
						}
					}	
				}
			}					

			// Price and icon show only when the item can be bought. The status label shows when it
			// cannot, except for free upgrades.
			shopListItem.priceLabel.gameObject.SetActive(interactableBuyButton);
			shopListItem.priceIconHolder.gameObject.SetActive(interactableBuyButton);	
			if(!freeUpgrade)
				shopListItem.statusLabel.gameObject.SetActive(!interactableBuyButton);		
		}

		shopListItem.buyButton.interactable = (interactableBuyButton || freeUpgrade);
		shopListItem.buyButton.onClick.AddListener(() => OnClickHandlerBuyInStore(groupData.id, data.id));
        // MysteryBox tiles also get a button that opens the prize list.
        if (data.id == "MysteryBox")
		{
			shopListItem.showPrizesButton.gameObject.SetActive (true);
			shopListItem.showPrizesButton.onClick.AddListener (() => ShowprizeList ());
        }
		// Names the tile after the item id. RefreshAllItems looks up the item config by this name,
		// and AddInShopContent checks it for "MysteryBox".
		item.name = data.id;        
    }

	void ShowprizeList()
	{
        // Opens the prize list modal and then tells it which box to list.
        modalityManager.Add(new AppModalHandle("Prefabs/MysteryBox/MysteryBoxPrizeListView", IModalMaskType.Masked), true, true);
		modalMysteryBoxPrizeListStarted.Dispatch ("MysteryBoxNormal");
	}

	/// <summary>
	/// Builds a single-item tile from the item's prefab asset and fills it for its first display.
	/// </summary>
	GameObject PopulateItem(ItemConfigData data, ItemGroupConfigData groupData)
    {
		GameObject item = InstantiateItemPrefab(data.assets);
		FillItem (item, data, groupData);
		return item;
	}

	/// <summary>
	/// Builds a pack tile: the prefab comes from the group's assets, and the tile gets per-item
	/// icons and quantities, the price from the PackCost item, the group's title, description and
	/// image, its owned state and a buy handler. The handler passes an empty item id, which
	/// OnClickHandlerBuyInStore treats as buying the whole pack.
	/// </summary>
	GameObject PopulateItemPack(ItemGroupConfigData groupData)
    {
		GameObject item = InstantiateItemPrefab(groupData.assets);
		ShopListItem shopListItem = item.GetComponent<ShopListItem>();
		shopListItem.itemConfigData = null;
		shopListItem.itemGroupConfigData = groupData;
        shopListItem.packPart.SetActive(true);
        
		// For pack item we need to sort item's, because we show two image icon per pack if exists.
		List<ItemConfigData> itemConfigDatas = new List<ItemConfigData>();
		// Repeated ids are merged by adding their quantity into the first entry. Example: ids A,
		// A, B, each with quantity 100, give A 200 and B 100.
		foreach (string itemId in groupData.items)
        {
			ItemConfigData data = itemConfigModel.GetItem(itemId);
			bool finded = false;
			foreach (ItemConfigData d in itemConfigDatas)
            {
				if (d.id == data.id)
                {
					d.quantity += data.quantity;
					finded = true;
					break;
				}
			}

            if (!finded)
            {
                itemConfigDatas.Add(data);
            }
		}
		// Sorts ascending by index: the comparer returns 1, 0 or -1 when x's index is greater
		// than, equal to or less than y's.
		itemConfigDatas.Sort((ItemConfigData x, ItemConfigData y) => { return x.index >= y.index ? x.index > y.index ? 1 : 0 : -1; });

		for (int i = 0; i < itemConfigDatas.Count; i++)
        {
			// The PackCost item must sort last. With three distinct items its index must be at
			// least 2; otherwise an error is logged and icon filling stops.
			if (itemConfigDatas [i].itemType == ItemType.PackCost && itemConfigDatas [i].index < itemConfigDatas.Count - 1)
            {
				Debug.LogError ("PackCost item in items must have highest index in group! Check indexes for item " + itemConfigDatas [i].id);
				break;
			} 

			if (itemConfigDatas [i].itemType != ItemType.PackCost) 
            {
				foreach(GenericPropertyData gd in itemConfigDatas[i].properties)
                {
					if(gd.id == "packImage" && shopListItem.packImageHolders.Count > 0)
                    {
						// Icon slots follow the sorted position i, so the prefab needs a pack
						// image holder and quantity text at each position that holds a non-cost
						// item. The "N00" format shows group separators and no decimals, so 1500
						// becomes "x1,500". RemoveAds hides its quantity text.
						shopListItem.packImageHolders[i].transform.parent.gameObject.SetActive(true);
						shopListItem.packQuantityTexts[i].enabled = itemConfigDatas[i].GetId() != "RemoveAds";
						shopListItem.packQuantityTexts[i].text = "x" + itemConfigDatas[i].quantity.ToString("N00");
						shopListItem.packQuantity.Add(itemConfigDatas[i].quantity);

						if (gd.type == PropertyType.Image)
                        {
							itemServices.SetImageOnItemHolder (shopListItem.packImageHolders[i], gd.value);
						}
						else
                        {
							Debug.LogError("Item image in shop have a wrong type in editor!");
						}
					}
				}
			}
			else
            {
				// The PackCost item supplies the localized price of the whole pack.
				shopListItem.priceLabel.text = billingService.GetLocalizedPriceString(itemConfigDatas[i].iapConfigId);
			}
		}

        foreach (GenericPropertyData gd in groupData.properties)
        {
            if (gd.id == "title")
            {
                shopListItem.title.text = gd.value;
            }

            if (gd.id == "description")
            {
                shopListItem.description.text = gd.value;
            }

            if (gd.id == "image")
            {
                itemServices.SetImageOnItemHolder(shopListItem.imageHolder, gd.value);
            }
        }

        // For packs with a checkmark, owning the PackCost item decides between checkmark and buy
        // button. The bundle checks that follow may still mark the pack bought when its parts are
        // owned.
        if(shopListItem.onCheckmark != null)
        {
            countPurchesedItems = 0;
            countItemsWithIAPConfigId = 0;
            groupPackCostItemId = string.Empty;

            for (int i = 0; i < groupData.items.Count; i++)
            {
                if (itemConfigModel.GetItem(groupData.items[i]).itemType == ItemType.PackCost)
                {
                    shopListItem.onCheckmark.SetActive(inventoryStateModel.HasItem(itemConfigModel.GetItem(groupData.items[i]).id));
                    shopListItem.buyButton.gameObject.SetActive(!inventoryStateModel.HasItem(itemConfigModel.GetItem(groupData.items[i]).id));
                }

                CountPurchesedItemsInPackage(groupData.id, groupData.items[i]);
            }

            CheckAllClassesPack(shopListItem);
            CheckUnlockAllPackage(shopListItem, groupData.id);

            if(groupData.id == "AllCostumesUnlock")
            {
                CheckAllCostumes(shopListItem);
            }
        }

		shopListItem.buyButton.onClick.AddListener(() => OnClickHandlerBuyInStore(groupData.id, string.Empty, true));

		item.name = groupData.name;
		return item;
	}	

    #region Set, Fill the Shop and ...
	/// <summary>
	/// Parents the tile to the content and resets its local scale and position, so layout offsets
	/// start from the content's origin.
	/// </summary>
	void ParentAndSetInitialPosAndScale(GameObject item, GameObject content)
	{
		item.transform.parent = content.transform;
        item.transform.localScale = new Vector3(1f, 1f, 1f);
		item.transform.localPosition = new Vector3(0, 0, 0);
	}

	/// <summary>
	/// A tutorial tile is parented and then moved to the world position tutorialElementPos, above
	/// the MysteryBox tile. This needs MysteryBox to have been laid out earlier.
	/// </summary>
	void AddTutorialElementInShopContent(GameObject item, GameObject scrollContent)
	{
		ParentAndSetInitialPosAndScale (item, scrollContent);
		item.transform.position = tutorialElementPos;
	}

    /// <summary>
    /// Stacks a tile below the last child of the content and grows the content's height. The child
    /// count and the last child are read before parenting, so the new tile is not counted. Wrapped
    /// contents subtract one from the count. Example: if the last child sits at y -15 and is 200
    /// high, the new tile goes to -(15+200+15) = -230; the first tile goes to -15.
    /// </summary>
    void AddInShopContent(GameObject item, GameObject scrollContent, bool loadInWrappedInnerContent = false)
    {
        float innerContentTopPointAdjust = loadInWrappedInnerContent ? 0f : 0f;
        float minSizeBetweenItems = 15f;
        float lastPointAdjust = 25f;

        float prevY = 0f;
        float prevHeight = 0f;
        float height = 0f;

		int numberOfItems = loadInWrappedInnerContent ? scrollContent.transform.childCount - 1 : scrollContent.transform.childCount;

        if(numberOfItems > 0)
		{
			Transform lastChild = scrollContent.transform.GetChild(scrollContent.transform.childCount - 1);
			prevY = lastChild.localPosition.y;
			prevHeight = lastChild.GetComponent<RectTransform>().GetHeight();
        }
        
        ParentAndSetInitialPosAndScale(item, scrollContent);

        float actHeight = item.GetComponent<RectTransform>().GetHeight();
        height = numberOfItems > 0 ? Mathf.Abs(prevY) + prevHeight + minSizeBetweenItems: innerContentTopPointAdjust+minSizeBetweenItems;

        // The height assumes all tiles are the same size: (count+1)·(height+30), plus 25. Example:
        // a third tile, 200 high, gives 3·230+25 = 715.
        float size = ((numberOfItems + 1) * (actHeight + 2*minSizeBetweenItems)) + innerContentTopPointAdjust;
        scrollContent.GetComponent<RectTransform>().SetHeight(size + lastPointAdjust);

        Vector3 newPosition = item.transform.localPosition;
        newPosition.y -= height;
        item.transform.localPosition = newPosition; 

        //tutorial mysteryBox element position
        if(item.name == "MysteryBox")
        {
            // Remembered for the tutorial tiles, which are added later in the first build.
            tutorialElementPos = item.transform.position + new Vector3(0f, 0.02f, 0f);
        }
    }

    /// <summary>
    /// Builds one group's tile and places it. Returns false for a group with no items, for an
    /// upgradeable group whose level exceeds its item count, and for a failed build. Tutorial Shop
    /// tiles are placed only while their tutorial is pending, and they stay out of allItems. All
    /// other tiles are stacked into their content and registered in allItems.
    /// </summary>
    bool LoadShopItem(ItemGroupConfigData groupData, GameObject content, bool loadInWrappedInnerContent)
    {
        if (groupData.items.Count == 0)
        {
            Debug.LogError("Not found items for this group! groupID = " + groupData.id);
            return false;
        }

        GameObject item = null;

        if (groupData.type == ItemGroupType.PACK)
        {
            item = PopulateItemPack(groupData);
        }
        else
        {
            if (itemServices.GetLevelOfItem(groupData) > groupData.items.Count)
            {
                return false;
            }
            item = PopulateItem(itemServices.GetItemForPopulate(groupData), groupData);
        }

        if (item != null)
        {
            if (groupData.category == "Tutorial Shop")
            {
                // Mystery box tutorial position in shop (first element always set below coinBar)
                if (!mapStateModel.IsMysteryBoxTutorialShown() && item.name == "MysteryBoxTutorial")
                {
					analytics.TutorialStepStartEvent("MYSTERY_BOX_TUTORIAL");
                    // Tops up coins for the tutorial purchase: 1000 becomes 3500, while 3000 is
                    // left unchanged.
                    if(currencyStateModel.GetCurrency(Currency.SOFT).value<=2500)
                    {
                        currencyStateModel.IncreaseCurrency(Currency.SOFT, 2500);
                    }
                    tutorialMysteryBoxElement = item;
                    AddTutorialElementInShopContent(item, gameObject);
				}
				// Powerups tutorial position in shop (set below headers UPGRADES and STORE)
				else if (!mapStateModel.IsTutorialFirstPowerupUpgradeShown() && item.name == "UpgradeTutorial")
                {
                    // The same top-up for the upgrade tutorial, with 2000 as both the threshold
                    // and the grant.
                    if(currencyStateModel.GetCurrency(Currency.SOFT).value<=2000)
                    {
                        currencyStateModel.IncreaseCurrency(Currency.SOFT, 2000);
                    }
                    tutorialUpgradeElement = item;
                    AddTutorialElementInShopContent(item, gameObject);
				}
			}
			else
            {
				// Add on place in scrollContent (in coresponding tabul) regardless of its display status
				AddInShopContent (item, content, loadInWrappedInnerContent);
                allItems.Add(groupData.id, item);            
			}

            if(item.name == "FbConnect")
            {
                notConnectedPart = item.transform.Find("NotConnectPart").gameObject.GetComponent<NotConnectedPart>();
            }

            return true;
        }
        else
        {
            Debug.LogError(groupData.category + " item not populated successful! itemID = " + groupData.id);
            return false;
        }
    }

    /// <summary>
    /// Before the category's tiles are added, moves the wrapped content down by the summed heights
    /// of its parent's children, the content itself included.
    /// </summary>
    void MoveDownWrappedContent(GameObject content)
    {
        float totalHeight = 0f;
        foreach (Transform t in content.transform.parent.GetChildren())
        {
            totalHeight += t.gameObject.GetComponent<RectTransform>().GetHeight();
        }

        Vector3 pos = content.transform.localPosition;
        pos.y -= totalHeight;
        content.transform.localPosition = pos;
    }

    /// <summary>
    /// Sets the content's height to the sum of its children's heights.
    /// </summary>
    void CalculateAndSetHeight(GameObject scrollContent)
    {
        float totalHeight = 0;
        foreach (Transform t in scrollContent.transform.GetChildren())
        {
            totalHeight += t.gameObject.GetComponent<RectTransform>().GetHeight();
        }

        scrollContent.GetComponent<RectTransform>().SetHeight(totalHeight);
    }

    /// <summary>
    /// Loads each group of one category, in list order, into categoryScrollContents[categoryName].
    /// The scrollContent argument is only moved, resized or hidden. A category with no groups hides
    /// scrollContent.
    /// </summary>
    void LoadByCategory(List<ItemGroupConfigData> allGroupConfigDataList, GameObject scrollContent, string categoryName, bool loadInWrappedInnerContent = false)
    {
        int categoryIndex = 0;
        //adjusting height to move lower
        if(loadInWrappedInnerContent)
        {
            MoveDownWrappedContent(scrollContent);
        }

        foreach (ItemGroupConfigData groupData in allGroupConfigDataList)
        {
            if (groupData.category == categoryName)
            {
                categoryIndex++;
                LoadShopItem(groupData, categoryScrollContents[categoryName], loadInWrappedInnerContent);
            }
        }

        // resizing height 
        if(loadInWrappedInnerContent)
        {
            CalculateAndSetHeight(scrollContent.transform.parent.gameObject);
        }

        if (categoryIndex == 0)
        {
            scrollContent.SetActive(false);
        }
    }
    #endregion

	void ChangeCurrencyText()
	{
		int currentSoftCurrency = currencyStateModel.GetCurrency(Currency.SOFT).value;
		int currentHardCurrency = currencyStateModel.GetCurrency(Currency.HARD).value;
		// Below 1000 the number is shown as is; otherwise "{0:0,0}" adds group separators from the
		// current culture, so 12345 becomes "12,345".
		softCurrency.text = currentSoftCurrency < 1000 ? currentSoftCurrency.ToString () : string.Format ("{0:0,0}", currentSoftCurrency);
	}

    #region BuyPowerup methods
    /// <summary>
    /// Buys the next level of a powerup group, with the overlay shown until the store answers. On
    /// success, the new level picks the star to stamp (level 3 gives star index 2; level 0 is
    /// clamped to index 0), the star is queued, the tile is refilled, and the upgrade is reported
    /// with the levels before and after. On failure, the popup explains the result.
    /// </summary>
    void BuyPowerup(string groupID, string itemID)
    {        
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        //analytics
        ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig(groupID);
        // Read before the purchase so the analytics event can report the old level.
        int prevPowLevel = itemServices.GetLevelOfItem(groupData);

        //storeOperations
		contactingStoreOverlay.SetActive (true);
        storeManager.BuyItemGroup(groupID).Done((BuyItemResult result) =>
        {
            if (result.resultCode == BuyItemResultCode.Success)
            {
                currencyStateChanged.Dispatch();
				contactingStoreOverlay.SetActive(false);

                currentItemLevel = itemServices.GetLevelOfItem(groupData);

                // The tutorial upgrade tile is not in allItems, so its star comes from
                // tutorialUpgradeElement.
                if(groupData.category != "Tutorial Shop")
                {
                    starForStampShopListItem = allItems[groupID].GetComponent<ShopListItem>();
                }
                else
                {
                    starForStampShopListItem = tutorialUpgradeElement.GetComponent<ShopListItem>();
                    analytics.TutorialStepCompleteEvent("TUTORIAL_SHOP_2");
                }
                int itemIndex = currentItemLevel-1 < 0 ? 0 : currentItemLevel-1;
                starForStampGameObject = starForStampShopListItem.fullUpgradeStars[itemIndex];
                starForAnimationStampGameObject.Add(starForStampShopListItem.fullUpgradeStars[itemIndex]);
                RefreshPowerupItem(groupData);
                // analytics
				int newLevel = itemServices.GetLevelOfItem (groupData);
                analytics.SkillUpgradedEvent(prevPowLevel, newLevel, groupID, itemID);

                AnalyticsTransactionReport(groupID, itemID);
            }
            else
            {                
                ShowNotificationPopup(result.resultCode, groupID, itemID);
				contactingStoreOverlay.SetActive(false); 
            }
        });
    }

	/// <summary>
	/// The first Invisibility upgrade ends tutorial step 2. It restores the scroll content and the
	/// buttons locked by TryToStartTutorial, moves the hand to the holder's position and rotation,
	/// marks the tutorial shown and starts step 3. The tile is then refilled in every case.
	/// </summary>
	private void RefreshPowerupItem(ItemGroupConfigData groupData)
    {
		if (groupData.id == "Invisibility" && itemServices.GetLevelOfItem(groupData) == 1)
        {
			scrollList.content = contentUpgrades;
            closeButton.interactable = true;
            unpressedFreeStuffButton.interactable = true;
            unpressedStoreButton.interactable = true;

            tutorialHand.transform.position = tutorialHandPosHolder.position;
            Quaternion handRotation = tutorialHandPosHolder.gameObject.GetComponent<RectTransform>().rotation;
            tutorialHand.GetComponent<RectTransform>().rotation=handRotation;

            mapStateModel.SetTutorialFirstPowerupUpgradeShown();

            analytics.TutorialStepStartEvent("TUTORIAL_SHOP_3");
        }
        RefillItem(groupData);
    }

    /// <summary>
    /// Refills a group's tile using the config that GetItemForRefreshOrUnlock returns, replacing
    /// its old buy listeners. The group must be in allItems.
    /// </summary>
    private void RefillItem(ItemGroupConfigData groupData)
    {
        GameObject item = allItems[groupData.id];
        ItemConfigData itemConfigData = itemServices.GetItemForRefreshOrUnlock(groupData);
        FillItem(item, itemConfigData, groupData, true);
    }

    /// <summary>
    /// Adds the item to inventory if it is missing, and shows the tile as owned if the tile has a
    /// checkmark.
    /// </summary>
    private void MarkAsBought(ShopListItem sopListItem, string itemID)
    {
        AddToInventoryIfNotExist(itemID);
        if (sopListItem.onCheckmark != null)
        {
            sopListItem.onCheckmark.SetActive(true);
            sopListItem.buyButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Marks the UnlockAllStaff tile bought and adds FullPackCost once its three parts, both
    /// unlock-cost items and RemoveAds, are all owned.
    /// </summary>
    private void CheckUnlockAllPackage(ShopListItem shopListItem, string groupID)
    {
        if(groupID == "UnlockAllStaff")
        {
            if(!inventoryStateModel.HasItem("FullPackCost"))
            {
                if(inventoryStateModel.HasItem("AllCostumesUnlockCost") &&
                   inventoryStateModel.HasItem("AllClassesUnlockCost") &&
                   inventoryStateModel.HasItem("RemoveAds"))
                {
                    Debug.Log("<<<++ CheckUnlockAllPackage MarkAsBought: FullPackCost");
                    MarkAsBought(shopListItem,"FullPackCost");
                }
            }
        }
    }

    /// <summary>
    /// Counts only for CorridorDoors. A non-cost item with a product id is counted, and it also
    /// counts as purchased if it is in inventory or its door is unlocked on the map. The PackCost
    /// item's id is remembered.
    /// </summary>
    private void CountPurchesedItemsInPackage(string groupID, string itemID)
    {
        if (groupID == "CorridorDoors")
        {
            if(itemConfigModel.GetItem(itemID).iapConfigId!=null && itemConfigModel.GetItem(itemID).iapConfigId!=string.Empty && itemConfigModel.GetItem(itemID).itemType!= ItemType.PackCost)
            {
                countItemsWithIAPConfigId++;
                if(inventoryStateModel.HasItem(itemID) || mapStateModel.DoorIsUnlocked(itemID))
                {
                    countPurchesedItems++;
                }
            }

            if(itemConfigModel.GetItem(itemID).itemType == ItemType.PackCost)
            {
                groupPackCostItemId = itemID;
            }
        }
    }

    /// <summary>
    /// Marks the pack bought when every counted door is purchased and at least one door was
    /// counted: 3 of 3 marks it, 2 of 3 does not. The counters are always reset, so each pack
    /// starts counting from zero.
    /// </summary>
    private void CheckAllClassesPack(ShopListItem shopListItem)
    {
        if (countItemsWithIAPConfigId > 0 && countPurchesedItems > 0 && countItemsWithIAPConfigId == countPurchesedItems)
        {
            Debug.LogError("MarkAsBought: " + groupPackCostItemId);
            MarkAsBought(shopListItem, groupPackCostItemId);
        }
        countPurchesedItems = 0;
        countItemsWithIAPConfigId = 0;
        groupPackCostItemId = string.Empty;
    }

    /// <summary>
    /// Shows the pack as owned when FullPackCost is owned. Otherwise it counts owned items whose id
    /// lacks "CostumesUnlockCost" and marks the pack when that count is one less than the number of
    /// items, meaning everything except the cost entry is owned; with 4 entries, 3 must be owned.
    /// </summary>
    private void CheckAllCostumes(ShopListItem shopListItem)
    {
        if(inventoryStateModel.HasItem("FullPackCost"))
        {
            MarkAsBought(shopListItem, "AllCostumesUnlockCost");
        }
        else
        {
            ItemGroupConfigData itemGroupConfigData = itemGroupConfigModel.GetConfig("AllCostumesUnlock");
            int countPurchased = 0;
            for (int i = 0; i < itemGroupConfigData.items.Count; i++ )
            {
                if (!itemGroupConfigData.items[i].Contains("CostumesUnlockCost"))
                {
                    if (inventoryStateModel.HasItem(itemGroupConfigData.items[i]))
                    {
                        countPurchased++;
                    }
                }
            }

            if(countPurchased == itemGroupConfigData.items.Count-1)
            {
                MarkAsBought(shopListItem, "AllCostumesUnlockCost");
            }
        }
    }

	/// <summary>
	/// Re-fills every tile from the current state. Single tiles use the item config named by the
	/// tile. Packs with a checkmark follow PackCost ownership. The bundle checks run for every
	/// entry, and the counters are filled only for CorridorDoors.
	/// </summary>
	private void RefreshAllItems()
    {
        Debug.Log("TESTING ALL ITEMS = " + allItems.Count);
		foreach (KeyValuePair<string, GameObject> kvp in allItems)
        {            
            ItemGroupConfigData itemGroupConfigData = itemGroupConfigModel.GetConfig(kvp.Key);
            if(itemGroupConfigData.type != ItemGroupType.PACK)
            {
                ItemConfigData itemConfigData = itemConfigModel.GetItem(kvp.Value.name);
                FillItem(kvp.Value, itemConfigData, itemGroupConfigData, true);

            }   
            else
            {
                if(kvp.Value.GetComponent<ShopListItem>().onCheckmark != null)
                {
                    for (int i = 0; i < itemGroupConfigData.items.Count; i++ )
                    {
                        if(itemConfigModel.GetItem(itemGroupConfigData.items[i]).itemType == ItemType.PackCost)
                        {
                            Debug.LogError("Refresh pack item: " + kvp.Key + " *** itemCostID: " + itemConfigModel.GetItem(itemGroupConfigData.items[i]).id);
                            kvp.Value.GetComponent<ShopListItem>().onCheckmark.SetActive(inventoryStateModel.HasItem(itemConfigModel.GetItem(itemGroupConfigData.items[i]).id));
                            kvp.Value.GetComponent<ShopListItem>().buyButton.gameObject.SetActive(!inventoryStateModel.HasItem(itemConfigModel.GetItem(itemGroupConfigData.items[i]).id));
                        }

                        CountPurchesedItemsInPackage(kvp.Key, itemGroupConfigData.items[i]);
                    }
                }
            }    
            CheckAllClassesPack(kvp.Value.GetComponent<ShopListItem>());
            CheckUnlockAllPackage(kvp.Value.GetComponent<ShopListItem>(), kvp.Key);
            if(kvp.Key == "AllCostumesUnlock")
            {
                CheckAllCostumes(kvp.Value.GetComponent<ShopListItem>());
            }
        }            
    }
    #endregion

    #region BuySingleUse methods
    /// <summary>
    /// Buys one item with automatically chosen currency. On success the item's effect is applied
    /// and a popup is shown, except for mystery boxes, which open their reward through
    /// openMysteryBoxSignal instead. Buying the tutorial box marks that tutorial done and announces
    /// it.
    /// </summary>
    private void BuySingleUse(string groupID, string itemID)
    {        
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

		contactingStoreOverlay.SetActive (true);
        storeManager.BuyItem(itemID, CurrencyType.AutoDetect).Done((BuyItemResult result) =>
        {
            if (result.resultCode == BuyItemResultCode.Success)
            {
                currencyStateChanged.Dispatch();
                contactingStoreOverlay.SetActive(false);
                RefreshSingleUseItem(groupID, itemID);
                AnalyticsTransactionReport(groupID, itemID);
                // Mystery box and max out hearts popup
                if (groupID != "MysteryBox" && groupID != "MysteryBoxTutorial")
                {
                    ShowNotificationPopup(result.resultCode, groupID, itemID);
                }
                
                // Tutorial mystery box is bought first time
                if(groupID=="MysteryBoxTutorial")
                {
                    mapStateModel.SetMysteryBoxTutorial();
                    mysteryBoxTutorialBought.Dispatch();
                    analytics.TutorialStepCompleteEvent("MYSTERY_BOX_TUTORIAL");
                }  
            }
            else
            {
				contactingStoreOverlay.SetActive (false);
                ShowNotificationPopup(result.resultCode, groupID, itemID);
            }
        });
    }

    /// <summary>
    /// Mystery boxes are opened. MaxOutHearts fills energy to its maximum and then brings the tile
    /// in line with it. Any other item announces its quantity change, and
    /// OnSingleUseItemQuantuityChanged updates the counter.
    /// </summary>
    private void RefreshSingleUseItem(string groupID, string itemID)
    {
        if (groupID == "MysteryBox" || groupID == "MysteryBoxTutorial")
        {
            ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
            openMysteryBoxSignal.Dispatch(itemConfigData);
        }
        else if (groupID == "MaxOutHearts")
        {
            energySystemService.ChargeEnergy(energySystemService.MaxEnergy);
            RefreshMaxOutHeartsIfNecessary();
        }
        else
        {
            singleUseItemQuantuityChanged.Dispatch(groupID, itemID);
        }
    }

    /// <summary>
    /// Adds one unit only when the item is absent, so calling this again for an owned item changes
    /// nothing.
    /// </summary>
    private void AddToInventoryIfNotExist(string itemID)
    {
        if(!inventoryStateModel.HasItem(itemID))
        {
            Debug.LogError("itemId add to inventory: " + itemID);
            inventoryStateModel.IncreaseQuantity(itemID, 1);            
        }
    }
    #endregion
	
    #region BuyIAP methods
    /// <summary>
    /// Needs internet; without it, the no-connection popup opens and nothing is bought. On success
    /// it marks the tile owned, adds the PackCost items to inventory, unlocks doors and raises
    /// achievements for the bundles. A popup follows every result, and ShowNotificationPopup also
    /// hides the overlay after a failure. A thrown exception is shown as a failed in-app purchase.
    /// </summary>
    void BuyPackIAPItem(string groupID)
    {
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if(!networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();
            return;
        }

        //storeOperations
        ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig(groupID); 
        contactingStoreOverlay.SetActive(true);
        Debug.Log("<<<++ BuyPackIAPItem groupID: "+ groupID);
        try
        {
            storeManager.BuyItemGroup(groupID).Done((BuyItemResult result) =>
            {
                if (result.resultCode == BuyItemResultCode.Success)
                {
                    contactingStoreOverlay.SetActive(false);
                    if(allItems[groupID] != null)
                    {
                        if(allItems[groupID].GetComponent<ShopListItem>().onCheckmark != null)
                        {                        
                            allItems[groupID].GetComponent<ShopListItem>().onCheckmark.SetActive(true);
                            allItems[groupID].GetComponent<ShopListItem>().buyButton.gameObject.SetActive(false); 
                            string itemPackCostID = string.Empty;
                            for (int i = 0; i < groupData.items.Count; i++ )
                            {
                                if(itemConfigModel.GetItem(groupData.items[i]).itemType == ItemType.PackCost)
                                {
                                    if(groupID == "UnlockAllStaff")
                                    {
                                        // For UnlockAllStaff, both sub-pack cost items are
                                        // recorded as well, so those tiles show as bought through
                                        // the bundle checks.
                                        AddToInventoryIfNotExist("AllClassesUnlockCost");
                                        AddToInventoryIfNotExist("AllCostumesUnlockCost");
                                    }
                                    AddToInventoryIfNotExist(itemConfigModel.GetItem(groupData.items[i]).id);
                                }
                            }
                        }
                    }  
                    currencyStateChanged.Dispatch();
                    if(groupData.id == "CorridorDoors" || groupData.id == "UnlockAllStaff")
                    {
                        foreach (string s in groupData.items)
                        {
                            // Only door items that are not the cost entry are unlocked, with IAP
                            // as the unlocking type.
                            if(s.Contains("CorridorDoor") && itemConfigModel.GetItem(s).itemType != ItemType.PackCost)
                            {
                                mapStateModel.AddToUnlockedDoors(s);
                                corridorDoorUnlocked.Dispatch(itemConfigModel.GetItem(s), DoorsController.UnlockingType.IAP);
                            }
                        }
                    }
                    if(groupData.id == "AllCostumesUnlock" || groupData.id == "UnlockAllStaff")
                    {
                        achievementManager.IncreaseProgress("New_Look", 1);
                        achievementManager.IncreaseProgress("Lookin_Good", 3);
                        achievementManager.IncreaseProgress("High_Class_Cheater", 7);
                        mapStateModel.SetTutorialFirstOpenCharacterSelectionShown();
                    }
                }
                ShowNotificationPopup(result.resultCode, groupID);
            });
        }
        catch(System.Exception)
        {
            contactingStoreOverlay.SetActive(false);
            ShowNotificationPopup (BuyItemResultCode.InAppPurchaseFailed, groupID);
        }         
    }

    private void RefreshPackIAPItem(ItemGroupConfigData groupData)
    {     
        RefreshAllItems();
        currencyStateChanged.Dispatch();
    }

    /// <summary>
    /// Uses the same internet check. On success, RemoveAds is added to inventory here and the
    /// currency text is redrawn. The popup shown for every result also closes the overlay.
    /// </summary>
    private void BuyStoreSingleIAPItem(string groupID, string itemID)
    {
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (!networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();
            return;
        }
        //storeOperations
        contactingStoreOverlay.SetActive(true);
        ItemConfigData itemConfigData = itemConfigModel.GetConfig(itemID);
        Debug.Log("<<<++ BuyStoreSingleIAPItem itemID: " + itemID + " IAPconfigID: " + itemConfigData.iapConfigId);
        try
        {
            storeManager.BuyItem(itemID, CurrencyType.AutoDetect).Done((BuyItemResult result) =>
            {
                if (result.resultCode == BuyItemResultCode.Success)
                {
                    if(itemID == "RemoveAds")
                    {
                        AddToInventoryIfNotExist(itemID);
                    }
                    currencyStateChanged.Dispatch();
                    AnalyticsTransactionReport(groupID, itemID);
                }
                ShowNotificationPopup(result.resultCode, groupID);
            });
        }
        catch (System.Exception)
        {
            ShowNotificationPopup (BuyItemResultCode.InAppPurchaseFailed, groupID, itemID);
            contactingStoreOverlay.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// On success it refills the tile, replacing its listeners, redraws the currency text and shows
    /// the popup. The overlay is closed after either outcome.
    /// </summary>
    void BuyItemForCurrency(string groupID, string itemID) 
    {
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		contactingStoreOverlay.SetActive (true);
        storeManager.BuyItem(itemID, CurrencyType.AutoDetect).Done((BuyItemResult result) =>
        {
            if (result.resultCode == BuyItemResultCode.Success)
            {
                ItemGroupConfigData itemGroupConfigData = itemGroupConfigModel.GetConfig(groupID);
                GameObject item = allItems[groupID];
                ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
                FillItem(item, itemConfigData, itemGroupConfigData, true);
                currencyStateChanged.Dispatch();
                ShowNotificationPopup(result.resultCode, groupID, itemID);
                AnalyticsTransactionReport(groupID, itemID);
            }
            else
            {
                ShowNotificationPopup(result.resultCode, groupID, itemID);
            }
			contactingStoreOverlay.SetActive (false);
        });
    }

    void RefreshStoreSingleIAPItem()
    {
        currencyStateChanged.Dispatch();
    }


    #region BuyFree methods
    /// <summary>
    /// Needs internet and an item of type Reward. Any configured URL is opened. If the item is not
    /// yet owned, the reward is collected and claimed and the coin text redrawn before the store
    /// call that records the item; on success the tile switches to claimed. An owned item only
    /// opens the URL.
    /// </summary>
    private void BuyFreeItem(string groupID, string itemID)
    {
        if (!networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();
            return;
        }
        ItemConfigData itemConfigData=itemConfigModel.GetItem(itemID);
        if(itemConfigData.itemType == ItemType.Reward)
        {
            string url = itemServices.GetUrlForFreeItem(itemConfigData);
            if (url != string.Empty)
            {
                Application.OpenURL(url);
            }

            if (!inventoryStateModel.HasItem(itemID))
            {
                RewardItemConfigData rewardItemConfigData = rewardItemConfigModel.GetItemById(itemConfigData.itemTypeKey);
                rewardService.CollectReward(rewardItemConfigData.rewardConfigId);
                rewardStateModel.ClaimReward(rewardItemConfigData.rewardConfigId, rewardItemConfigData.id);
                ChangeCurrencyText();
                storeManager.BuyItem(itemID, CurrencyType.AutoDetect).Done((BuyItemResult result) =>
                {
                    if (result.resultCode == BuyItemResultCode.Success)
                    {
                        RefreshFreeItem(groupID);
                        AnalyticsTransactionReport(groupID, itemID);
                    }
                    else
                    {
                        Debug.Log("<<<++ resultCode is "+((BuyItemResultCode)result.resultCode).ToString());
                    }
                });
            }
        }
        else
        {
            Debug.LogError("Item " + itemID + " have a wrong ItemType, it must be Reward !");
        }
    }

    private void RefreshFreeItem(string groupID)
    {
        // Replaces the buy button with the claimed button. The group must be in allItems, and its
        // tile must have a claimed button.
        GameObject item = allItems[groupID];
        ShopListItem shopListItem = item.GetComponent<ShopListItem>();
        shopListItem.buyButton.gameObject.SetActive(false);
        shopListItem.claimedButton.gameObject.SetActive(true);
    }
    #endregion

    #region BuyRewardVideo methods
    /// <summary>
    /// Without internet, it opens the no-connection popup and keeps the shop active. Otherwise it
    /// requests an ad for the first reward only; an empty reward list requests nothing. The reward
    /// itself arrives in OnRewardedAdResultSignal.
    /// </summary>
    private void BuyRVItem(string groupID, string itemID)
    {        
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (!networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();
            gameObject.SetActive(true);
            return;
        }
        ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
        GameObject item = allItems[groupID];

        RewardItemConfigData rewardItemConfigData = rewardItemConfigModel.GetItemById(itemConfigData.itemTypeKey);
        foreach (GameElementData gameElementData in rewardItemConfigData.rewards)
        {
            requestRewardedAdsSignal.Dispatch(gameElementData);
            break;
        }
        AnalyticsTransactionReport(groupID, itemID);
    }

    private void BuyTutorialMysteryBoxItem(string groupID, string itemID)
	{
		// The tutorial box tile is destroyed before the purchase starts; the rest is the normal
		// single-use purchase.
		Destroy (tutorialMysteryBoxElement);
		BuySingleUse (groupID, itemID);
	}

	private void BuyTutorialUpgradeItem(string groupID, string itemID)
	{
		 // Announces the first upgrade made in the shop before running the normal powerup
		 // purchase.
		 powerupUpgradedFirstTimeInShop.Dispatch();
		BuyPowerup (groupID, itemID);
	}

    private void RefreshRewardVideoItem()
    {
        // After a one-second wait, redraws the coins and checks again whether an ad is ready.
        StartCoroutine(DelayedChangeCurrencyText(1));
    }

    private IEnumerator DelayedChangeCurrencyText(float delay)
    {
		yield return new WaitForSeconds (delay);
		ChangeCurrencyText ();
        CheckIsVideoReadyAndSetElementsForBuyButton ();
    }
    #endregion
   
    #region Popup 

    /// <summary>
    /// Hides the overlay if it is shown and takes the currency of the item's first cost, or an
    /// empty key for packs and items without costs. It then opens the popup modal and passes it the
    /// result, the group and that currency. The popup's close comes back through
    /// OnBuyNotificationPopupAnimationOutFinished.
    /// </summary>
    void ShowNotificationPopup(BuyItemResultCode resultCode, string groupID, string itemID = "")
    {
        if(contactingStoreOverlay.activeSelf)
        {
            contactingStoreOverlay.SetActive(false);
        }
		// A local variable; the field of the same name is left untouched.
		string insufficientCurrencyType = string.Empty;
		if (itemID != string.Empty) {
			ItemConfigData itemData = itemConfigModel.GetItem (itemID);
			if (itemData.costs.Count > 0) {
				insufficientCurrencyType = itemData.costs [0].key;
			}
		}
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.Masked), true, true);
		buyNotificationPopupStarted.Dispatch(resultCode, groupID, insufficientCurrencyType);
    }
    #endregion

    void AddNewUnlockedItemsIfExist()
    {
        if (newUnlockedItems.Count > 0)
        {
            foreach (string s in newUnlockedItems)
            {
                ItemGroupConfigData itemGroupConfigData = itemGroupConfigModel.GetConfig(s);

                if (itemServices.isUpgradebale(itemGroupConfigData))
                {
                    RefreshPowerupItem(itemGroupConfigData);
                }
                else if (itemGroupConfigData.category == "Single Use")
                {
                    RefillItem(itemGroupConfigData);
                }
                else
                {                    
                    bool loadInWrappedInnerContent = false;
					if (itemGroupConfigData.category == "Boost" || itemGroupConfigData.category == "Single Use" || 
						itemGroupConfigData.category == "Powerup")
                    {
                        loadInWrappedInnerContent = true;
                    }

                    LoadShopItem(itemGroupConfigData, categoryScrollContents[itemGroupConfigData.category], loadInWrappedInnerContent);

                    if (loadInWrappedInnerContent)
                    {
                        CalculateAndSetHeight(categoryScrollContents[itemGroupConfigData.category].transform.parent.gameObject);
                    }
                }
            }

            newUnlockedItems.Clear();
        }
    }

    #endregion

    /// <summary>
    /// Switches to the Store tab only if it is not already open, then scrolls by currency: SOFT
    /// goes to the top and HARD to the bottom. The string must name a Currency member, because
    /// Enum.Parse throws otherwise.
    /// </summary>
    void GoToStoreTab(string insufficientCurrencyType)
    { 
        if (pressedTab != ShopTabs.STORE)
        {
            EnableTab(ShopTabs.STORE);
        }

        Currency currencyType =(Currency)System.Enum.Parse (typeof(Currency), insufficientCurrencyType);
        if (currencyType == Currency.SOFT)
        {
            scrollList.normalizedPosition=new Vector2(0,1);
        }
		else if (currencyType == Currency.HARD)
        {	
            scrollList.normalizedPosition=new Vector2(0,0);
        }
    }

	void AnalyticsTransactionReport (string groupID, string itemID)
	{
		ItemConfigData itemData = itemConfigModel.GetItem (itemID);
		int price = 0;
		string currency = string.Empty;
		if (itemData.costs.Count > 0) {
			price = itemData.costs [0].value;
			currency = itemData.costs [0].key;
		}
	}

    #region Callbacks

    public void OnClickHandlerFbConnect()
    {
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // The login prompt opens only when the player is not already logged in and verified.
        if(!generalServices.FacebookIsLoggedInAndVerified())
        {
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
        	promptModalStarted.Dispatch(true, false);
        }
	}

    public void OnClickHandlerClose()
    {
        // A visible tutorial hand with positive scale means step 3 is running, so closing
        // completes that step and stops the pulse.
        if(tutorialHand.activeSelf)
        {
            if(tutorialHand.transform.localScale.x > 0)
            {
				analytics.TutorialStepCompleteEvent("TUTORIAL_SHOP_3");
                tutorialHand.GetComponent<Pulsar>().KillPulse();
            }	
        }
	
        // Reset so the next open waits a frame again. ShopOpenedFrom is reset after the closed
        // signal has gone out.
        openShop = false;
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);
		shopClosedSignal.Dispatch (); 
        GetComponent<AppModalView>().Close();
		ShopOpenedFrom = "MAP";
	}

    public void OnClickHandlerUpgrades()
    {
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // A refresh left pending by a social login is applied before the tab is shown.
        if (refreshAllUpgrades)
        {
            RefreshAllItems();
            refreshAllUpgrades = false;
        }
        EnableTab(ShopTabs.UPGRADES);
    }

    public void OnClickHandlerFreeStuff()
    {
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        EnableTab(ShopTabs.FREE_STUFF);
    }

    public void OnClickHandlerStore()
    { 
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        EnableTab(ShopTabs.STORE);
    }

    public void OnClickHandlerSoftCurrencyPlus()
    {
		// Set before GoToStoreTab so the analytics event from EnableTab carries it. If the Store
		// is already open, no event is sent.
		ShopOpenedFrom = "STORE_OPEN_FROM_COIN_BAR";
        GoToStoreTab("SOFT");
    }

    public void OnClickHandlerHardCurrencyPlus()
    { 
        GoToStoreTab("HARD");
    }

    /// <summary>
    /// Routes a buy click by the group's category: Powerup, Single Use, in-app, currency-priced or
    /// pack items in Boost, Store and CorridorDoors, Free rewards, reward videos, and the two
    /// tutorial groups. Other categories buy nothing. Achievements are recounted after every click.
    /// </summary>
    public void OnClickHandlerBuyInStore(string groupID, string itemID, bool packItem = false)
    {
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        analytics.UIInteractionEvent(groupID, "SHOP");

        ItemGroupConfigData itemGroupConfigData = itemGroupConfigModel.GetConfig(groupID);
        bool isSingleIAPitem = false;

        if (itemGroupConfigData.category == "Powerup")
        {
            BuyPowerup(groupID, itemID);
        }
        else if (itemGroupConfigData.category == "Single Use")
        {
            BuySingleUse(groupID, itemID);
        }
        else if (itemGroupConfigData.category == "Boost" || itemGroupConfigData.category == "Store" || itemGroupConfigData.category == "CorridorDoors")
        {  // single item or pack [RemoveAd, UnlockAll, CorridorDoors]
            // An empty item id comes from pack tiles and means the whole pack.
            if (itemID != string.Empty)
            {
                ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
                if (itemConfigData.category == "RewardVideo")
                {
                    BuyRVItem(groupID, itemID);
                }
                else if (itemConfigData.iapConfigId != string.Empty && itemConfigData.iapConfigId != "EMPTY")
                { // store item or iap pack item(CorridorDoors)
                    BuyStoreSingleIAPItem(groupID, itemID);
                }
                else if(itemGroupConfigData.category == "CorridorDoors")
                {   // CorridorDoors pack fit
                    BuyPackIAPItem(groupID);
                }
                else    // store item fit
                {
                    BuyItemForCurrency(groupID, itemID);
                }
            }
            else
            {   // RemoveAds pack, All staff pack
                BuyPackIAPItem(groupID);
            }
        }
        else if (itemGroupConfigData.category == "Free")
        {
            BuyFreeItem(groupID, itemID);
        }
        else if (itemGroupConfigData.category == "RewardVideo")
        {
            BuyRVItem(groupID, itemID);
        }
        else if (itemGroupConfigData.category == "Tutorial Shop")
		{
			if (itemGroupConfigData.id == "MysteryBoxTutorial")
			{
				BuyTutorialMysteryBoxItem(groupID, itemID);
			}
			else if (itemGroupConfigData.id == "UpgradeTutorial")
			{
				BuyTutorialUpgradeItem(groupID, itemID);
			}
		}
		// Runs right after the purchase starts, so it reads whatever levels the item services
		// report at that moment.
		ReportAchievementData ();
    }

	void ReportAchievementData()
	{
		// This recounts from scratch every time. The Power_Cheater check runs after the loop, once
		// every powerup has been visited.
		numberOfPowerups = 0;
		powerupsWithFiveStars = 0;

		List<ItemGroupConfigData> itemGroupConfigDatas = itemGroupConfigModel.GetAllGroups ();
		foreach (ItemGroupConfigData itemGroupConfigData in itemGroupConfigDatas) 
		{
			if (itemGroupConfigData.category == "Powerup")
			{
				numberOfPowerups ++;
				if(itemServices.GetLevelOfItem (itemGroupConfigData) == 5)
				{
					powerupsWithFiveStars ++;
					string itemID = itemGroupConfigData.GetId();
					switch(itemID)
					{
					case "Odie":
						achievementManager.IncreaseProgress("Busted", 1);
						break;
					case "Invisibility":
						achievementManager.IncreaseProgress("See_Through_You", 1);
						break;
					case "Pookie":
						achievementManager.IncreaseProgress("Smoooth", 1);
						break;
					case "Timefreeze":
						achievementManager.IncreaseProgress("McFly", 1);
						break;
					case "Lasagna":
						achievementManager.IncreaseProgress("Hyper", 1);
						break;
					}
				}

            }
        }
		// With no Powerup groups, both counts are 0 and this check also passes.
		if(numberOfPowerups == powerupsWithFiveStars)
		{
			achievementManager.IncreaseProgress("Power_Cheater", 1);
		}
    }

    /// <summary>
    /// Handles an open request. If tiles already exist and a reload or a restore is flagged, it
    /// only refreshes them. Otherwise it records the forced tab and currency, reports analytics,
    /// builds all tiles on the first open, redraws the coins, checks the ad, optionally starts the
    /// tutorial scroll and schedules OpenShopInNextFrame.
    /// </summary>
    private void OnShopModalStarted(ShopTabs forcedTab, string insufficientCurrencyType)
    {
        // && binds before ||, so this reads as: tiles exist AND (reload OR restored).
        if(allItems.Count > 0 && reloadShop || allItems.Count > 0 && refreshAfterPurchasesRestored)
        {
            if(refreshAfterPurchasesRestored)
            {
                Debug.Log("<<<++ Shop refreshed after Purchases Restored");
			}
            generalServices.RefreshCorridorDoors();
            RefreshAllItems();
            reloadShop = false;
            refreshAfterPurchasesRestored = false;
            // Returns before tab selection and before OpenShopInNextFrame is scheduled.
            return;
        }

        this.forcedTab = forcedTab;
		this.insufficientCurrencyType = insufficientCurrencyType;
		if (forcedTab != ShopTabs.NONE)
		{
			EnableTab (forcedTab);
		}
		else
		{
			ReportShopToAnalytics (ShopTabs.UPGRADES.ToString(), ShopTabs.UPGRADES.ToString(), "SHOP");
		}
		if(!mapStateModel.IsTutorialFirstPowerupUpgradeShown())
		{
			analytics.TutorialStepCompleteEvent("MAP_SHOP_IS_OPEN");
		}

        // Must be set before any tile is filled, because FillItem reads its unlocks.
        mapConfigData = mapConfigModel.GetMapConfigById("Default");
        if (categoryScrollContents.Count == 0)
        {
            itemServices.Init();

            categoryScrollContents.Add("CorridorDoors", contentFreeStuff.gameObject);
            categoryScrollContents.Add("Boost", contentFreeStuff.gameObject);
            categoryScrollContents.Add("Single Use", contentUpgradesSingleUse);
			categoryScrollContents.Add("Powerup", contentUpgradesPowerups);
            categoryScrollContents.Add("RewardVideo", contentFreeStuff.gameObject);
            categoryScrollContents.Add("Free", contentFreeStuff.gameObject);
            categoryScrollContents.Add("Store", contentStore.gameObject);
            categoryScrollContents.Add("Tutorial Shop", gameObject);

			List<ItemGroupConfigData> itemGroupConfigDatas = itemGroupConfigModel.GetAllGroups ();
            itemServices.SortGroupListItems(itemGroupConfigDatas, ItemServices.SortOrder.ASC);
            // The order matters: Single Use loads first and places MysteryBox, whose position the
            // Tutorial Shop tiles loaded last depend on.
            LoadByCategory(itemGroupConfigDatas, contentUpgradesSingleUse, "Single Use", true);
            LoadByCategory(itemGroupConfigDatas, contentUpgradesPowerups, "Powerup", true);
            LoadByCategory(itemGroupConfigDatas, contentFreeStuff.gameObject, "RewardVideo");
            LoadByCategory(itemGroupConfigDatas, contentFreeStuff.gameObject, "Boost");
            LoadByCategory(itemGroupConfigDatas, contentFreeStuff.gameObject, "CorridorDoors");
            LoadByCategory(itemGroupConfigDatas, contentStore.gameObject, "Store");  
            LoadByCategory(itemGroupConfigDatas, contentFreeStuff.gameObject, "Tutorial Shop");
		}

		ChangeCurrencyText();
        CheckIsVideoReadyAndSetElementsForBuyButton ();
        if(showUpgradeTut && tutorialUpgradeElement!=null)
        {
            // Starts the tutorial scroll from the top of the list.
            scrollList.verticalNormalizedPosition = 1f;
            updater -= ScrollOnItemForUpgrade;
            updater += ScrollOnItemForUpgrade;
        }

        // Removing before adding leaves exactly one pending open, even when requests repeat.
        updater -= OpenShopInNextFrame;
        updater += OpenShopInNextFrame;
	}

    /// <summary>
    /// Scrolls down by 0.5 normalized units per second. From the top it reaches 0.455 after about
    /// 1.09 s, stops there exactly and shows the tutorial tile.
    /// </summary>
    private void ScrollOnItemForUpgrade()
    {
        scrollList.verticalNormalizedPosition -= Time.deltaTime / 2f;
        if(scrollList.verticalNormalizedPosition <= 0.455f)
        {
            updater -= ScrollOnItemForUpgrade;
            scrollList.verticalNormalizedPosition = 0.455f;
            tutorialUpgradeElement.SetActive(true);
        }
    }

	void ReportShopToAnalytics (string shopID, string shopNAME, string shopTYPE)
	{
		// The last two arguments are always sent as 0.
		analytics.ShopEnteredEvent (shopID, shopNAME, shopTYPE, ShopOpenedFrom, 0, 0);
	}

	void OnShopPopupAnimationInFinished ()
	{
	}

	void OnShopPopupAnimationOutFinished ()
	{
	}

	void OnCurrencyStateChanged ()
	{
		ChangeCurrencyText ();
	}

	void OnNewStuffUnlocked (string groupID)
	{
		// Queues the unlocked group id in newUnlockedItems.
		newUnlockedItems.Add (groupID);
	}

	void OnSingleUseItemQuantuityChanged (string groupID, string itemID)
	{
        // Updates the "YOU HAVE" counter of the group's tile with the inventory quantity.
        GameObject item = allItems[groupID];
        if (item == null)
        {
            Debug.LogError("For this groupID: " + groupID + " not exist item in shop!");
        }
		ShopListItem shopListItem = item.GetComponent<ShopListItem>();
		int quantityNumber = inventoryStateModel.GetQuantity (itemID);
		shopListItem.quantityLabel.text ="YOU HAVE: "+ quantityNumber.ToString ();
	}

	void OnRewardedAdResultSignal(bool watch, GameElementData reward)
    {
        // Acts only on watched ads with a currency reward: the reward is handed to collection, a
        // popup opens under the group "FreeVideo", and the tile is refreshed after a delay.
        if (watch && reward.type == GameElementType.CURRENCY)
        {
			gameElementsData.Clear();
			gameElementsData.Add (reward);
			collectGameElementsSignal.Dispatch (gameElementsData);
			analytics.RVWatchedEvent("SHOP WATCH VIDEO FOR REWARD");
			ShowNotificationPopup(BuyItemResultCode.Success, "FreeVideo");
            RefreshRewardVideoItem();
        }
    }

    /// <summary>
    /// After the popup closes: the overlay is hidden, an insufficient-currency result jumps to the
    /// matching end of the Store, and all tiles and the currency text are refreshed.
    /// </summary>
    private void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
    {
        if (contactingStoreOverlay != null && contactingStoreOverlay.activeSelf)
        {
            contactingStoreOverlay.SetActive(false);
        }
        if (resultCode == BuyItemResultCode.InsufficientCurrency)
        {
            GoToStoreTab(insufficientCurrencyType);
        }

        RefreshAllItems();
        currencyStateChanged.Dispatch();
    }

    private void OnSocialLoginCompletedSignal(bool status, string msg)
    {
        // On success, the FbConnect tile switches to claimed and the upgrade tiles refresh on the
        // next Upgrades tab click.
        if (status)
        {          
            RefreshFreeItem("FbConnect");
            refreshAllUpgrades = true;
        }
    }

    private void OnModelSyncCompletedSignal()
    {
        // Only sets a flag. The refresh happens on the next open request, without rebuilding the
        // tiles.
        reloadShop = true;
    }
    #endregion 
}
