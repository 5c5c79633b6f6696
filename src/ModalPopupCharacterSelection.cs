/*
 * Runs the costume selection modal. On its start signal it loads the item groups on the first open
 * only. It creates one prefab instance per group in one of two horizontal scroll contents, one for
 * the TOM tab and one for the TAFFY tab, and then shows the view one frame later. Centring an
 * element dispatches a show-big signal. That signal fills the detail panel and picks a buy layout:
 * in use, switch, buy, discount, collect progress or social connect. Purchases go through the
 * store manager, and closing the result popup decides whether to refresh, close or send the player
 * to the coin shop. Per-frame work runs through one delegate that handlers add to and remove from,
 * so snapping and the deferred opening run only while they are subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ModalPopupCharacterSelection : BaseModalView, IBackButtonListener
{
    /// <summary>
    /// Tab selector. currentTab starts at NONE and is set to TOM or TAFFY, from the selected
    /// character, when the modal first starts.
    /// </summary>
    public enum CharacterSelectionTabs
    {
        NONE,
        TOM,
        TAFFY
    }
    
    public ScrollRect scrollView;
    public RectTransform charactersContent;
    /// <summary>
    /// Holds the TAFFY tab's costumes. EnableTab and CalculateNormalizedOffsetForScroll both pair
    /// this content with TAFFY.
    /// </summary>
    public RectTransform dancesContent;
    public Text title;
    public Text description;
    public Image TimeIcon;
    public Image CoinIcon;
    public Text Effect1Counter;
    public Text Effect1Description;
    /// <summary>
    /// Its fill is worked out in FillMainWindow from the effect 1 value on a scale of ten.
    /// </summary>
    public Image Effect1FillImage;
    public Text Effect2Counter;
    public Text Effect2Description;
    public Image Effect2FillImage;
    public Text priceStandard;
    public Image priceIconStandard;
    public Text priceDiscount;
    public Image priceIconDiscount;
    public Text oldPrice;
    public GameObject marker;
    public Text markerText;
    public GameObject imageHolder;
    /// <summary>
    /// The inactive objects are shown for the tab that is open and the plain buttons for the other
    /// tab, so only the closed tab can be tapped.
    /// </summary>
    public GameObject tomButtonInactive;
    public GameObject tuffyButtonInactive;
    public GameObject tomButton;
    public GameObject tuffyButton;
    public GameObject tomAlert;
    public GameObject taffyAlert;

    public GameObject buyPartStandardBuy;
    /// <summary>
    /// SetCurrency toggles this by comparing the soft price with the wallet. Every access is
    /// null-checked, so it may be left unassigned.
    /// </summary>
    public GameObject buyPartStandardBuyMarker;
    public GameObject buyPartStandardBuyWithDiscount;
    public GameObject buyPartFacebook;
    public GameObject buyPartSwitch;
    public GameObject buyPartInUse;
    /// <summary>
    /// Activated only when a progress restriction is not yet met. It then shows the token image,
    /// the fill and an "x/y" counter.
    /// </summary>
    public GameObject buyPartCollectProgress;

    public Text currentCollectibleCounterText;
    public Image collectiblesFillAmount;
    public GameObject collectiblesTokenImageHolder;

    public Button closeButton;
    public Button plusCurrencyButton;
    public Text softCurrency;

    /// <summary>
    /// Update copies this into _scaleForCentredElement every frame, so a change in the inspector
    /// takes effect on the next frame.
    /// </summary>
    [RangeAttribute(0.5f, 5f)]
    public float SelectedCharacterScale = 1.6f;

    public GameObject tutorialHand;

    public Transform tutFirstStepPosHolder;
    public Transform tutSecondStepPosHolder;

    /// <summary>
    /// SetBuyPart deactivates every object in this array before enabling the one that matches the
    /// item's state. A layout left out of the array can stay visible from the previously shown
    /// item.
    /// </summary>
    public GameObject[] buyPartLayouts;

    public GameObject contactingStoreOverlay;

    /// <summary>
    /// Half-width, in world units, of the snap area around centerSnapElement. With the centre at x
    /// 0 the limits become -0.05 and 0.05.
    /// </summary>
    private float snapAreaWidth = .05f;

    private delegate void Updater();

    /// <summary>
    /// Invoked from Update every frame. Awake adds Empty and nothing removes it, so Invoke always
    /// has a target after the other handlers are removed.
    /// </summary>
    private Updater updater;

    public Transform centerSnapElement;

    public Transform leftScrollLimit;

    public Transform rightScrollLimit;

    /// <summary>
    /// Both limits are set in OnCharacterSelectionModalStarted from the centre marker's world
    /// position at that moment.
    /// </summary>
    private float leftSnapAreaLimit;

    private float rightSnapAreaLimit;

    /// <summary>
    /// The centred element's world x plus 0.15, recomputed by CenterElement every frame it runs.
    /// </summary>
    private float elementForSnapPosX;

    private Vector3 newPosSnap = Vector3.zero;

    /// <summary>
    /// Sums the absolute snap x for each frame spent inside the snap area. CenterElement
    /// unsubscribes itself once the sum reaches 2, and DragFinished resets it.
    /// </summary>
    private float acumalateToUnsubscribeUpdater;

    private RectTransform scrollContentSnap;

    /// <summary>
    /// The content's x from the previous CenterElement frame. A value of 0 here, or in the current
    /// frame, is treated as having no sample, and no snapping happens.
    /// </summary>
    private float previusFramePosx = 0;

    private float currentFramePosx = 0;

    private float diffBetweenFrames = 0;

    private float posDiffSnap;

    /// <summary>
    /// Injected signals and models. The start, login and sync listeners are added in Awake and
    /// Start and removed in OnDestroy. The rest are bound in OnEnable and OnDisable.
    /// </summary>
    [Inject]
    public CharacterSelectionModalStarted characterSelectionModalStarted { get; set; }

	[Inject]
	public CharacterSelectionPopupAnimationInFinished characterSelectionPopupAnimationInFinished { get; set; }

	[Inject]
	public CharacterSelectionPopupAnimationOutFinished characterSelectionPopupAnimationOutFinished { get; set; }

	[Inject]
	public CharacterSelectionShowBig characterSelectionShowBig { get; set; }

	[Inject]
	public ItemGroupConfigModel itemGroupConfigModel { get; set; }

	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }

	[Inject]
	public CurrencyStateModel currencyStateModel { get; set; }

	[Inject]
	public CurrencyStateChanged currencyStateChanged { get; set; }

	[Inject]
	public ItemServices itemServices { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public ProgressStateModel progressStateModel { get; set; }

	[Inject]
	public IStoreManager storeManager { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	[Inject]
	public BuyNotificationPopupStarted shopNotificationPopupStarted { get; set; }

	[Inject]
	public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }

	[Inject]
	public NetworkCheck networkCheck { get; set; }
	
	[Inject]
	public ISocialNetworkService facebookService { get; set; }
	
	[Inject]
	public SocialStateModel socialStateModel { get; set; }

	[Inject]
	public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

	[Inject] 
	public RestrictionVerifier restrictionVerifier { get; set; }

	[Inject] 
	public PromptModalStarted promptModalStarted { get; set; }

	[Inject] 
	public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public ShopModalStarted shopModalStarted { get; set; }

	[Inject]
	public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }

	[Inject]
	public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }

	[Inject]
	public CharacterSelectionNewElementInCenter characterSelectionNewElementInCenter { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

    [Inject]
    public AchievementManager achievementManager { get; set; }

    [Inject]
    public UpdateCharacterIcon UpdateCharacterIcon { get; set; }

    [Inject]
    public FinishTutorialMapStep finishTutorialMapStep { get; set; }

	[Inject]
	public IGUIManager GUIManager { get; set; }

	private CharacterSelectionTabs currentTab;

	/// <summary>
	/// Filled on the first start. An empty list is what makes OnCharacterSelectionModalStarted
	/// build the scroll contents.
	/// </summary>
	private List<ItemGroupConfigData> allGroupConfigDataList = new List<ItemGroupConfigData>();

    /// <summary>
    /// Keyed by group ID. LoadCharacterItem puts a group here when its item category is
    /// "TomCostumes" and into allfemaleCostumes otherwise. Dictionary.Add throws if a group ID is
    /// added twice.
    /// </summary>
    private Dictionary<string, ItemConfigData> allmaleCostumes = new Dictionary<string, ItemConfigData>();

    private Dictionary<string, ItemConfigData> allfemaleCostumes = new Dictionary<string, ItemConfigData>();

    /// <summary>
    /// The TOM-side instances, under the same group keys as allmaleCostumes. CenterElement and the
    /// checkmark and tutorial code look them up by key.
    /// </summary>
    private Dictionary<string, GameObject> allCostumesGameObjects = new Dictionary<string, GameObject>();

    private Dictionary<string, GameObject> allfemaleCostumesGameObjects = new Dictionary<string, GameObject>();

    private Dictionary<string, ItemConfigData> allItemsForRefresh = new Dictionary<string, ItemConfigData>();

    /// <summary>
    /// Set whenever an item is shown big. Buying, switching and the post-purchase refresh all act
    /// on this ID.
    /// </summary>
    private string currentItemID = string.Empty;

    private string currentGroupItemID = string.Empty;

    /// <summary>
    /// The key CenterElement uses to find the element to snap to in the game-object dictionaries.
    /// </summary>
    private string lastInCenter = string.Empty;

    private string _effect1CircleTxt = string.Empty;

    private string _effect1CircleDesc = string.Empty;

    private string _effect2CircleTxt = string.Empty;

    private string _effect2CircleDesc = string.Empty;

    /// <summary>
    /// Also written as a side effect inside FindInitialCostume, which falls back to its old value
    /// when no costume matches.
    /// </summary>
    private KeyValuePair<string, ItemConfigData> _initialCostume;

    private float _effect1FillFactor;

    private float _effect2FillFactor;

    /// <summary>
    /// Set when the first purchase completes the tutorial. The next notification dismissal that is
    /// not an insufficient-currency result reads it, clears it and closes the view.
    /// </summary>
    private bool _closeAfterTutorial = false;

    private ItemCharacter _centredCharacter;

    private Transform imageOfCentredElement;

    private Vector3 _scaleForCentredElement = new Vector3(1.6f, 1.6f, 1.6f);

    private Vector3 _scaleForUncentredElement = Vector3.one;

    /// <summary>
    /// Set by a successful social login. The next modal start re-runs SetBuyPart for the
    /// TomCostumes items that carry the connect restriction.
    /// </summary>
    private bool refreshFbConnectItems = false;
    
    /// <summary>
    /// Two-step flag for OpenCharacterSelectionInNextFrame. Close resets it so the next open waits
    /// a frame again.
    /// </summary>
    private bool openCharacterSelection = false;

    protected override void Awake()
    {
        base.Awake();

        // Empty is added before anything else so that Invoke in Update never runs on a null
        // delegate.
        updater += Empty;

        // Registered here, not in OnEnable, so it still receives the start signal while the view
        // is disabled. OnDisable removes only the listeners added in OnEnable.
        characterSelectionModalStarted.AddListener(OnCharacterSelectionModalStarted);
    }

    protected override void Start()
    {
        // These two listeners stay until OnDestroy. The login listener also removes itself after
        // the first successful login.
        socialLoginCompletedSignal.AddListener(OnSocialLoginCompletedSignal);
        modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
    }

	private void Update()
	{
        _scaleForCentredElement = new Vector3(SelectedCharacterScale, SelectedCharacterScale, SelectedCharacterScale);

        updater.Invoke();
    }

    private void Empty()
    {
    }

    /// <summary>
    /// With the flag false, the first call only sets it. The call on the next Update then
    /// dispatches the opened signal, activates the view and unsubscribes, so activation lags the
    /// start signal by one frame.
    /// </summary>
    private void OpenCharacterSelectionInNextFrame()
    {
        if(openCharacterSelection == true)
        {
            characterSelectionOpenedSignal.Dispatch();
            gameObject.SetActive(true);
            updater -= OpenCharacterSelectionInNextFrame;
        }
        else
        {
            openCharacterSelection = true;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

		characterSelectionModalStarted.RemoveListener(OnCharacterSelectionModalStarted);
        socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
        modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Listeners bound here exist only while the view is enabled. Show-big, currency, prompt,
        // notification and centring signals dispatched while it is disabled reach no handler in
        // this class.
        AddCharactersListeners();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        RemoveCharactersListeners();
    }

    private void AddCharactersListeners()
	{
        characterSelectionShowBig.AddListener(OnCharacterSelectionShowBig);
        characterSelectionPopupAnimationInFinished.AddListener(OnCharacterSelectionPopupAnimationInFinished);
        characterSelectionPopupAnimationOutFinished.AddListener(OnCharacterSelectionPopupAnimationOutFinished);
        currencyStateChanged.AddListener(OnCurrencyStateChanged);
        buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
        promptAnimationOutFinished.AddListener(OnPromptAnimationOutFinished);
        characterSelectionNewElementInCenter.AddListener(OnCharacterSelectionNewElementInCenter);
    }

    /// <summary>
    /// Must remove exactly what AddCharactersListeners adds. An entry left behind would call back
    /// into a disabled view.
    /// </summary>
    private void RemoveCharactersListeners()
	{
		characterSelectionShowBig.RemoveListener(OnCharacterSelectionShowBig);
		characterSelectionPopupAnimationInFinished.RemoveListener(OnCharacterSelectionPopupAnimationInFinished);
		characterSelectionPopupAnimationOutFinished.RemoveListener(OnCharacterSelectionPopupAnimationOutFinished);
		currencyStateChanged.RemoveListener(OnCurrencyStateChanged);
		buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
		promptAnimationOutFinished.RemoveListener(OnPromptAnimationOutFinished);
		characterSelectionNewElementInCenter.RemoveListener(OnCharacterSelectionNewElementInCenter);
    }

    #region IBackButtonListener Methods

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
        // Returns true after closing, which reports the back press as consumed.
        Close();

        return true;
    }

    #endregion

    #region populating costumes content

    /// <summary>
    /// Scans the group's assets for the "prefabPath" entry, where the last match wins, and loads
    /// that path from Resources. It returns null when no entry exists. If Resources.Load finds
    /// nothing, Instantiate receives null and throws an ArgumentException. If the loaded asset is
    /// not a GameObject, the as-cast yields null.
    /// </summary>
    private GameObject InstantiateItemPrefab(ItemGroupConfigData groupData)
	{
        string prefabPath = string.Empty;

        foreach (var asset in groupData.assets)
        {
            if(asset.id == "prefabPath")
            {
                prefabPath = asset.value;
            }
        }

        if (prefabPath == string.Empty)
        {
            Debug.LogError("Not possible populate this item because prefabPath is not found!");
            return null;
        }

        UnityEngine.Object prefab = Resources.Load(prefabPath);

        var newItem = Instantiate(prefab) as GameObject;

		return newItem;
    }

    /// <summary>
    /// Requires an ItemCharacter component on the instance. It stores the data, places the
    /// silhouette and scroll images through itemServices and enables the character button.
    /// </summary>
    private GameObject PopulateItem(GameObject item, ItemConfigData data)
	{
		ItemCharacter itemCharacter = item.GetComponent<ItemCharacter>();
		itemCharacter.itemData = data;

		foreach (GenericPropertyData property in data.properties)
		{
			if (property.id == "imageSilhouette")
			{
				itemServices.SetImageOnItemHolder(itemCharacter.silhouetteHolder, property.value);
			}

			if (property.id == "imageScroll")
			{
                itemServices.SetImageOnItemHolder(itemCharacter.imageHolder, property.value);
			}
		}

		itemCharacter.charachterButton.gameObject.SetActive(true);

		// The object name becomes the item ID. CalculateNormalizedOffsetForScroll matches scroll
		// children against the inventory by this name.
		item.name = data.id;

		return item;
	}

    /// <summary>
    /// Creates one prefab instance per group. Every item ID in the group repopulates that same
    /// instance, so the last item listed decides its data, name and the dictionary it lands in.
    /// </summary>
    private void LoadCharacterItem(ItemGroupConfigData groupData, GameObject content)
	{
		var newItem = InstantiateItemPrefab(groupData);

        if(newItem == null)
        {
            Debug.LogError(groupData.category + " item is not instantiate successful! itemID = " + groupData.id);
            return;
        }

		GameObject populatedItem = null;

        ItemConfigData dataForItem = null;

		if (groupData.items.Count > 0)
		{
			foreach (string itemID in groupData.items)
			{
				var data = itemConfigModel.GetItem(itemID);

                // A missing PlayerPrefs key reads as 0, so social items are treated as not allowed
                // by default. Any item with an "FbConnect" restriction then ends the whole group
                // before it reaches the content or the dictionaries.
                if (PlayerPrefs.GetInt("isSocialNetworkAllowed") != 1)
                {
                    for (int i = 0; i < data.restrictions.Count; i++)
                    {
                        if (data.restrictions[i].key == "FbConnect")
                        {
                            return;
                        }
                    }
                }

                newItem.GetComponent<ItemCharacter>().groupID = groupData.id;

                dataForItem = data;

                populatedItem = PopulateItem(newItem, data);
			}
		}
		else
		{
			Debug.LogError("No items in editor for this group item! groupItemID = " + groupData.id);
		}

		// populatedItem stays null only when the group has no item IDs, and that error is logged
		// twice, here and above.
		if (populatedItem != null)
		{
			AddToContent(populatedItem, content);

            // Anything that is not "TomCostumes" goes to the female dictionaries. This comparison
            // uses the category of the last item in the group.
            if(dataForItem.category == "TomCostumes"){
                allmaleCostumes.Add(groupData.id, dataForItem);

                allCostumesGameObjects.Add(groupData.id, populatedItem);
            }
            else{
                allfemaleCostumes.Add(groupData.id, dataForItem);

                allfemaleCostumesGameObjects.Add(groupData.id, populatedItem);
            }
		}
		else
		{
			Debug.LogError(groupData.category + " item not populated successful! itemID = " + groupData.id);
		}
    }

	/// <summary>
	/// Places the item to the right of the current last child and widens the content to fit. The
	/// item is reset to local zero first so the offset is applied from a known origin.
	/// </summary>
	private void AddToContent(GameObject item, GameObject scrollContent)
	{
		float spaceFomInitialPosX = 550f;
		float space = 150f;
		float xPosNextItem = 0f;

		if (scrollContent.transform.childCount > 0)
		{
			Transform lastChildrenTransform = scrollContent.transform.GetChild(scrollContent.transform.childCount - 1);
			xPosNextItem = lastChildrenTransform.localPosition.x;
		}

		item.transform.parent = scrollContent.transform;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = Vector3.zero;

		float width = item.GetComponent<RectTransform>().GetWidth();

        // The item is already parented at this point, so the child count includes it. For 200-wide
        // items, the first lands at 0 + 200 + 150 = 350 and the second at 350 + 200 + 150 = 700.
        // Mathf.Abs treats a negative last x as its size.
        float extraSpacing = (scrollContent.transform.childCount <= 0) ? spaceFomInitialPosX : Mathf.Abs(xPosNextItem) + width + space;

		item.transform.localPosition = item.transform.localPosition.Add(x: extraSpacing);

		// The last child is now the item just placed, so this reads its new x.
		xPosNextItem = scrollContent.transform.GetChild(scrollContent.transform.childCount - 1).localPosition.x;

		// Content width is the last item's x plus its width plus 550. With the example above that
		// is 350 + 200 + 550 = 1100 after the first item and 1450 after the second.
		float contentWidth = xPosNextItem + width + spaceFomInitialPosX;

		scrollContent.GetComponent<RectTransform>().SetWidth(contentWidth);
	}

	private void LoadByCategory(GameObject scrollContent, string categoryName)
	{
		// Follows the list order, which OnCharacterSelectionModalStarted sorts ascending first, so
		// the scroll order follows that sort.
		foreach (var groupData in allGroupConfigDataList)
		{
			if (groupData.category == categoryName)
			{
                Debug.Log("+++ " + groupData.id);
				LoadCharacterItem(groupData, scrollContent);
			}
		}
	}

	/// <summary>
	/// Returns the first entry whose item is in use. If none is in use, it falls back to the
	/// index-1 entry seen during the scan. If there is none of either, it returns whatever
	/// _initialCostume held before. The enumeration stops at the first in-use item, so an index-1
	/// entry after that point is not recorded.
	/// </summary>
	private KeyValuePair<string, ItemConfigData> FindInitialCostume(Dictionary<string, ItemConfigData> costumesDict)
	{
        foreach (var item in costumesDict)
        {
            if(item.Value.index == 1)
            {
                _initialCostume = item;
            }

            if (inventoryStateModel.ItemInUse(item.Value.id))
            {
                return item;
            }
        }

        return _initialCostume;
	}

    #endregion

    #region content tab controller

    /// <summary>
    /// Swaps the content and button states and shows the tab's initial costume big, which fills the
    /// panel and starts snapping. It then scrolls to the in-use costume and sends the shop-entered
    /// analytics event. The 1 or 0 in that event comes from AnyItemAvailableToBuy for soft
    /// currency.
    /// </summary>
    private void EnableTab(CharacterSelectionTabs tab)
	{
        currentTab = tab;

		// ScrollRect drags move only the assigned content, so it has to follow the tab or the
		// hidden list would scroll.
		scrollView.content = (tab == CharacterSelectionTabs.TOM) ? charactersContent : dancesContent;
        charactersContent.gameObject.SetActive(tab == CharacterSelectionTabs.TOM);
        dancesContent.gameObject.SetActive(tab == CharacterSelectionTabs.TAFFY);
		tomButtonInactive.SetActive(tab == CharacterSelectionTabs.TOM);
		tomButton.SetActive(tab != CharacterSelectionTabs.TOM);
		tuffyButtonInactive.SetActive(tab == CharacterSelectionTabs.TAFFY);
		tuffyButton.SetActive(tab != CharacterSelectionTabs.TAFFY);

		_initialCostume = FindInitialCostume((tab == CharacterSelectionTabs.TOM) ? allmaleCostumes : allfemaleCostumes);
		characterSelectionShowBig.Dispatch(_initialCostume.Value, _initialCostume.Key);

		// Runs after the show-big dispatch, and CalculateNormalizedOffsetForScroll also turns on
		// the in-use element's spotlight.
		scrollView.normalizedPosition = CalculateNormalizedOffsetForScroll();

        analytics.ShopEnteredEvent("Costumes Shop", "Costumes Shop", "CHARACTER_SELECT", "MAP", (itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT) ? 1 : 0), 0);    
	}

	#endregion

	#region buy part

	/// <summary>
	/// Sets the currency into the buy section.
	/// </summary>
	/// <param name="itemData">Item data.</param>
	void SetCurrency(ItemConfigData itemData, Image priceIcon, Text priceText, int oldPrice)
	{
		// Walks every cost, so a later cost overwrites the text of an earlier one. SOFT keeps the
		// current icon sprite, while HARD swaps in the hard-currency image. N0 adds group
		// separators and no decimals, so 12500 shows as "12,500" under an English culture.
		foreach (var element in itemData.costs)
		{
			if (element.key == "SOFT")
			{
				priceText.text = string.Format("{0:N0}", element.value);

                int priceToDisableItem = element.value;

                int currenyInWallet = currencyStateModel.GetCurrency(Currency.SOFT).value;

                // Strict less-than: a price of 500 with exactly 500 coins hides the marker.
                if(priceToDisableItem < currenyInWallet)
                {
                    if(buyPartStandardBuyMarker != null)
                    {
                        buyPartStandardBuyMarker.SetActive(true);
                    }
                }
                else
                {
                    if (buyPartStandardBuyMarker != null)
                    {
                        buyPartStandardBuyMarker.SetActive(false);
                    }
                }
			}

			if (element.key == "HARD")
			{
				priceIcon.sprite = itemServices.mapImagesHolder.hardCurrencyImage;
				priceText.text = string.Format("{0:N0}", element.value);
			}
        }

		// With no old price, the strikethrough text keeps whatever the previously shown item set.
		if (oldPrice > 0)
		{
			this.oldPrice.text = string.Format("{0:N0}", oldPrice);
		}
	}

	/// <summary>
	/// Hides every layout, then chooses one. An owned item that is in use gets "in use", and an
	/// owned item that is not in use gets "switch". Otherwise, items with costs get buy or
	/// discount, and then the restrictions may add "switch", collect progress, or swap the buy
	/// layout for social connect.
	/// </summary>
	void SetBuyPart(ItemConfigData itemData)
	{
		foreach (GameObject iteem in buyPartLayouts)
		{
			iteem.SetActive(false);
		}

        if (inventoryStateModel.HasItem(itemData.id) && inventoryStateModel.ItemInUse(itemData.id))
        {
			buyPartInUse.SetActive(true);
		}
		else if (inventoryStateModel.HasItem(itemData.id) && !inventoryStateModel.ItemInUse(itemData.id))
		{
			buyPartSwitch.SetActive(true);
		}
		else
			{
				if (itemData.costs.Count > 0)
				{
					int oldPrice = 0;

					foreach (GenericPropertyData property in itemData.properties)
					{
						if (property.id == "OldPrice")
						{
							// TryParse writes 0 on failure, so a malformed OldPrice falls back to
							// the standard layout.
							int.TryParse(property.value, out oldPrice);
						}
					}

					if (oldPrice > 0)
					{
						buyPartStandardBuyWithDiscount.SetActive(true);

						SetCurrency(itemData, priceIconDiscount, priceDiscount, oldPrice);
					}
					else
					{
						buyPartStandardBuy.SetActive(true);

						SetCurrency(itemData, priceIconStandard, priceStandard, oldPrice);
					}
				}

                if (itemData.restrictions.Count > 0)
                {
                    // A satisfied restriction shows "switch" alongside any buy layout that was
                    // already activated above, because nothing here hides that layout.
                    if (restrictionVerifier.VerifyRestrictions(itemConfigModel.GetRestrictions(itemData.id)) == true)
                    {
                        buyPartSwitch.SetActive(true);
                    }
                    else if (!itemServices.HasFbConnectedRestriction(itemData))
                    {
						// Only the first restriction is used for the progress bar.
						int requiredAmount = itemData.restrictions[0].value;
						int progressAmount = 0;

						var progressModel = progressStateModel.GetProgress(itemData.restrictions[0].key);

						// A missing progress entry counts as 0.
						if (null != progressModel)
						{
							progressAmount = progressModel.value;
						}

						// Once progress reaches the requirement while the restriction still fails,
						// this branch activates no layout.
						if (progressAmount < requiredAmount)
						{
							buyPartCollectProgress.SetActive(true);

                            string path = itemServices.GetCollectibleRewardImage(itemData.restrictions[0].key);

							// The previous token image is returned first so the holder does not
							// pile up one child per item shown.
							if (collectiblesTokenImageHolder.transform.childCount > 0)
							{
								itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(collectiblesTokenImageHolder);
							}

							if (path != string.Empty)
							{
								var imageTokenPath = path + itemServices.GetPropertyFromItemDataById(itemData, "tokenCollectibleSuffix");
								itemServices.SetImageOnItemHolder(collectiblesTokenImageHolder, imageTokenPath);
							}

							// Three of ten gives a fill of 0.3 and the text "3/10".
							float calculatedFill = (float)progressAmount / (float)requiredAmount;
							collectiblesFillAmount.fillAmount = calculatedFill;

							currentCollectibleCounterText.text = progressAmount.ToString() + "/" + requiredAmount.ToString();
						}
                    }
                    else
                    {
                        // Connect-restricted items swap the standard buy layout for the social
                        // layout only when social features are allowed.
                        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1)
                        {
                            buyPartFacebook.SetActive(true);
							buyPartStandardBuy.SetActive(false);
                        }
                        else
                        {
                            buyPartFacebook.SetActive(false);
							buyPartStandardBuy.SetActive(true);
                        }
					}
				}
			}
	}

	/// <summary>
	/// Lights every element's spotlight in the open tab and re-enables both tab buttons. It reads
	/// the name, description, image and two effects from the item properties, then picks the buy
	/// layout.
	/// </summary>
	void FillMainWindow(ItemConfigData itemData)
	{
        GameObject scrollContent = (currentTab == CharacterSelectionTabs.TOM) ? charactersContent.gameObject : dancesContent.gameObject;

		foreach (Transform child in scrollContent.transform.GetChildren())
		{
            ItemCharacter itemChild = child.GetComponent<ItemCharacter>();

            if (itemChild != null)
			{
                itemChild.spotLight.gameObject.SetActive(true);
            }
		}

		tuffyButton.GetComponent<Button>().interactable = true;
		tomButton.GetComponent<Button>().interactable = true;
        
        string effect1val = string.Empty;
        string effect1desc = string.Empty;
        float effect1FillFactor = 0;

        string effect2val = string.Empty;
        string effect2desc = string.Empty;
        float effect2FillFactor = 0;

        foreach (GenericPropertyData property in itemData.properties)
		{
            switch (property.id)
			{
				case DatabaseID.UI_CHARACTER_NAME:
					title.text = property.value;
					break;
				
                case DatabaseID.UI_CHARACTER_DESCRIPTION:
					description.text = property.value;
					break;
				
				case DatabaseID.UI_CHARACTER_IMAGE:
					itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(imageHolder);
					itemServices.SetImageOnItemHolder(imageHolder, property.value);
					break;
				
                case DatabaseID.UI_CHARACTER_EFFECT_1_VALUE:
                    // float.Parse uses the current culture and throws on text that is not a
                    // number. That ends the fill before SetBuyPart runs.
                    effect1FillFactor = float.Parse(property.value);
                    break;
                
                case DatabaseID.UI_CHARACTER_EFFECT_1_TEXT:
                    effect1val = property.value;
                    break;
                
                case DatabaseID.UI_CHARACTER_EFFECT_1_DESCRIPTION:
                    effect1desc = property.value;
                    break;
                
                case DatabaseID.UI_CHARACTER_EFFECT_2_VALUE:
                    effect2FillFactor = float.Parse(property.value);
                    break;
                
                case DatabaseID.UI_CHARACTER_EFFECT_2_TEXT:
                    effect2val = property.value;
                    break;
                
                case DatabaseID.UI_CHARACTER_EFFECT_2_DESCRIPTION:
                    effect2desc = property.value;
                    break;
            }
		}

		// Each effect icon shows only when its text property is present. An effect without text
		// keeps its previous counter, description and fill.
		TimeIcon.gameObject.SetActive(effect1val != string.Empty);
		CoinIcon.gameObject.SetActive(effect2val != string.Empty);

		if (effect1val != string.Empty)
		{
			Effect1Counter.text = effect1val;
			Effect1Description.text = effect1desc;
			// 1 - (10 - v) / 10 equals v / 10, so 4 gives 0.4 and 10 gives 1. Zero or a negative
			// value shows a full bar. Image.fillAmount clamps values above 1.
			Effect1FillImage.fillAmount = (effect1FillFactor > 0) ? 1f - (10f - effect1FillFactor) / 10f : 1;
		}

        if (effect2val != string.Empty)
        {
			Effect2Counter.text = effect2val;
			Effect2Description.text = effect2desc;
			Effect2FillImage.fillAmount = (effect2FillFactor > 0) ? 1f - (10f - effect2FillFactor) / 10f : 1;
        }

		SetBuyPart(itemData);
	}

    void ChangeCurrencyText()
	{
		int softCurrencyResult = currencyStateModel.GetCurrency(Currency.SOFT).value;

		// The "0,0" pattern pads to two digits, so 5 would print as "05". Values under 1000 use
		// plain ToString, and 12500 prints as "12,500" under an English culture.
		softCurrency.text = (softCurrencyResult < 1000) ? softCurrencyResult.ToString() : string.Format("{0:0,0}", softCurrencyResult);
	}

    private bool IsLoggedInAndVerified()
    {
        // True only when the social service is logged in and its user ID matches the one stored in
        // the social state.
        return facebookService.IsLoggedIn && socialStateModel.GetState().facebookId == facebookService.UserId;
    }

    /// <summary>
    /// The currency type is the key of the item's first cost, or empty when there is no item or no
    /// costs. The popup is queued through the modality manager before the start signal carries the
    /// result, group and currency type.
    /// </summary>
    private void ShowNotificationPopup(BuyItemResultCode resultCode, string groupID, string itemID = "")
	{
		string insufficientCurrencyType = string.Empty;

		if (itemID != string.Empty)
		{
			var item = itemConfigModel.GetItem(itemID);

			if (item.costs.Count > 0)
			{
				insufficientCurrencyType = item.costs[0].key;
			}
		}

		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.Masked), true, true);
		shopNotificationPopupStarted.Dispatch(resultCode, groupID, insufficientCurrencyType);
	}

    #endregion

    #region normalized pos

    /// <summary>
    /// Finds the first child, by name, that is in use. Its offset is step * (i + 1) / width, which
    /// reduces to (i + 1) / len. With 5 children and index 1 that is 0.4. With 10 children and
    /// index 0 it is 0.1, which is under 0.15 and becomes 0. The method returns zero when nothing
    /// is in use or the tab is NONE.
    /// </summary>
    private Vector2 CalculateNormalizedOffsetForScroll()
	{
        RectTransform scrollContent = null;

		if (currentTab == CharacterSelectionTabs.TOM)
		{
			scrollContent = charactersContent;
		}
		else if (currentTab == CharacterSelectionTabs.TAFFY)
		{
			scrollContent = dancesContent;
		}

		if (scrollContent != null)
		{
            int len = scrollContent.childCount;

            for (int i = 0; i < len; i++)
			{
				if(inventoryStateModel.ItemInUse(scrollContent.GetChild(i).gameObject.name))
                {
					float width = scrollContent.GetWidth();
					float step = width / len;

					float xPos = step * (i + 1);

					float offsetX = xPos / width;

                    if(offsetX < 0.15f)
                    {
                        offsetX = 0;
                    }

                    // Every scroll child is expected to carry ItemCharacter. The in-use element's
                    // spotlight is turned on here as a side effect.
                    scrollContent.GetChild(i).gameObject.GetComponent<ItemCharacter>().spotLight.gameObject.SetActive(true);

					return new Vector2(offsetX, 0);
				}
			}
		}

		return new Vector2(0f, 0f);
	}

	#endregion

	// SIGNALS LISTENERS

	#region switch item use

	private void SwitchItem()
	{
		// Clears the in-use mark on every costume in both dictionaries before marking the current
		// one, so at most one of them stays in use.
		foreach(var item in allmaleCostumes)
        {
            inventoryStateModel.SetItemUnUsed(item.Value.id);
        }

		foreach (var item in allfemaleCostumes)
		{
			inventoryStateModel.SetItemUnUsed(item.Value.id);
		}

		// The open tab decides the selected character, and TAFFY maps to TAMMY.
		GameDefinitions.selectedCheater = (currentTab == CharacterSelectionTabs.TOM) ? GameDefinitions.Cheaters.TOM : GameDefinitions.Cheaters.TAMMY;

		inventoryStateModel.SetItemInUse(currentItemID);
		buyPartSwitch.SetActive(false);

		UpdateCharacterIcon.Dispatch();
	}

    #endregion

    #region increase achievement progress

    /// <summary>
    /// When buy the item, it has to increase the amount of the correpond achievement
    /// </summary>
    private void IncreaseAchievementItems()
	{
        // Called only from the successful purchase callback, before SwitchItem marks the bought
        // costume in use.
        achievementManager.IncreaseProgress("New_Look", 1);
        achievementManager.IncreaseProgress("Lookin_Good", 1);
        achievementManager.IncreaseProgress("High_Class_Cheater", 1);
    }

    #endregion

    #region close, minimize and left bottom bar buttons

    private void OpenStore(string insufficientCurrencyType = "")
	{
        // This view closes first, then the shop modal is queued on the STORE tab with the currency
        // type that triggered it.
        Close();

        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/Shop", IModalMaskType.Masked), true, false);
		shopModalStarted.Dispatch(ModalPopupShop.ShopTabs.STORE, insufficientCurrencyType);   
	}

    /// <summary>
    /// Found when the modal starts. The camera and its CorridorController are disabled while the
    /// modal is open and re-enabled in Close. The field stays null when the controller is missing,
    /// so Close skips the restore.
    /// </summary>
    Camera _mainCamera;

	/// <summary>
	/// Dispatches the closed signal and resets the open flag so the next open waits a frame again.
	/// It then plays the close sound, closes through the AppModalView on the same object and
	/// restores the corridor camera.
	/// </summary>
	private void Close()
	{
		characterSelectionClosedSignal.Dispatch();
        openCharacterSelection = false;
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);
		gameObject.GetComponent<AppModalView>().Close();

        if (_mainCamera != null)
        {
            CorridorController camController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (camController != null)
            {
                _mainCamera.enabled = true;

                camController.enabled = true;
            }
            else
            {
                _mainCamera = null;
            }
        }
	}

    #endregion

    #region get back to center

    /// <summary>
    /// Runs each frame while subscribed. It waits until the content moves less than 0.005 between
    /// frames, which is when drag inertia has nearly stopped. It then eases the content so the
    /// target element reaches centerSnapElement, and unsubscribes itself once the element has
    /// stayed in the snap area long enough.
    /// </summary>
    private void CenterElement()
    {
        if (currentTab == CharacterSelectionTabs.TOM)
        {
            // Unlike the TAFFY branch, this lookup has no key check, so lastInCenter must be a TOM
            // group key while the TOM tab is open. Otherwise the indexer throws
            // KeyNotFoundException.
            elementForSnapPosX = allCostumesGameObjects[lastInCenter].transform.position.x + .15f;
			scrollContentSnap = charactersContent;
        }
        else
        {
            // With no TAFFY costumes loaded there is nothing to snap to, so the handler removes
            // itself.
            if (allfemaleCostumesGameObjects.Count == 0)
            {
                updater -= CenterElement;
                return;
            }
            
            if(allfemaleCostumesGameObjects.ContainsKey(lastInCenter))
            {
				elementForSnapPosX = allfemaleCostumesGameObjects[lastInCenter].transform.position.x + .15f;
				scrollContentSnap = dancesContent;
            }
        }

        currentFramePosx = scrollContentSnap.transform.position.x;

        if (previusFramePosx != 0 && currentFramePosx != 0)
        {
            diffBetweenFrames = Mathf.Abs(currentFramePosx - previusFramePosx);

            if (diffBetweenFrames < .005f)
            {
                posDiffSnap = centerSnapElement.position.x - elementForSnapPosX;
                newPosSnap = scrollContentSnap.transform.position;
                // Moves three times the gap per second, scaled by frame time. A gap of 0.4 at a
                // deltaTime of 0.02 moves 0.024 this frame, so the approach slows as the gap
                // shrinks.
                newPosSnap.x += posDiffSnap * 3f * Time.deltaTime;
                scrollContentSnap.transform.position = newPosSnap;

                if (elementForSnapPosX > leftSnapAreaLimit && elementForSnapPosX < rightSnapAreaLimit)
                {
                    acumalateToUnsubscribeUpdater += Mathf.Abs(elementForSnapPosX);

                    // The accumulator grows by the element's absolute x for each frame inside the
                    // area. Reaching 2 ends the snapping.
                    if (acumalateToUnsubscribeUpdater >= 2)
                    {
                        updater -= CenterElement;
                    }
                }
            }
        }
        previusFramePosx = currentFramePosx;
    }

    /// <summary>
    /// Removing before adding keeps one subscription. Removing a method that is not in the delegate
    /// does nothing, while adding it twice would run it twice per frame.
    /// </summary>
    public void DragFinished()
    {
        acumalateToUnsubscribeUpdater = 0f;
        updater -= CenterElement;
        updater += CenterElement;
    }

    public void DragStarted()
    {
        // Snapping stops while the player drags, so CenterElement does not move the content under
        // the finger.
        updater -= CenterElement;
    }

    #endregion

    #region visual effect for centred element

    /// <summary>
    /// Uses _centredCharacter and imageOfCentredElement as scratch fields, so both end on the last
    /// entry. Checkmarks change only when the new centred item is in use, and then only its
    /// checkmark is on. Each element's first image child gets the centred or normal scale, so every
    /// image holder needs a child.
    /// </summary>
    private void EnableCheckmarkForCentredElement(string newInCenter, Dictionary<string, GameObject> costumes)
	{
		foreach (var costume in costumes)
		{
            _centredCharacter = costume.Value.GetComponent<ItemCharacter>();

            if (_centredCharacter != null)
			{
				if (inventoryStateModel.ItemInUse(newInCenter) == true)
				{
					_centredCharacter.checkmark.gameObject.SetActive(costume.Key == newInCenter);
				}

				imageOfCentredElement = _centredCharacter.imageHolder.transform.GetChild(0);

				if (imageOfCentredElement != null)
				{
                    imageOfCentredElement.localScale = (costume.Key != newInCenter) ? _scaleForUncentredElement : _scaleForCentredElement;
				}
			}
		}
	}

    #endregion

	// BUTTONS HANDLERS

	#region Click handlers

	public void OnClickHandlerClose()
	{
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);

        Close();
	}

    public void OnClickHandlerGarfield()
	{
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        EnableTab(CharacterSelectionTabs.TOM);
	}

	public void OnClickHandlerDances()
	{
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        EnableTab(CharacterSelectionTabs.TAFFY);
	}

    /// <summary>
    /// Commits the centred costume as the one in use, then closes the view at once.
    /// </summary>
    public void OnClickHandlerSwitch()
	{
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

		SwitchItem();

		Close();
	}

    /// <summary>
    /// On success the callback hides the buy layouts, counts achievements, switches to the bought
    /// costume and logs the transaction. The first time, it also finishes the tutorial.
    /// currentItemID is read when the callback runs, so a different costume centred before the
    /// store answers is the one acted on.
    /// </summary>
    public void OnclickHandlerBuy()
	{
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

		contactingStoreOverlay.SetActive(true);

		// The store overlay is hidden once any result arrives. A
		// notification popup is shown for every result, and its dismissal continues in
		// OnBuyNotificationPopupAnimationOutFinished.
		storeManager.BuyItem(currentItemID, CurrencyType.AutoDetect).Done(result =>
		{
			if (result.resultCode == BuyItemResultCode.Ok)
			{
				contactingStoreOverlay.SetActive(false);
				buyPartStandardBuy.SetActive(false);
				buyPartStandardBuyWithDiscount.SetActive(false);

				IncreaseAchievementItems();
				SwitchItem();

				ItemConfigData data = itemConfigModel.GetItem(currentItemID);

				if (data != null)
				{
					string itemName = itemServices.GetPropertyFromItemDataById(data, "title");

					if (itemName != string.Empty)
					{
						// SwitchItem has just set selectedCheater from the open tab, so the suffix
						// follows that tab.
						itemName += (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM) ? " - male" : " - female";
						analytics.TransactionEvent(itemName, 1, itemName, data.category, "GRIND", itemName, "PURCHASE", 0f, string.Empty, data.costs, "COSTUME_SELECT");
					}
				}

				// On the first purchase it unlocks every input the tutorial uses, hides the hand
				// and records the step as shown. The flag set below makes the popup's dismissal
				// close the view.
				if (!mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
				{

					foreach (var costume in allCostumesGameObjects)
					{
						costume.Value.GetComponent<ItemCharacter>().charachterButton.interactable = true;
					}

					foreach (var costume in allfemaleCostumesGameObjects)
					{
						costume.Value.GetComponent<ItemCharacter>().charachterButton.interactable = true;
					}

					tutorialHand.SetActive(false);
					closeButton.interactable = true;
					plusCurrencyButton.interactable = true;
					tuffyButton.GetComponent<Button>().interactable = true;
					tomButton.GetComponent<Button>().interactable = true;

					mapStateModel.SetTutorialFirstOpenCharacterSelectionShown();

					_closeAfterTutorial = true;
				}
			}
			else
			{
				contactingStoreOverlay.SetActive(false);
			}

			// Runs for every result code, so each purchase attempt ends in a notification popup.
			ShowNotificationPopup(result.resultCode, currentGroupItemID, currentItemID);
		});
	}

	public void OnClickHandlerFacebook()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

		// When offline, or when already logged in and verified, the tap only plays the sound.
		// Closing the prompt refreshes the connect-restricted costumes through
		// OnPromptAnimationOutFinished.
		if (networkCheck.HasInternetConnection() && !generalServices.FacebookIsLoggedInAndVerified())
		{
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
			promptModalStarted.Dispatch(true, false);
		}
	}

	public void OnClickHandlerSoftCurrencyPlus()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        // The entry source is stored in a static field before OpenStore runs, for the shop to
        // read.
        ModalPopupShop.ShopOpenedFrom = "CHARACTER_SELECT_PLUS";
		OpenStore("SOFT");
	}

	public void OnClickHandlerHardCurrencyPlus()
	{
		// Unlike the soft-currency button, this plays no sound and sets no entry source.
		OpenStore("HARD");
	}

	#endregion
    
    #region listeners

    /// <summary>
    /// Disables the corridor camera and refreshes connect-restricted items after a login. On the
    /// first open it builds both scroll contents. It then enables the tab, updates the currency
    /// text and snap limits, hides the tutorial hand and schedules the view to show on the next
    /// frame.
    /// </summary>
    private void OnCharacterSelectionModalStarted()
    {
        // Takes the first camera tagged "MainCamera" among the enabled cameras.
        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        if (_mainCamera != null)
        {
            CorridorController camController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (camController != null)
            {
                _mainCamera.enabled = false;

                camController.enabled = false;
            }
            else
            {
                _mainCamera = null;
            }
        }

        if (refreshFbConnectItems == true)
		{
			foreach (var item in itemServices.GetAllItemsWithFbConnectedRestriction())
			{
				if (item.category == GameDefinitions.Categories.TomCostumes)
				{
					SetBuyPart(item);
				}

                // The flag is cleared inside the loop, so with no connect-restricted items it
                // stays set for the next open.
                refreshFbConnectItems = false;
			}
		}

		// An empty list means the contents are not built yet. They are built once and reused, but
		// if the model returns no groups the load is tried again on every open.
		if (allGroupConfigDataList.Count == 0)
		{
			allGroupConfigDataList = itemGroupConfigModel.GetAllGroups();
			itemServices.Init();
			itemServices.SortGroupListItems(allGroupConfigDataList, ItemServices.SortOrder.ASC);

			LoadByCategory(charactersContent.gameObject, GameDefinitions.Categories.TomCostumes);
            LoadByCategory(dancesContent.gameObject, GameDefinitions.Categories.TaffyCostumes);

            // The tab follows the selected character only on the first open. Later opens keep the
            // last tab.
            currentTab = GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM ? CharacterSelectionTabs.TOM : CharacterSelectionTabs.TAFFY;
            
			// SetupMark runs on every element before any CheckAvailability call.
			allCostumesGameObjects.Values.ForEach(c =>
			{
				c.GetComponent<ItemCharacterAvailability>().SetupMark();
			});

			allfemaleCostumesGameObjects.Values.ForEach(c =>
			{
				c.GetComponent<ItemCharacterAvailability>().SetupMark();
			});

			allCostumesGameObjects.Values.ForEach(c =>
			{
				c.GetComponent<ItemCharacterAvailability>().CheckAvailability();
			});

			allfemaleCostumesGameObjects.Values.ForEach(c =>
			{
				c.GetComponent<ItemCharacterAvailability>().CheckAvailability();
			});
        }

		EnableTab(currentTab);

		if (currentTab == CharacterSelectionTabs.TOM)
		{
			allItemsForRefresh = allmaleCostumes;
		}
		else
		{
			allItemsForRefresh = allfemaleCostumes;
		}

        ItemConfigData dataInFirstIndex = null;

        foreach (var item in allmaleCostumes)
        {
            if(item.Value.index == 1)
            {
                dataInFirstIndex = item.Value;
                break;
            }
        }

        ChangeCurrencyText();

		// Uses the centre marker's position now. With the marker at x 0 the snap area is -0.05 to
		// 0.05.
		leftSnapAreaLimit = centerSnapElement.position.x - snapAreaWidth;
        rightSnapAreaLimit = centerSnapElement.position.x + snapAreaWidth;

        tutorialHand.SetActive(false);

        // Remove then add keeps a single subscription if the start signal arrives again before the
        // view has opened.
        updater -= OpenCharacterSelectionInNextFrame;
        updater += OpenCharacterSelectionInNextFrame;
    }

	private void OnCurrencyStateChanged()
	{
		ChangeCurrencyText();
	}

	private void OnCharacterSelectionPopupAnimationInFinished()
	{
	}

	private void OnCharacterSelectionPopupAnimationOutFinished()
	{
	}

	/// <summary>
	/// Stores the IDs that buy and switch act on and fills the panel. Snapping is restarted only
	/// when a different item is shown, so re-showing the centred item does not pull the list again.
	/// </summary>
	private void OnCharacterSelectionShowBig(ItemConfigData itemData, string groupID)
	{
		currentItemID = itemData.id;
		currentGroupItemID = groupID;

		FillMainWindow(itemData);        

        if (lastInCenter != itemData.id)
        {
            lastInCenter = itemData.id;
            updater -= this.CenterElement;
            updater += this.CenterElement;
        }
	}

	private void OnSocialLoginCompletedSignal(bool status, string msg)
	{
		if (status)
		{
            refreshFbConnectItems = true;
			// The listener removes itself after the first success, so later logins leave the flag
			// alone. Failed logins keep it listening.
			socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
		}
	}

    private void OnModelSyncCompletedSignal()
    {
    }

    /// <summary>
    /// SetBuyPart writes to the shared layout objects, so after the prompt closes the last
    /// TomCostumes item with the connect restriction decides which layout is visible.
    /// </summary>
    private void OnPromptAnimationOutFinished()
    {
        foreach (var item in itemServices.GetAllItemsWithFbConnectedRestriction())
        {
            if (item.category == "TomCostumes")
            {
                SetBuyPart(item);
            }
        }
    }

    /// <summary>
    /// Unless currency was short, it closes the view if the tutorial flag is set. On a successful
    /// purchase it re-runs SetBuyPart, which now finds the costume owned and in use, and it
    /// re-dispatches the currency signal to refresh the counter. When currency was short, it opens
    /// the coin shop window and closes this view.
    /// </summary>
    private void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
	{
		if (resultCode != BuyItemResultCode.InsufficientCurrency)
		{
            if (_closeAfterTutorial == true)
            {
                _closeAfterTutorial = false;
                Close();
            }

			if (resultCode == BuyItemResultCode.Ok)
			{
				ItemConfigData itemData = itemConfigModel.GetItem(currentItemID);

				if (itemData != null)
				{					
					SetBuyPart(itemData);
				}
			}

			currencyStateChanged.Dispatch();
		}
		else
		{
			ShopWindow.StoreEnteredSource = "COSTUME_SELECT";
			GUIManager.ShowWindow("Shop");
			GUIManager.ChangeTab("Coins");
    
            Close();
		}
	}

    private void OnCharacterSelectionNewElementInCenter(string newInCenter)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);

        // Checkmarks and scaling act only on the open tab's elements.
        EnableCheckmarkForCentredElement(newInCenter, currentTab == CharacterSelectionTabs.TOM ? allCostumesGameObjects : allfemaleCostumesGameObjects);

		lastInCenter = newInCenter;

        // The same string serves as the lookup key for the item config and as the group ID in the
        // dispatch, so the centred element's key has to match its item ID.
        ItemConfigData itemData = itemConfigModel.GetItem(newInCenter);

		characterSelectionShowBig.Dispatch(itemData, newInCenter);
	}

	#endregion
}
