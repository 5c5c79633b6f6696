/*
 * Drives a two-character costume picker: tiles built from item group configs are laid out in two
 * horizontal scroll contents, and picking or centring one fills a detail panel and shows the
 * matching buy, switch or in-use controls. Setup starts in OnInit, which loads and sorts the
 * groups, builds tiles per category and enables the tab matching GameDefinitions.selectedCheater.
 * OnFocused separately builds ContentScrollController lists on first focus; their selection
 * callback feeds OnCharacterItemSelected, which drives the Buttons array. Purchases go through
 * StoreManager promises and notification popups, and ownership changes are written to
 * InventoryStateModel. Update runs a multicast delegate chain, where CenterElement is added and
 * removed to ease the centred tile into place.
 */
using System;
using System.Linq;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using RSG;


/// <summary>
/// Two display paths sit side by side. One is the ContentScrollController children with the
/// CharacterDescriptionController and the Buttons array. The other is the ItemCharacter tiles under
/// charactersContent and dancesContent with the title, effect and buyPart fields. Both read the
/// same inventory state.
/// </summary>
public class CharactersWindow : BaseWindow
{


    #region  <<< fields >>>

    /// <summary>
    /// Signature of the per-frame callbacks combined into updater; Update invokes whatever methods
    /// the chain currently holds.
    /// </summary>
    private delegate void Updater();

    /// <summary>
    /// These strings are GameObject names, not labels: ActivateButton, DeactivateButton and
    /// OnSwitch find a button with First by name, so a missing name throws
    /// InvalidOperationException.
    /// </summary>
    public const string StandardBuy = "StandardBuy";
    public const string StandardBuyWithDiscount = "StandardBuyWithDiscount";
    public const string FacebookBuy = "FacebookBuy";
    public const string Switch = "Switch";
    public const string InUse = "InUse";
    public const string CollectionProgress = "CollectionProgress";

    /// <summary>
    /// Guards the ContentScrollController build in OnFocused; after the first build, later focuses
    /// only reset which controller is visible.
    /// </summary>
    bool _isInitialized = false; // init once flag

    /// <summary>
    /// Looked up once in OnInit, including inactive children; activated on focus and deactivated on
    /// unfocus, and every use is null-checked, so the window works without one.
    /// </summary>
    WindowBackgroundController _backgroundController = null;

    /// <summary>
    /// Each tab has an inactive (selected look) and an active button; SelectContent and EnableTab
    /// always show exactly one of each pair.
    /// </summary>
    public GameObject TomButtonInactive;
    public GameObject TuffyButtonInactive;


    public GameObject TomButton;
    public GameObject TuffyButton;
    //Character description controller

    public Text CharacterName;
    public Text CharacterDescription;
    public Image CharacterImage;
    public Text CurrentBalance;

    /// <summary>
    /// SetBuyPart2 hides every entry first and then turns on the ones matching the item's ownership
    /// and price state.
    /// </summary>
    public Button[] Buttons;

    /// <summary>
    /// Found lazily in OnInit; OnCharacterItemSelected writes the selected item's title,
    /// description, image and both effects into it.
    /// </summary>
    CharacterDescriptionController _characterDescriptionController = null;


    /// <summary>
    /// Keyed by each controller's Id and replaced through ToDictionary on first focus, which throws
    /// ArgumentException on duplicate Ids. Until then it is empty, so SelectContent only logs
    /// "Content not found".
    /// </summary>
    private Dictionary<string, ContentScrollController> _scrollControllers = new Dictionary<string, ContentScrollController>();

    

    /// <summary>
    /// EnableTab points this ScrollRect at charactersContent for TOM and at dancesContent for
    /// TAFFY, so dragging and normalizedPosition act on the visible tab only.
    /// </summary>
    public ScrollRect scrollView;

    public RectTransform charactersContent, dancesContent;
    public Text title, description;
    /// <summary>
    /// FillMainWindow hides each effect's parent object when the item has no matching effect text
    /// property.
    /// </summary>
    public Text Effect1Counter, Effect1Description;
    public Image Effect1FillImage;

    public Text Effect2Counter, Effect2Description;
    public Image Effect2FillImage;

    /// <summary>
    /// SetCurrency writes the standard and discount price texts; oldPrice is only written when the
    /// item has a positive OldPrice property.
    /// </summary>
    public Text priceStandard;
    public Image priceIconStandard;

    public Text priceDiscount;
    public Image priceIconDiscount;
    public Text oldPrice;

    public GameObject marker;
    public Text markerText;
    public GameObject imageHolder;
    public GameObject tomAlert, taffyAlert;

    /// <summary>
    /// SetBuyPart normally shows one of these per item, or two when an owned or verified item also
    /// has a price.
    /// </summary>
    public GameObject buyPartStandardBuy;
    public GameObject buyPartStandardBuyWithDiscount;
    public GameObject buyPartFacebook;
    public GameObject buyPartSwitch;
    public GameObject buyPartInUse;
    public GameObject buyPartCollectProgress;

    /// <summary>
    /// Filled by SetBuyPart when a collection restriction is not yet met, e.g. "4/10" with the fill
    /// at 0.4.
    /// </summary>
    public Text currentCollectibleCounterText;
    public Image collectiblesFillAmount;
    public GameObject collectiblesTokenImageHolder;

    public Button closeButton;

    public Button plusCurrencyButton;
    public Text softCurrency;

    public GameObject tutorialHand;
    public Transform tutFirstStepPosHolder;
    public Transform tutSecondStepPosHolder;

    /// <summary>
    /// SetBuyPart hides every object in this array before choosing what to show, so each buyPart
    /// object has to be listed here to be reset.
    /// </summary>
    public GameObject[] buyPartLayouts;

    /// <summary>
    /// Shown by OnclickHandlerBuy while the store call is pending and hidden on every result.
    /// </summary>
    public GameObject contactingStoreOverlay;

    /// <summary>
    /// Set by the injection binder; Awake already calls itemServices.Init, so injection has to be
    /// complete before Awake runs.
    /// </summary>
    [Inject] public IShopManager    ShopManager { get; set; }
    [Inject] public IGameManager    GameManager { get; set; }
    [Inject] public GameStorage     GameStorage { get; set; }
    [Inject] public SpriteStorage SpriteStorage { get; set; }

    [Inject] public IGUIManager     GuiManager { get; set; }
    [Inject] public IItemManager    ItemManager { get; set; }
    [Inject] public ItemManagerConfig ItemManagerConfig { get; set; }
    [Inject] public ItemGroupConfigModel ItemGroupConfigModel { get; set; }
    [Inject] public ItemConfigModel ItemConfigModel { get; set; }
    [Inject] public CurrencyStateModel CurrencyStateModel { get; set; }
    [Inject] public CurrencyStateChanged CurrencyStateChanged { get; set; }
    [Inject] public InventoryStateModel InventoryStateModel { get; set; }
    [Inject] public ProgressStateModel ProgressStateModel { get; set; }
    [Inject] public IStoreManager StoreManager { get; set; }
    [Inject] public NetworkCheck NetworkCheck { get; set; }
    [Inject] public ISocialNetworkService FacebookService { get; set; }
    [Inject] public SocialStateModel SocialStateModel { get; set; }
    [Inject] public SocialNetworkLoginCompletedSignal SocialNetworkLoginCompletedSignal { get; set; }
    [Inject] public RestrictionVerifier RestrictionVerifier { get; set; }
    [Inject] public SoundManager SoundManager { get; set; }
    [Inject] public MapStateModel MapStateModel { get; set; }
    [Inject] public DeltaDNAEventsService Analytics { get; set; }
    [Inject] public ModelSyncCompletedSignal ModelSyncCompletedSignal { get; set; }
    [Inject] public AchievementManager AchievementManager { get; set; }
    [Inject] public GeneralServices generalServices { get; set; }

    /// <summary>
    /// Half-width in world units of the band around centerSnapElement where snapping may stop; with
    /// the centre at x = 0 the limits become -0.05 and 0.05.
    /// </summary>
    float snapAreaWidth = 0.05f;
    public Transform centerSnapElement;
    public Transform leftScrollLimit;
    public Transform rightScrollLimit;
    /// <summary>
    /// Computed from centerSnapElement's position in OnCharacterSelectionModalStarted, so they
    /// reflect where the centre marker was at that time.
    /// </summary>
    float leftSnapAreaLimit;
    float rightSnapAreaLimit;

    /// <summary>
    /// An empty list means "not loaded yet": the load, sort and tile build run again on every modal
    /// start while the config returns no groups.
    /// </summary>
    List<ItemGroupConfigData> allGroupConfigDataList = new List<ItemGroupConfigData>();
    /// <summary>
    /// Keyed by group id. The value is the data of the last item populated into that group's tile,
    /// so each group contributes one entry.
    /// </summary>
    Dictionary<string, ItemConfigData> allmaleCostumes = new Dictionary<string, ItemConfigData>();
    Dictionary<string, ItemConfigData> allfemaleCostumes = new Dictionary<string, ItemConfigData>();

    /// <summary>
    /// Tile GameObjects keyed by the same group ids as the data dictionaries; CenterElement and
    /// EnableCheckmarkForCentredElement index into them.
    /// </summary>
    Dictionary<string, GameObject> allCostumesGameObjects = new Dictionary<string, GameObject>();
    Dictionary<string, GameObject> allfemaleCostumesGameObjects = new Dictionary<string, GameObject>();

    /// <summary>
    /// Holds a reference to the current tab's costume dictionary, not a copy, so it sees later
    /// additions to that dictionary.
    /// </summary>
    Dictionary<string, ItemConfigData> allItemsForRefresh = new Dictionary<string, ItemConfigData>();

    /// <summary>
    /// Set in OnCharacterSelectionShowBig. OnclickHandlerBuy and SwitchItem use it, so a ShowBig
    /// has to occur before buying or switching.
    /// </summary>
    string currentItemID = string.Empty;
    string currentGroupItemID = string.Empty;

    [Inject] public CharacterSelectionModalStarted characterSelectionModalStarted { get; set; }
    [Inject] public CharacterSelectionPopupAnimationInFinished characterSelectionPopupAnimationInFinished { get; set; }
    [Inject] public CharacterSelectionPopupAnimationOutFinished characterSelectionPopupAnimationOutFinished { get; set; }
    [Inject] public CharacterSelectionShowBig characterSelectionShowBig { get; set; }
    [Inject] public ItemServices itemServices { get; set; }
    [Inject] public IModalityManager ModalityManager { get; set; }
    [Inject] public BuyNotificationPopupStarted shopNotificationPopupStarted { get; set; }
    [Inject] public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }
    [Inject] public PromptModalStarted promptModalStarted { get; set; }
    [Inject] public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }
    [Inject] public ShopModalStarted shopModalStarted { get; set; }
    [Inject] public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }
    [Inject] public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }
    [Inject] public CharacterSelectionNewElementInCenter characterSelectionNewElementInCenter { get; set; }

    /// <summary>
    /// NONE is never chosen here. EnableTab treats anything other than TOM as the dancesContent
    /// side, but only TAFFY shows that content.
    /// </summary>
    public enum CharacterSelectionTabs
    {
        NONE,
        TOM,
        TAFFY
    }

    /// <summary>
    /// CenterElement indexes the current tab's GameObject dictionary with this key, so it must
    /// exist there or the indexer throws KeyNotFoundException.
    /// </summary>
    private string lastInCenter = string.Empty;

    #endregion

    #region  <<< Unity lifecycle >>>

    /// <summary>
    /// The null checks make the child lookups happen once; the modal-start routine then loads tiles
    /// and picks the tab before the balance text is set.
    /// </summary>
    public override void OnInit() {
        base.OnInit();

        if(_backgroundController == null) {
            _backgroundController = GetComponentInChildren<WindowBackgroundController>(true);
        }
        
        if(_characterDescriptionController == null) {
            _characterDescriptionController = GetComponentInChildren<CharacterDescriptionController>(true);
        }
        
        OnCharacterSelectionModalStarted();
        
        UpdateBalance();
    }

    /// <summary>
    /// Per-frame snap state for CenterElement; a previusFramePosx of zero means there is no
    /// previous sample yet.
    /// </summary>
    Vector3 newPosSnap = Vector3.zero;
    float posDiffSnap;

    RectTransform scrollContentSnap;

    float previusFramePosx;
    float currentFramePosx;
    float diffBetweenFrames = 0;

    /// <summary>
    /// Default only; the first tile load replaces it according to GameDefinitions.selectedCheater.
    /// </summary>
    CharacterSelectionTabs currentTab = CharacterSelectionTabs.TOM;

    /// <summary>
    /// Empty is added in Awake and is never removed in this class, so the chain stays non-null for
    /// Update after CenterElement removes itself.
    /// </summary>
    Updater updater;

    Transform imageOfCentredElement;
    /// <summary>
    /// Centred tiles get their image scaled by 1.3 and all other tiles are reset to 1 by
    /// EnableCheckmarkForCentredElement.
    /// </summary>
    Vector3 _scaleForCentredElement = new Vector3(1.3f,1.3f,1.3f);
    Vector3 _scaleForUncentredElement = new Vector3(1f,1f,1f);
    protected override void Awake()
    {
        base.Awake();
        updater += Empty;
        itemServices.Init();
    }


    void SetPurchaseButton(ItemConfigData data) {
        

    

    }

    /// <summary>
    /// Stores the controller for OnPurchaseButton and OnSwitch, refreshes the Buttons state, then
    /// copies the item's properties into the description panel. Each property id is matched on its
    /// own, so if an id repeats, the last value wins.
    /// </summary>
    void OnCharacterItemSelected(CharacterItemController characterItem) {
   
        _currentCostume = characterItem;
        Debug.Log("Current Costume: " + _currentCostume.ItemConfigData.category);
        SetBuyPart2(characterItem.ItemConfigData);


        foreach(var prop in characterItem.ItemConfigData.properties) {

            if(prop.id == "title") {
                _characterDescriptionController.SetCharacterName(prop.value);
            }
            if(prop.id == "description") {
                _characterDescriptionController.SetDescription(prop.value);
            }
            if(prop.id == "imageScroll") {
                _characterDescriptionController.SetImage(prop.value);
            }

            

            if(prop.id == "effect_1_int") {
                // float.Parse uses the current culture and throws FormatException on text that is
                // not a number.
                _characterDescriptionController.SetEffect1Fill(float.Parse(prop.value));
            }
            if(prop.id == "effect_1_desc") {
                _characterDescriptionController.SetEffect1Description(prop.value);
            }
            if(prop.id == "effect_1_txt") {
                _characterDescriptionController.SetEffect1Text(prop.value);
            }

            if(prop.id == "effect_2_int") {
                _characterDescriptionController.SetEffect2Fill(float.Parse(prop.value));
            }
            if(prop.id == "effect_2_desc") {
                _characterDescriptionController.SetEffect2Description(prop.value);
            }
            if(prop.id == "effect_2_txt") {
                _characterDescriptionController.SetEffect2Text(prop.value);
            }
        }

        // The first selection marks the first-open tutorial as shown; the check keeps the setter
        // from running again.
        if(!MapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
        {
            MapStateModel.SetTutorialFirstOpenCharacterSelectionShown();
        }

    }

    /// <summary>
    /// Hides every scroll controller, shows the matching one and re-selects its current item. Only
    /// the ids "TomCostumes" and "TaffyCostumes" also flip the tab buttons.
    /// </summary>
    public void SelectContent(string id) {

        var values = _scrollControllers.Values;
        var sc = values.FirstOrDefault(c => c.Id == id);
        if(sc != null) {
            values.ForEach(c => c.Hide());
            sc.Show();
            OnCharacterItemSelected(sc.GetCurrentCharacterItemController());

            if(id=="TomCostumes")
            {
                TomButtonInactive.SetActive(true);
                TuffyButtonInactive.SetActive(false);
                TomButton.SetActive(false);
                TuffyButton.SetActive(true);
            }
           else if(id=="TaffyCostumes")
            {
                TuffyButtonInactive.SetActive(true);
                TomButtonInactive.SetActive(false);
                TomButton.SetActive(true);
                TuffyButton.SetActive(false);
            }
            
        }
        else
        {
            Debug.Log("Content not found");
        }
    }

    /// <summary>
    /// Thin public entry that routes a character id into SelectContent.
    /// </summary>
    public void OnCharacterSelected(string id) {
        SelectContent(id);
    }


    // IGameWindow

    Camera _mainCamera;

    /// <summary>
    /// While the window is focused, the tagged main camera and its CorridorController are disabled;
    /// OnClickHandlerClose turns both back on. When either is absent, nothing is changed.
    /// </summary>
    public override void OnFocused() {
        base.OnFocused();

        // Camera.allCameras lists only enabled cameras, so a main camera already disabled here is
        // not found, and _mainCamera becomes null.
        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        if(_mainCamera != null) {
            var corridorController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if(corridorController != null) {
                _mainCamera.enabled = false;
                corridorController.enabled = false;
            }
        }
  

        if(_backgroundController != null) {
            _backgroundController.Activate();
        }
        
        
        if(!_isInitialized) {
            var scrollControllers = GetComponentsInChildren<ContentScrollController>();
   
            // ToDictionary throws if two controllers share an Id.
            _scrollControllers = scrollControllers.ToDictionary(c => c.Id, c=>c );

          

            
            var costumesGroups = ItemManager.GetItemGroupConfigCostumes();
        
            // Each costume group goes to the controller whose Id equals the group's category;
            // groups with no matching controller get no tile.
            for(int i = 0; i< costumesGroups.Count; i ++) {
                foreach(var item in _scrollControllers)
                {
                    if(costumesGroups[i].category == item.Value.Id)
                    {
                        // A fresh tile is instantiated from the "UI_Item_Character" asset for each
                        // matching group and passed with its config data to AddContent.
                        var item_Character = Instantiate(GameStorage.Get("UI_Item_Character"));

                
                        var config = ItemManager.GetItemConfigData(costumesGroups[i]);
                        item.Value.AddContent(item_Character, config);
                    }
                }
            }

        

           // Each controller gets its key and a callback that routes tile selection into
           // OnCharacterItemSelected.
           _scrollControllers.ForEach(sc => sc.Value.Initialize(
               sc.Key, 
               (characterItem) => {OnCharacterItemSelected(characterItem);}
           ));
           
            // All controllers are hidden and then the first one the dictionary enumerates is
            // shown; First throws InvalidOperationException if no controllers were found.
            _scrollControllers.ForEach(sc => sc.Value.Hide());

            var first = _scrollControllers.First();
            first.Value.Show();

          

            _isInitialized = true;
        } else {
            // Later focuses reuse the built content and only reset visibility to the first
            // controller.
            _scrollControllers.ForEach(sc => sc.Value.Hide());
            var sc = _scrollControllers.First().Value;
            if(sc != null) {
                sc.Show();
            }
        }
        
    }

    /// <summary>
    /// Only the background is deactivated here; camera restoration happens in OnClickHandlerClose.
    /// </summary>
    public override void OnUnfocused()
    {
        
        base.OnUnfocused();

        if(_backgroundController != null) {
            _backgroundController.Deactivate();
        }
    }

    // MonoBehaviour
    protected override void Start()
    {
        // These listeners live for the object's lifetime and are removed in OnDestroy; the social
        // listener also removes itself after a successful login.
        SocialNetworkLoginCompletedSignal.AddListener(OnSocialLoginCompletedSignal);

        ModelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
    }

    /// <summary>
    /// Summed by CenterElement once the target is inside the snap band; DragFinished resets it to
    /// zero.
    /// </summary>
    float acumalateToUnsubscribeUpdater;
    void Update() {
        
        // Runs every combined callback each frame, always Empty and CenterElement while snapping
        // is active.
        updater();
    }

    void Empty() {

    }

    /// <summary>
    /// Two-call handshake: the first call only sets openCharacterSelection. The next call
    /// dispatches the opened signal, activates the window and removes this method from updater.
    /// Close resets the flag.
    /// </summary>
    void OpenCharacterSelectionInNextFrame() {
        if(openCharacterSelection) {
            characterSelectionOpenedSignal.Dispatch();
            gameObject.SetActive(true);
            updater -= OpenCharacterSelectionInNextFrame;
        } else {
            openCharacterSelection = true;
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        SocialNetworkLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);

        ModelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
    }

    /// <summary>
    /// Signal listeners are added per enable and removed in OnDisable, so they don't stack across
    /// enable cycles.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        AddCharactersListeners();

        // Restriction failures reported by the verifier are just logged while the window is
        // enabled.
        RestrictionVerifier.restrictionsNotMetSignal.AddListener(Debug.Log);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        RemoveCharactersListeners();

        RestrictionVerifier.restrictionsNotMetSignal.RemoveListener(Debug.Log);
    }

    void AddCharactersListeners()
    {
        characterSelectionPopupAnimationInFinished.AddListener(OnCharacterSelectionPopupAnimationInFinished);
        characterSelectionPopupAnimationOutFinished.AddListener(OnCharacterSelectionPopupAnimationOutFinished);
        CurrencyStateChanged.AddListener(OnCurrencyStateChanged);
        buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
        promptAnimationOutFinished.AddListener(OnPromptAnimationOutFinished);
        
    }

    void RemoveCharactersListeners()
    {
        characterSelectionPopupAnimationInFinished.RemoveListener(OnCharacterSelectionPopupAnimationInFinished);
        characterSelectionPopupAnimationOutFinished.RemoveListener(OnCharacterSelectionPopupAnimationOutFinished);
        CurrencyStateChanged.RemoveListener(OnCurrencyStateChanged);
        buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
        promptAnimationOutFinished.RemoveListener(OnPromptAnimationOutFinished);
        
    }

    #endregion

    #region  <<< BackButtonHandling implementation >>>

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    /// <summary>
    /// Closes the window and returns true to report the press as handled.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        Close();
        return true;
    }

    #endregion

    /// <summary>
    /// Scans the group's assets for "prefabPath", and the last match wins. With no match it logs
    /// and returns null. Resources.Load looks the path up under a Resources folder.
    /// </summary>
    GameObject InstantiateItemPrefab(ItemGroupConfigData groupData)
    {
        Debug.Log("InstantiateItemPrefab: " + groupData.id);
        var prefabPath = string.Empty;
        foreach (var data in groupData.assets)
        {
            if (data.id == "prefabPath")
            {
                prefabPath = data.value;
            }
        }
        if (prefabPath == string.Empty)
        {
            Debug.LogError("Not possible populate this item because prefabPath is not found!");
            return null;
        }
        var objectResource = Resources.Load(prefabPath);
        // If Resources.Load returns null, Instantiate throws ArgumentException.
        var item = Instantiate(objectResource) as GameObject;

        return item;
    }

    /// <summary>
    /// Attaches the data to the tile's ItemCharacter and loads the silhouette and scroll images.
    /// The tile is renamed to the item id, and CalculateNormalizedOffsetForScroll passes that name
    /// to ItemInUse.
    /// </summary>
    GameObject PopulateItem(GameObject item, ItemConfigData data)
    {
        var script = item.GetComponent<ItemCharacter>();
        script.itemData = data;
        foreach (var property in data.properties)
        {
            if (property.id == "imageSilhouette")
            {
                itemServices.SetImageOnItemHolder(script.silhouetteHolder, property.value);
            }
            if (property.id == "imageScroll")
            {
                itemServices.SetImageOnItemHolder(script.imageHolder, property.value);
            }
        }
        script.charachterButton.gameObject.SetActive(true);
        item.name = data.id;

        return item;
    }

    /// <summary>
    /// One prefab instance per group. Every item id in the group overwrites the same tile, so the
    /// last item decides the tile's data, images and name.
    /// </summary>
    void LoadCharacterItem(ItemGroupConfigData groupData, GameObject content)
    {
        var itemPrefab = InstantiateItemPrefab(groupData);

        if (itemPrefab == null)
        {
            Debug.LogError(groupData.category + " item is not instantiate successful! itemID = " + groupData.id);
            return;
        }

        GameObject item = null;
        ItemConfigData data = null;
        if (groupData.items.Count > 0)
        {
            foreach (string itemID in groupData.items)
            {
                data = ItemConfigModel.GetItem(itemID);
                // PlayerPrefs.GetInt returns 0 for a missing key, so social items are filtered
                // unless the flag is explicitly 1.
                if (PlayerPrefs.GetInt("isSocialNetworkAllowed") != 1)
                {
                    for (int i = 0; i < data.restrictions.Count; i++)
                    {
                        if (data.restrictions[i].key == "FbConnect")
                        {
                            // An FbConnect restriction on any item returns early from the whole
                            // group, before the tile is added to content or to the dictionaries.
                            return;
                        }
                    }
                }
                itemPrefab.GetComponent<ItemCharacter>().groupID = groupData.id;
                item = PopulateItem(itemPrefab, data);
            }
        }
        else
        {
            Debug.LogError("No items in editor for this group item! groupItemID = " + groupData.id);
        }

        if (item != null)
        {
            AddToContent(item, content);
            // "TomCostumes" goes to the male dictionaries and every other category to the female
            // ones; Add throws ArgumentException if a group id repeats.
            if (data.category == "TomCostumes")
            {
                allmaleCostumes.Add(groupData.id, data);
                allCostumesGameObjects.Add(groupData.id, item);
            }
            else
            {
                allfemaleCostumes.Add(groupData.id, data);
                allfemaleCostumesGameObjects.Add(groupData.id, item);
            }
        }
        else
        {
            Debug.LogError(groupData.category + " item not populated successful! itemID = " + groupData.id);
        }
    }

    /// <summary>
    /// Lays tiles left to right and stretches the content to fit. With width 200: the first tile
    /// goes to x = 550 and the content to 550 + 200 + 550 = 1300. The second goes to 550 + 200 +
    /// 150 = 900 and the content to 900 + 200 + 550 = 1650.
    /// </summary>
    void AddToContent(GameObject item, GameObject scrollContent)
    {
        var offsetLeft = 550f;
        var itemInterval = 150f;
        var offset = 0f;
        // childCount is read before parenting, so it counts only earlier tiles and decides whether
        // the left offset or the spacing step applies.
        var childCount = scrollContent.transform.childCount;
        if (childCount > 0)
        {
            var tr = scrollContent.transform.GetChild(scrollContent.transform.childCount - 1);
            offset = tr.localPosition.x;
        }
        item.transform.parent = scrollContent.transform;
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;
        var itemWidth = item.GetComponent<RectTransform>().GetWidth();
        var step = (childCount <= 0) ? offsetLeft : Math.Abs(offset) + itemWidth + itemInterval;
        var tilePosition = item.transform.localPosition;
        tilePosition.x += step;
        item.transform.localPosition = tilePosition;
        // After parenting, the new tile is the last child, so this re-reads its own x to size the
        // content.
        offset = scrollContent.transform.GetChild(scrollContent.transform.childCount - 1).localPosition.x;
        var newContentWidth = offset + itemWidth + offsetLeft;
        scrollContent.GetComponent<RectTransform>().SetWidth(newContentWidth);
    }

    /// <summary>
    /// Walks the already sorted group list, so tiles are appended in sort order.
    /// </summary>
    void LoadByCategory(GameObject scrollContent, string categoryName)
    {
        foreach (ItemGroupConfigData groupData in allGroupConfigDataList)
        {
            if (groupData.category == categoryName)
            {
                LoadCharacterItem(groupData, scrollContent);
            }
        }
    }

    /// <summary>
    /// A field, not a local. When a dictionary has neither an index-1 entry nor an item in use, the
    /// pair stored by an earlier call is returned, or the default pair with null key and value.
    /// </summary>
    KeyValuePair<string, ItemConfigData> _initialCostume;

    /// <summary>
    /// Returns the first costume in use. Otherwise it returns the one with index 1, e.g. entries A
    /// (index 1), B (in use) return B; A (index 1), C (not in use) return A.
    /// </summary>
    KeyValuePair<string, ItemConfigData>  FindInitialCostume(Dictionary<string, ItemConfigData> costumesDict)
    {
        foreach (var costume in costumesDict)
        {

            if (costume.Value.index == 1)
            {
                _initialCostume = costume;
            }
            if (InventoryStateModel.ItemInUse(costume.Value.id))
            {
                return costume;
            }
        }       
        return _initialCostume;
    }

    /// <summary>
    /// Swaps the scroll content, the visible content object and the tab buttons. It then announces
    /// the tab's initial costume and scrolls to the in-use tile.
    /// </summary>
    void EnableTab(CharacterSelectionTabs tab) {
        currentTab = tab;

        scrollView.content =  tab == CharacterSelectionTabs.TOM ? charactersContent : dancesContent;

        charactersContent.gameObject.SetActive(tab == CharacterSelectionTabs.TOM);
        dancesContent.gameObject.SetActive(tab == CharacterSelectionTabs.TAFFY);

        
        TomButtonInactive.SetActive(tab == CharacterSelectionTabs.TOM);
        TomButton.SetActive( tab != CharacterSelectionTabs.TOM);

        TuffyButtonInactive.SetActive(tab == CharacterSelectionTabs.TAFFY);
        TuffyButton.SetActive(tab != CharacterSelectionTabs.TAFFY);

       _initialCostume = FindInitialCostume(tab == CharacterSelectionTabs.TOM ? allmaleCostumes :allfemaleCostumes);
        // The payload shape matches OnCharacterSelectionShowBig, which fills the main panel and
        // starts snapping.
        characterSelectionShowBig.Dispatch(_initialCostume.Value, _initialCostume.Key);

        // Computed after currentTab changes so the offset is measured on the newly visible
        // content.
        scrollView.normalizedPosition = CalculateNormalizedOffsetForScroll();

        Analytics.ShopEnteredEvent("CT5", "CT5", "CHARACTER_SELECT", "MAP", 0, 0);
    }

    /// <summary>
    /// Below 1000 the plain number is shown; above, "{0:0,0}" adds group separators from the
    /// current culture, e.g. 12345 becomes "12,345".
    /// </summary>
    void UpdateBalance()
    {
        int balance = CurrencyStateModel.GetCurrency(Currency.SOFT).value;
        this.CurrentBalance.text = (balance < 1000) ? balance.ToString() : string.Format("{0:0,0}", balance);
    }

    /// <summary>
    /// SOFT and HARD costs format the same way into priceText, so with several matching costs the
    /// last one is shown.
    /// </summary>
    void SetCurrency(ItemConfigData itemData, Image priceIcon, Text priceText, int oldPrice)
    {
        foreach (var cost in itemData.costs)
        {
            if (cost.key == "SOFT")
            {
                priceText.text = string.Format("{0:N0}", cost.value);
            }
            else if (cost.key == "HARD")
            {
                priceText.text = string.Format("{0:N0}", cost.value);
            }
        }

        if (oldPrice > 0)
        {            
            this.oldPrice.text = string.Format("{0:N0}", oldPrice);
        }
    }

    /// <summary>
    /// Plays the tap, stops with a popup when offline, then shows the overlay and buys
    /// _currentCostume. Each of the three handled result codes shows its message, waits 2 seconds
    /// and hides the notification and then the overlay.
    /// </summary>
    public void OnPurchaseButton()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);

        if (!NetworkCheck.HasInternetConnection())
        {
            NetworkCheck.ShowNoConnectionPopup();
            return;
        }
        
        try
        {
            GuiManager.ShowOverlay("Contacting Store").Done(() => {
                StoreManager.BuyItem(_currentCostume.ItemConfigData.id).Done((result) =>
                {
                    if (result.resultCode == BuyItemResultCode.Success)
                    {

                        GuiManager.ShowNotification(ShopManager.GetPurchaseResultInfoMessage(result.resultCode))
                      .Then(() =>
                      {
                          return GuiManager.Timer.WaitFor(2.0f);
                      }).Then(() =>
                      {
                          return GuiManager.HideNotification();
                      }).Then(() =>
                      {
                          return GuiManager.HideOverlay();
                      })
                      .Done(() =>
                      {
                          // After a successful purchase the selection is re-run so the Buttons
                          // reflect the new ownership.
                          OnCharacterItemSelected(_currentCostume);

                      });


                    }
                    else if (result.resultCode == BuyItemResultCode.InsufficientCurrency)
                    {

                        GuiManager.ShowNotification(ShopManager.GetPurchaseResultInfoMessage(result.resultCode))
                      .Then(() =>
                      {
                          return GuiManager.Timer.WaitFor(2.0f);
                      }).Then(() =>
                      {
                          return GuiManager.HideNotification();
                      }).Then(() =>
                      {
                          return GuiManager.HideOverlay();
                      });
                    }
                    else if (result.resultCode == BuyItemResultCode.InAppPurchaseFailed)
                    {
                        GuiManager.ShowNotification(ShopManager.GetPurchaseResultInfoMessage(result.resultCode))
                      .Then(() =>
                      {
                          return GuiManager.Timer.WaitFor(2.0f);
                      }).Then(() =>
                      {
                          return GuiManager.HideNotification();
                      }).Then(() =>
                      {
                          return GuiManager.HideOverlay();
                      });
                    }
                });                
            });
        }
        catch (Exception)
        {
            // The catch shows the in-app failure message with the same show, wait and hide
            // sequence.
            GuiManager.ShowNotification(ShopManager.GetPurchaseResultInfoMessage(BuyItemResultCode.InAppPurchaseFailed))
           .Then(() =>
           {
               return GuiManager.Timer.WaitFor(2.0f);
           }).Then(() =>
           {
               return GuiManager.HideNotification();
           }).Then(() =>
           {
               return GuiManager.HideOverlay();
           });
           
        }
    }

    /// <summary>
    /// A login prompt opens only when online and not already logged in and verified; offline taps
    /// do nothing.
    /// </summary>
    public void OnFacebookPurchase()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);

        var facebookLoginRequired = NetworkCheck.HasInternetConnection() && !generalServices.FacebookIsLoggedInAndVerified();

        if (facebookLoginRequired)
        {
            AppModalHandle promptHandler = new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.Masked);
            promptHandler.OpenHandlerEvent += (() => { Debug.Log("modal animation started"); });
            promptHandler.CloseHandlerEvent += (() => { Debug.Log("modal animation finished"); });
            promptHandler.CloseCompleteEvent += ((handle) => { Debug.Log("modal closed"); });
            ModalityManager.Add(promptHandler, true, true);
            promptModalStarted.Dispatch(true, false);
        }
    }

    /// <summary>
    /// Clears the in-use flag on every costume group id, then marks the selected item in use. The
    /// category chooses which character the game selects, and the Switch button is swapped for
    /// InUse.
    /// </summary>
    public void OnSwitch()
    {
        var itemgroups = ItemManager.GetItemGroupConfigCostumes();
        itemgroups.ForEach(costume => {
            InventoryStateModel.SetItemUnUsed(costume.id);
        });
        InventoryStateModel.SetItemInUse(_currentCostume.ItemConfigData.id);
        if (_currentCostume.ItemConfigData.category == "TomCostumes")
        {
            GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;
        }
        else
        {
            GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TAMMY;
        }
        
        Buttons.First(b => b.gameObject.name == Switch).gameObject.SetActive(false); 
        Buttons.First(b => b.gameObject.name == InUse).gameObject.SetActive(true);
    }

    void DisableAllButtons()
    {
        foreach (var b in Buttons)
        {
            b.gameObject.SetActive(false);
        }
    }

    void ActivateButton(string buttonID)
    {
        Debug.Log("buttonID:  " + buttonID);
        Buttons.First(b => b.gameObject.name == buttonID).gameObject.SetActive(true);

    }
    void DeactivateButton(string buttonID)
    {
        Buttons.First(b => b.gameObject.name == buttonID).gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Decision order: in use shows InUse; owned shows Switch; otherwise a price shows StandardBuy,
    /// or StandardBuyWithDiscount when OldPrice &gt; 0. After that, met restrictions add Switch,
    /// and a Facebook restriction shows FacebookBuy and hides StandardBuy.
    /// </summary>
    void SetBuyPart2(ItemConfigData itemData)
    {
        DisableAllButtons();
        // If item already in inventory:
        if (InventoryStateModel.HasItem(itemData.id) && InventoryStateModel.ItemInUse(itemData.id))
        {
           ActivateButton(InUse);
        }
        else if (InventoryStateModel.HasItem(itemData.id) && !InventoryStateModel.ItemInUse(itemData.id))
        {
            ActivateButton(Switch);
        }

        // If item is purchased with currency:
        else
        {

            if (itemData.costs.Count > 0)
            {
                int oldPrice = 0;
                foreach (var costInfo in itemData.properties)
                {
                    if (costInfo.id == "OldPrice")
                    {
                        // TryParse sets oldPrice to 0 when the text doesn't parse, so an invalid
                        // OldPrice falls back to the plain StandardBuy button.
                        Int32.TryParse(costInfo.value, out oldPrice);
                    }
                }
                if (oldPrice > 0)
                {
                    ActivateButton(StandardBuyWithDiscount);

                }
                else
                {
                    ActivateButton(StandardBuy);
                }

            }

            // If item is purchased by:
            if (itemData.restrictions.Count > 0)
            {

                // 2. linked_social: 
                if (RestrictionVerifier.VerifyRestrictions(ItemConfigModel.GetRestrictions(itemData.id)))
                {
                    ActivateButton(Switch);
                }
                else if (ItemManager.HasFbConnectedRestriction(itemData))
                {                    
                    ActivateButton(FacebookBuy);
                    DeactivateButton(StandardBuy);
                }               
            }
        }
    }

    /// <summary>
    /// Same ownership and price decision as SetBuyPart2 but on the buyPart objects with prices
    /// filled in. Unmet restrictions show collection progress, or the Facebook or standard part for
    /// social items.
    /// </summary>
    void SetBuyPart(ItemConfigData itemData)
    {
        // Clean up:
        foreach (var value in buyPartLayouts)
        {
            value.SetActive(false);
        }

        // If item already in inventory:
        if (InventoryStateModel.HasItem(itemData.id) && InventoryStateModel.ItemInUse(itemData.id))
        {
            buyPartInUse.SetActive(true);
        }
        else if (InventoryStateModel.HasItem(itemData.id) && !InventoryStateModel.ItemInUse(itemData.id))
        {
            buyPartSwitch.SetActive(true);
        }

        // If item is purchased with currency:
        else
        {

            if (itemData.costs.Count > 0)
            {
                int oldPrice = 0;
                foreach (var costInfo in itemData.properties)
                {
                    if (costInfo.id == "OldPrice")
                    {
                        Int32.TryParse(costInfo.value, out oldPrice);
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

            // If item is purchased by:
            if (itemData.restrictions.Count > 0)
            {

                // 2. linked_social: 
                if (RestrictionVerifier.VerifyRestrictions(ItemConfigModel.GetRestrictions(itemData.id)))
                {
                    buyPartSwitch.SetActive(true);
                }

                // 3. track_id or other progress name
                else {
                    //patch for FB costumes appearing in restrictions before any other
                    if (!itemServices.HasFbConnectedRestriction(itemData))
                    {

                        // Only the first restriction is read. With a cap of 10 and progress of 4,
                        // the panel shows "4/10" and a 0.4 fill. Once progress reaches the cap, no
                        // progress panel is shown, and a cap of 0 never divides.
                        int collectionCap = itemData.restrictions[0].value;
                        int currentCollectedProgress = 0;
                        
                        var collectedProgressData = ProgressStateModel.GetProgress(itemData.restrictions[0].key);
                        if (null != collectedProgressData)
                        {
                            currentCollectedProgress = collectedProgressData.value;
                        }


                        if (currentCollectedProgress < collectionCap)
                        {
                            buyPartCollectProgress.SetActive(true);

                            string collectibleLink = itemServices.GetCollectibleRewardImage(itemData.restrictions[0].key);
                            // Any previous token image is returned to its holder before the new
                            // one is placed, so tokens don't pile up across items.
                            if (collectiblesTokenImageHolder.transform.childCount > 0)
                            {
                                itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(collectiblesTokenImageHolder);
                            }
                            if (collectibleLink != string.Empty)
                            {
                                string itemImageName = collectibleLink + itemServices.GetPropertyFromItemDataById(itemData, "tokenCollectibleSuffix");
                                itemServices.SetImageOnItemHolder(collectiblesTokenImageHolder, itemImageName);
                            }
                            float normalizedProgress = (float)currentCollectedProgress / (float)collectionCap;
                            collectiblesFillAmount.fillAmount = normalizedProgress;
                            currentCollectibleCounterText.text = currentCollectedProgress.ToString("D") + "/" + collectionCap.ToString("D");

                        }
                    }
                    else
                    {
                        // For social items the Facebook part replaces the standard buy part only
                        // when social networking is allowed in PlayerPrefs.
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
    }

    /// <summary>
    /// Lights the spotlight on the tile whose item id matches and turns it off on the others in the
    /// current tab. It then enables both tab buttons, fills title, description and effects, and
    /// finally sets the buy part.
    /// </summary>
    void FillMainWindow(ItemConfigData itemData)
    {
        var _parentForScrolling = (currentTab == CharacterSelectionTabs.TOM) ? charactersContent.gameObject : dancesContent.gameObject;
        foreach (Transform trans in _parentForScrolling.transform.GetChildren())
        {

            var item = trans.GetComponent<ItemCharacter>();
            if (item != null)
            {
                var spotLight = item.spotLight;
                spotLight.gameObject.SetActive(item.itemData.id == itemData.id);
            }
            
        }

        TuffyButton.GetComponent<UnityEngine.UI.Button>().interactable = true;
        TomButton.GetComponent<UnityEngine.UI.Button>().interactable = true;

		// 2. Fill UI texts
		string _effect1CircleTxt = string.Empty;
		string _effect1CircleDesc = string.Empty;
		string _effect2CircleTxt = string.Empty;
		string _effect2CircleDesc = string.Empty;

		float _effect1FillFactor = 0;
		float _effect2FillFactor =  0;
		
		foreach (var prop in itemData.properties)
        {
            if (prop.id == "title")
            {
                this.title.text = prop.value;
            }
            if (prop.id == "description")
            {
                this.description.text = prop.value;
            }
            if (prop.id == "imageBig")
            {
            }

			if(prop.id == "effect_1_int") {
				_effect1FillFactor = float.Parse(prop.value);
			}
			
            if (prop.id == "effect_1_txt")
            {
				_effect1CircleTxt = prop.value;
            }
			if(prop.id == "effect_1_desc") {
				_effect1CircleDesc = prop.value;
			}

			if(prop.id == "effect_2_int") {
				_effect2FillFactor = float.Parse(prop.value);
			}

			if(prop.id == "effect_2_txt") {
				_effect2CircleTxt = prop.value;
			}
			if(prop.id == "effect_2_desc") {
				_effect2CircleDesc = prop.value;
			}
			
		}

		Effect1Counter.transform.parent.gameObject.SetActive(_effect1CircleTxt != string.Empty);
		Effect2Counter.transform.parent.gameObject.SetActive(_effect2CircleTxt != string.Empty);

		if(_effect1CircleTxt != string.Empty) {
			Effect1Counter.text = _effect1CircleTxt;
			Effect1Description.text = _effect1CircleDesc;
			// The fill is inverted on a 0–10 scale: 3 gives 0.7, and 0 or a negative value gives a
			// full circle.
			Effect1FillImage.fillAmount = _effect1FillFactor > 0 ? (10 - _effect1FillFactor)/10 : 1;
		}

		if(_effect2CircleTxt != string.Empty) {
			Effect2Counter.text = _effect2CircleTxt;
			Effect2Description.text = _effect2CircleDesc;
			Effect2FillImage.fillAmount = _effect2FillFactor > 0 ? (10 - _effect2FillFactor)/10 : 1;
		}


        // Set bottom buttons
        SetBuyPart(itemData);
    }

    /// <summary>
    /// Same formatting as UpdateBalance but for the optional softCurrency text, which may be left
    /// unassigned.
    /// </summary>
    void ChangeCurrencyText()
    {
        int balance = CurrencyStateModel.GetCurrency(Currency.SOFT).value;
        if (softCurrency != null)
        {
            softCurrency.text = (balance < 1000) ? balance.ToString() : string.Format("{0:0,0}", balance);
        }
    }

    bool IsLoggedInAndVerified()
    {
        // Logged in alone isn't enough: the stored social state's facebookId must also match the
        // service's current user id.
        return FacebookService.IsLoggedIn && SocialStateModel.GetState().facebookId == FacebookService.UserId;
    }
    
    /// <summary>
    /// The currency type shown is the first cost's key, and it is left empty when no item id is
    /// given. The popup is added before its started signal is dispatched.
    /// </summary>
    void ShowNotificationPopup(BuyItemResultCode resultCode, string groupID, string itemID ="")
    {
        string insufficientCurrencyType = string.Empty;
        if (itemID != string.Empty)
        {
            var itemData = ItemConfigModel.GetItem(itemID);
            if (itemData.costs.Count > 0)
            {
                insufficientCurrencyType = itemData.costs[0].key;
            }
        }
        ModalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.Masked), true, true);
        shopNotificationPopupStarted.Dispatch(resultCode, groupID, insufficientCurrencyType);
    }

    /// <summary>
    /// Returns the scroll position of the first tile whose name is marked in use and lights its
    /// spotlight. The result is (i + 1) / count, so width doesn't matter: index 1 of 5 gives 0.4.
    /// Values under 0.15 snap to 0, e.g. index 0 of 8 gives 0.125 and becomes 0. With no in-use
    /// tile, (0, 0) is returned.
    /// </summary>
    Vector2 CalculateNormalizedOffsetForScroll()
    {
        RectTransform _contentAssetManager = null;
        if(currentTab == CharacterSelectionTabs.TOM)
        {
            _contentAssetManager = charactersContent;
        }else if (currentTab == CharacterSelectionTabs.TAFFY)
        {
            _contentAssetManager = dancesContent;
        }


        if (_contentAssetManager != null)
        {
            int count = _contentAssetManager.childCount;
            for(int i = 0; i < count; i ++)
            {
                if (InventoryStateModel.ItemInUse(_contentAssetManager.GetChild(i).gameObject.name))
                {

                    float scrollWidth = _contentAssetManager.GetWidth();
                    float partWidth = (scrollWidth / count) * (i + 1);
                    float scrollPosition = partWidth / scrollWidth;

                    if (scrollPosition < 0.15) scrollPosition = 0;
                    var spotLight = _contentAssetManager.GetChild(i).gameObject.GetComponent<ItemCharacter>().spotLight;
                    spotLight.gameObject.SetActive(true);
                    return new Vector2(scrollPosition, 0f);
                }
            }
        }
        return new Vector2(0f, 0f);
    }

    /// <summary>
    /// Clears the in-use flag on every loaded costume of both tabs, sets the character from the
    /// current tab, marks currentItemID in use and hides the switch and in-use parts.
    /// </summary>
    void SwitchItem()
    {
        foreach (var costume in allmaleCostumes)
        {
            InventoryStateModel.SetItemUnUsed(costume.Value.id);
        }

        foreach (var costume in allfemaleCostumes)
        {
            InventoryStateModel.SetItemUnUsed(costume.Value.id);
        }

        GameDefinitions.selectedCheater = (currentTab == CharacterSelectionTabs.TOM) ? GameDefinitions.Cheaters.TOM : GameDefinitions.Cheaters.TAMMY;
        InventoryStateModel.SetItemInUse(currentItemID);
        buyPartSwitch.SetActive(false);
        buyPartInUse.SetActive(false);
    }

    void IncreaseAchievementItems()
    {
        // Each purchase advances all three achievements by one.
        AchievementManager.IncreaseProgress("New_Look", 1);
        AchievementManager.IncreaseProgress("Lookin_Good", 1);
        AchievementManager.IncreaseProgress("High_Class_Cheater", 1);
    }

    /// <summary>
    /// Routes through Close; callers set ModalPopupShop.ShopOpenedFrom before calling it.
    /// </summary>
    void OpenStore(string insufficientCurrencyType = "")
    {
        Close();
    }

    /// <summary>
    /// Resetting openCharacterSelection makes a later open go through the two-call handshake again.
    /// </summary>
    void Close()
    {
        characterSelectionClosedSignal.Dispatch();
        openCharacterSelection = false;
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
    }

    /// <summary>
    /// Eases the scroll content so the last centred tile moves toward centerSnapElement, but only
    /// once the content has almost stopped. With no female tiles on the TAFFY side, it removes
    /// itself at once.
    /// </summary>
    void CenterElement() {

        if(currentTab == CharacterSelectionTabs.TOM) {
            // The 0.15 world-unit offset is added to the tile's x before comparing it with the
            // centre and the snap limits.
            elementForSnapPosX = this.allCostumesGameObjects[this.lastInCenter].transform.position.x + 0.15f;
            scrollContentSnap = charactersContent;
        } else {
            if(this.allfemaleCostumesGameObjects.Count == 0)
            {
                updater -= CenterElement;
                return;
            }
            elementForSnapPosX = this.allfemaleCostumesGameObjects[this.lastInCenter].transform.position.x + 0.15f;
            scrollContentSnap = dancesContent;
        }

        currentFramePosx = scrollContentSnap.transform.position.x;

        // Zero on either sample counts as "no reading yet", so the first frame after subscribing
        // only records the position.
        if(previusFramePosx != 0 && currentFramePosx != 0){
            diffBetweenFrames = Mathf.Abs(currentFramePosx - previusFramePosx);
            // Movement under 0.005 per frame counts as stopped.
            if(diffBetweenFrames < 0.005f){
                posDiffSnap = centerSnapElement.position.x - this.elementForSnapPosX;
                this.newPosSnap = scrollContentSnap.transform.position;
                // Moves a fraction of the remaining gap each frame: a gap of 0.6 at deltaTime
                // 0.016 moves 0.0288, so the motion slows as it closes.
                this.newPosSnap.x += posDiffSnap * 3 * Time.deltaTime;
                scrollContentSnap.transform.position = newPosSnap;
                
                if(elementForSnapPosX > leftSnapAreaLimit && elementForSnapPosX < rightSnapAreaLimit) {
                    // Inside the band the absolute target x is summed each frame, and snapping
                    // stops once the sum reaches 2; a target near x = 0.04 takes about 50 frames.
                    acumalateToUnsubscribeUpdater += Mathf.Abs(elementForSnapPosX);
                    if(acumalateToUnsubscribeUpdater >= 2f)
                    {
                        updater -= CenterElement;
                    }
                    
                }
            }
        }
         
        previusFramePosx = currentFramePosx;    
    }

    /// <summary>
    /// UNITY ui lib scrollrect control
    /// </summary>
	public void DragFinished() {
        // Removing before adding keeps at most one CenterElement entry in the chain; removing an
        // absent delegate does nothing.
        acumalateToUnsubscribeUpdater = 0;
        updater -= CenterElement;
        updater += CenterElement;
	}

    /// <summary>
    /// UNITY ui lib scrollrect control
    /// </summary>
    public void DragStarted() {
        // Snapping stops while the user drags so it doesn't fight the drag.
        updater -= CenterElement;
	}

    /// <summary>
    /// Turns on the checkmark and the 1.3 scale only for the tile keyed newInCenter and resets
    /// every other tile. Each tile's imageHolder needs at least one child, since GetChild(0) throws
    /// otherwise.
    /// </summary>
    void EnableCheckmarkForCentredElement(string newInCenter, System.Collections.Generic.Dictionary<string, GameObject> costumes) {
        foreach(var kv in costumes) {
            _centredCharacter = kv.Value.GetComponent<ItemCharacter>();
            if(_centredCharacter != null) {
                _centredCharacter.checkmark.gameObject.SetActive(kv.Key == newInCenter);

                imageOfCentredElement = _centredCharacter.imageHolder.transform.GetChild(0);
                if(imageOfCentredElement != null)
                {
                    imageOfCentredElement.localScale = (kv.Key != newInCenter ) ? _scaleForUncentredElement : _scaleForCentredElement;
                }
            }
        }

    }

	#region buttons events

	/// <summary>
	/// Restores the camera and CorridorController disabled in OnFocused, then hides the window
	/// named "Characters".
	/// </summary>
	public void OnClickHandlerClose()
	{
        if(_mainCamera != null) {
            var corridorController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if(corridorController != null) {
                _mainCamera.enabled = true;
                corridorController.enabled = true;
            }
        }

        SoundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
		Gui.HideWindow("Characters");
	}

	public void OnClickHandlerGarfield()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
		// This handler selects the TOM tab.
		EnableTab(CharacterSelectionTabs.TOM);
    }

	public void OnClickHandlerDances() 
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
		EnableTab(CharacterSelectionTabs.TAFFY);
	}

	public void OnClickHandlerSwitch()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
		// Switching commits the current item and then closes through Close.
		SwitchItem();
        Close();
    }
	
	public void OnclickHandlerBuy()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        // The overlay blocks input while the store works. It is hidden once any result arrives,
        // and the notification popup is shown for every result.
        contactingStoreOverlay.SetActive(true);
		StoreManager.BuyItem(currentItemID).Done(result =>
		{
			if (result.resultCode == BuyItemResultCode.Success)
			{
                contactingStoreOverlay.SetActive(false);
                buyPartStandardBuy.SetActive(false);
                buyPartStandardBuyWithDiscount.SetActive(false);

                // A successful purchase counts toward the achievements and is switched into use
                // right away.
                IncreaseAchievementItems();
				SwitchItem();
            }
            else
			{
                contactingStoreOverlay.SetActive(false);
                
            }
			
			// OnBuyNotificationPopupAnimationOutFinished, subscribed in OnEnable, receives the
			// result code and currency type when that signal fires.
			ShowNotificationPopup(result.resultCode, currentGroupItemID, currentItemID);
		});
       
	}

	public void OnClickHandlerFacebook()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
       
        // Same login check as OnFacebookPurchase, but the prompt opens unmasked and without the
        // log handlers.
        var facebookLoginRequired = NetworkCheck.HasInternetConnection() && !generalServices.FacebookIsLoggedInAndVerified();

        if (facebookLoginRequired)
		{
            AppModalHandle handler = new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked);
            ModalityManager.Add(handler, true, true);
            promptModalStarted.Dispatch(true, false);
		}
	}

	public void OnClickHandlerSoftCurrencyPlus()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
		// Sets where the shop was opened from before closing this window through OpenStore.
		ModalPopupShop.ShopOpenedFrom = "CHARACTER_SELECT_PLUS";
		OpenStore("SOFT");
	}

	public void OnClickHandlerHardCurrencyPlus()
	{
		OpenStore("HARD");
	}

	#endregion
	
	#region signal event handlers

	/// <summary>
	/// After a successful social login, refreshes the buy part for Facebook-restricted TomCostumes
	/// items once. On first use it loads, sorts and builds all tiles and picks the tab from the
	/// selected character. It then enables the tab and sets the currency text and snap limits.
	/// </summary>
	void OnCharacterSelectionModalStarted()
	{
        
		if (refreshFbConnectItems)
		{

            foreach (var itemFb in itemServices.GetAllItemsWithFbConnectedRestriction())
            {
                if (itemFb.category == "TomCostumes")
                {
                    SetBuyPart(itemFb);                                
                }                
            }
            refreshFbConnectItems = false;
		}
		
		if (allGroupConfigDataList.Count == 0) {
			allGroupConfigDataList = ItemGroupConfigModel.GetAllGroups();
            itemServices.SortGroupListItems
                (allGroupConfigDataList, ItemServices.SortOrder.ASC);
            LoadByCategory(charactersContent.gameObject, "TomCostumes");
			LoadByCategory(dancesContent.gameObject, "TaffyCostumes");

            // The tab is chosen from the selected character only when tiles are first built; later
            // starts keep the last tab.
            currentTab = (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM) ? CharacterSelectionTabs.TOM : CharacterSelectionTabs.TAFFY;
        }
		
		EnableTab(currentTab);
        if (currentTab == CharacterSelectionTabs.TOM) allItemsForRefresh = allmaleCostumes;
        else allItemsForRefresh = allfemaleCostumes;

        ChangeCurrencyText();

        // Snap limits are taken from the centre marker's position now, after EnableTab has run.
        leftSnapAreaLimit = centerSnapElement.position.x - snapAreaWidth;
        rightSnapAreaLimit = centerSnapElement.position.x + snapAreaWidth;
	}

    public void AddCoinsButtonClicked() {
        // Opens the window named "Shop" through the GUI manager.
        GuiManager.ShowWindow("Shop");
    }

	void OnCurrencyStateChanged()
	{
		// Listener for CurrencyStateChanged, so any currency change refreshes the balance while
		// the window is enabled.
		UpdateBalance();
	}

	void OnCharacterSelectionPopupAnimationInFinished()
	{
	}

	void OnCharacterSelectionPopupAnimationOutFinished() {
	}

	/// <summary>
	/// Ignores null data. It records the item and group ids for buying and switching and fills the
	/// panel. When the item differs from the last centred one, snapping restarts toward it.
	/// </summary>
	void OnCharacterSelectionShowBig(ItemConfigData itemData, String groupID)
	{
		if (itemData != null)
		{
			currentItemID = itemData.id;
            currentGroupItemID = groupID;
			FillMainWindow(itemData);

            if(lastInCenter != itemData.id) {
                this.lastInCenter = itemData.id;
                updater -= CenterElement;
                // Removing before adding keeps a single CenterElement entry in updater.
                updater += CenterElement;
            }
		}
	}
	/// <summary>
	/// Handshake flag for OpenCharacterSelectionInNextFrame, cleared by Close.
	/// </summary>
	bool openCharacterSelection = false;
    /// <summary>
    /// Set on a successful social login and consumed by the next modal start.
    /// </summary>
    bool refreshFbConnectItems;
    /// <summary>
    /// When true, the next closed notification other than insufficient currency closes the window
    /// and clears the flag.
    /// </summary>
    bool _closeAfterTutorial;
    /// <summary>
    /// World x of the centred tile plus 0.15, recomputed each CenterElement frame.
    /// </summary>
    float elementForSnapPosX;
	/// <summary>
	/// On success, flags the Facebook items for refresh and unsubscribes itself; failed logins keep
	/// the listener in place.
	/// </summary>
	void OnSocialLoginCompletedSignal(bool status, string msg)
	{
        if (status)
        {
            refreshFbConnectItems = true;
            SocialNetworkLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
        }
	}

    void OnModelSyncCompletedSignal()
    {
    }

    /// <summary>
    /// Runs SetBuyPart for each Facebook-restricted TomCostumes item. These all write the same
    /// buyPart objects, so the last item processed decides what is shown.
    /// </summary>
    void OnPromptAnimationOutFinished()
    {
        foreach (var itemFb in itemServices.GetAllItemsWithFbConnectedRestriction())
        {
            if (itemFb.category == "TomCostumes")
            {
                SetBuyPart(itemFb);
            }
        }
    }

    /// <summary>
    /// Insufficient currency opens the store with the missing currency type. Any other result may
    /// close the window and then dispatches CurrencyStateChanged, which refreshes the balance.
    /// </summary>
    void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
    {
        if (resultCode != BuyItemResultCode.InsufficientCurrency)
		{
            if (_closeAfterTutorial)
            {
                _closeAfterTutorial = false;
                Close();
            }
            CurrencyStateChanged.Dispatch();
        }
        else
        {
            ModalPopupShop.ShopOpenedFrom = "INSUFFICIENT_CURRENCY";
            OpenStore(insufficientCurrencyType);
        }
    }

    /// <summary>
    /// Set by OnCharacterItemSelected; OnPurchaseButton and OnSwitch dereference it, so an item
    /// must have been selected first.
    /// </summary>
    CharacterItemController _currentCostume;
    /// <summary>
    /// Plays a sound and ignores null or empty ids. It updates checkmarks and lastInCenter, then
    /// dispatches ShowBig with the item data, passing the same id as the group id.
    /// </summary>
    void OnCharacterSelectionNewElementInCenter(string newInCenter)
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuClose);

        Debug.Log("<<<+++ " + newInCenter);
        if (!string.IsNullOrEmpty(newInCenter))
        {
            EnableCheckmarkForCentredElement(newInCenter, (currentTab == CharacterSelectionTabs.TOM) ? allCostumesGameObjects : allfemaleCostumesGameObjects);
            this.lastInCenter = newInCenter;
            var genericItem = ItemConfigModel.GetItem(newInCenter);
            if (genericItem != null)
            {
                characterSelectionShowBig.Dispatch(genericItem, newInCenter);
            }
        }
    }

    /// <summary>
    /// Scratch field reused by EnableCheckmarkForCentredElement; after a pass it holds the last
    /// tile visited.
    /// </summary>
    ItemCharacter _centredCharacter;
    #endregion

    public void OnScrollRectChanged(Vector2 pos) {
        // Logs every scroll position change with its x and y.
        Debug.Log("pos: " + pos.x + " " + pos.y);
    }
}
