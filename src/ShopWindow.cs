/*
 * Shop window that builds its tabs and tab buttons from child components keyed by Id, switches
 * between them and passes purchases to the store and shop managers. Each open runs OnInit, which
 * builds the tabs once, picks the first tab if none is current, reports the visit to analytics and
 * shows the soft-currency balance. Focus changes fade the background and, when the main camera has
 * a CorridorController, turn corridor input off or back on. Listeners added in Start and OnEnable
 * are removed in the matching OnDestroy and OnDisable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RSG;
using TabTale;

public class ShopWindow : BaseWindow
{
    /// <summary>
    /// Static entry source sent with every shop analytics event and shared by all instances. When
    /// it equals "COSTUME_SELECT", OnInit skips the entry report but tab switches still report.
    /// </summary>
    public static string StoreEnteredSource = "MAP";
    [Inject] public ItemConfigModel ItemConfigModel { get; set; }
    [Inject] public GeneralServices GeneralServices { get; set; }
    [Inject] public ItemGroupConfigModel ItemGroupConfigModel { get; set; }
    [Inject] public ItemServices itemServices { get; set; }
    [Inject] public RefreshHudButtons RefreshHudButtons { get; set; }
    [Inject] public RestorePurchaseClicked restorePurchaseClicked { get; set; }
    [Inject] public CurrencyStateModel CurrencyStateModel { get; set; }
    [Inject] public InventoryStateModel InventoryStateModel { get; set; }
    [Inject] public IModalityManager ModalityManager { get; set; }
    [Inject] public IShopManager ShopManager { get; set; }
    [Inject] public StoreManager StoreManager { get; set; }
    [Inject] public IItemManager ItemManager { get; set; }
    [Inject] public SpriteStorage SpriteStorage { get; set; }
    [Inject] public RewardedAdResultSignal RewardedAdResultSignal { get; set; }
    [Inject] public OnEmptyModalClose OnEmptyModalClose { get; set; }
    [Inject] public MapStateModel MapStateModel { get; set; }
    [Inject] public SoundManager SoundManager { get; set; }
    [Inject] public ShopClosedSignal shopClosedSignal { get; set; }
    [Inject] public DeltaDNAEventsService analytics { get; set; }
    [Inject] public ModelSyncCompletedSignal completeModalSyncSignal {get; set; }
    [Inject] public IBillingService BillingService { get; set; }

    public Text CurrentBalance;
    public Button CloseButton;
    public Transform TutorialHand;
    public Transform CloseButtonPointer;
    
    /// <summary>
    /// Id of the last rewarded-video group that was tapped. It is set by the group purchase handler
    /// and cleared after the next successful ad result, so each tap is reported at most once.
    /// </summary>
    private string _lastRVClicked = string.Empty;
    /// <summary>
    /// Tabs and buttons keyed by their Id; ToDictionary throws if two children share an Id. The
    /// "Upgrades" key is indexed directly by the close and analytics paths, so a tab with that Id
    /// must exist.
    /// </summary>
    private Dictionary<string, TabController> _tabs = new Dictionary<string, TabController>();
    private Dictionary<string, TabButton> _tabButtons = new Dictionary<string, TabButton>();

    private WindowBackgroundController _backgroundController;
    private TabController _currentTab;
    private bool _initialized;
    /// <summary>
    /// Main camera found on focus, kept only when it has a CorridorController so that unfocus and
    /// back can turn corridor input back on.
    /// </summary>
    private Camera _mainCamera;

    /// <summary>
    /// Setting hides the previous tab before showing the new one. The value must be non-null
    /// because Show is called on it.
    /// </summary>
    public TabController CurrentTab
    {
        get
        {
            return _currentTab;
        }
        set
        {
            if (_currentTab != null)
            {
                _currentTab.Hide();
            }

            _currentTab = value;
            _currentTab.Show();
        }
    }

    protected override void Start()
    {
        base.Start();
        // Registered for the whole object lifetime rather than only while enabled, so tabs are
        // refreshed on sync even while the window is disabled.
        completeModalSyncSignal.AddListener (OnSyncComplete);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        completeModalSyncSignal.RemoveListener (OnSyncComplete);
    }

    /// <summary>
    /// Builds both dictionaries once; the _initialized flag and the Count checks stop repeated
    /// OnInit calls from rebuilding them. The true argument includes inactive children, so tabs
    /// hidden in the prefab are still found.
    /// </summary>
    private void InitializeTabs()
    {
        if (_initialized)
        {
            return;
        }
        if (_tabButtons.Count == 0)
        {
            _tabButtons = GetComponentsInChildren<TabButton>(true).ToList().ToDictionary(t => t.Id, t => t);
            foreach (var tb in _tabButtons)
            {
                tb.Value.Initialize(OnTabButtonClick);
            }
        }

        if (_tabs.Count == 0)
        {
            _tabs = GetComponentsInChildren<TabController>(true).ToList().ToDictionary(t => t.Id, t => t);
            foreach (var tab in _tabs)
            {
                // Each tab gets the item-group config for its own Id plus a purchase callback, and
                // stays hidden until it is selected.
                tab.Value.Initialize(ItemManager.GetItemGroupConfigForTab(tab.Value.Id), OnPurchaseAction);
                tab.Value.Hide();
            }
        }
        _initialized = true;

        PrintItemGroupsDebug();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Paired with the removals in OnDisable, so these handlers run only while the window is
        // enabled.
        CurrencyStateModel.updateCurrencySignal.AddListener(UpdateCurrencySignalHandler);
        RewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
        BillingService.purchasesRestoredSignal.AddListener(OnPurchasesRestoredSignal);
    }
    private void OnPurchasesRestoredSignal(bool succeded) {
        DevDebug.LogDralara("+++ ShopWindow OnPurchasesRestoredSignal");
      GeneralServices.RefreshCorridorDoors();
    }

    private void CurrencyIncreased(GameElementData obj)
    {
        NotifyCoinChange();
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        CurrencyStateModel.updateCurrencySignal.RemoveListener(UpdateCurrencySignalHandler);
        RewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);
        BillingService.purchasesRestoredSignal.RemoveListener(OnPurchasesRestoredSignal);
    }

    /// <summary>
    /// On success, reports the pending video tap once. A currency reward is credited and the
    /// balance pulses; a "SummonTom" item adds one to inventory and shows a notification only while
    /// the window is active. Failed results are ignored and leave _lastRVClicked set.
    /// </summary>
    private void OnRewardedAdResultSignal(bool success, GameElementData gameElementData)
    {
        if (success)
        {
            Debug.Log("OnRewardedAdResultSignal " + success + " | " + gameElementData.key);
            
            if(_lastRVClicked != string.Empty)
            {
                analytics.RVWatchedEvent("SHOP WATCH VIDEO " + _lastRVClicked);
            }
            _lastRVClicked = string.Empty;

            if (gameElementData.type == GameElementType.Currency)
            {
                CurrencyStateModel.IncreaseCurrency(gameElementData);
                NotifyCoinChange();
            }
            else if (gameElementData.type == GameElementType.Item && gameElementData.key == "SummonTom")
            {
                if (Active)
                {
                    InventoryStateModel.IncreaseQuantity("SummonTom", 1);
                    Debug.Log("window active");
                    Gui.ShowBoosterNotification("Booster Added").Done(() => { });
                }
                else
                {
                    Debug.Log("Window not active");
                }
            }
        }
    }

    /// <summary>
    /// Runs on each open. The click prevention turned on here is turned off again by
    /// OnClickHandlerClose.
    /// </summary>
    public override void OnInit()
    {
        Gui.ActivateClickPrevention();

        this.GeneralServices.CheckAllCostumes();
        this.GeneralServices.CheckAllWorlds();
        InitializeTabs();

        // The first open selects the first dictionary entry; later opens show the remembered tab
        // again, so the shop reopens on the tab it was left on.
        if (CurrentTab == null)
        {
            CurrentTab = _tabs.First().Value;
        }
        else
        {
            CurrentTab.Show();
        }

        if (StoreEnteredSource != "COSTUME_SELECT")
        {
            ReportShopToAnalytics(CurrentTab.Id.ToUpper(), CurrentTab.Id.ToUpper(), "SHOP");
        }
        
       
        ActivateTabButton(CurrentTab.Id);

        // Cached on the first open. It may stay null if no child has one, and the focus and close
        // handlers check for that.
        if (_backgroundController == null)
        {
            _backgroundController = GetComponentInChildren<WindowBackgroundController>(true);
        }

        UpdateBalance();

        // On every open the tutorial hand starts hidden and the close button is made clickable
        // again.
        TutorialHand.gameObject.SetActive(false);
        CloseButton.interactable = true;
    }

    public void NotifyCoinChange()
    {
        // Pulses the balance text. It scales to 1.2 in 0.2 s and runs six ping-pong iterations, so
        // it grows and shrinks three times over 1.2 s.
        Go.to(CurrentBalance.rectTransform, 0.2f, new GoTweenConfig()
                .scale(1.2f)
                .setEaseType(GoEaseType.QuadInOut)
                .setIterations(6, GoLoopType.PingPong));
    }

    private void UpdateBalance()
    {
        var value = CurrencyStateModel.GetCurrency(Currency.SOFT).value;
        // The "0,0" format forces at least two digits, so 5 would print as "05"; values under 1000
        // therefore print plainly. 12345 shows as 12,345 where the culture uses commas.
        CurrentBalance.text = value < 1000 ? value.ToString() : string.Format("{0:0,0}", value);
    }

    private void UpdateCurrencySignalHandler(CurrencyStateData currencyStateData)
    {
        Debug.Log("Update Currency Signal Handler");
        UpdateBalance();
    }

    public override void OnFocused()
    {
        Debug.Log ("SHOP WINDOW FOCUS");
        base.OnFocused();

        // Searches the enabled cameras for one tagged MainCamera. It is kept only if it has a
        // CorridorController, and its corridor input stays off while the shop has focus.
        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        if (_mainCamera != null)
        {
            CorridorController cc = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (cc != null)
            {
                _mainCamera.enabled = true;
                cc.DisableInput();
            }
            else
            {
                _mainCamera = null;
            }
        }

        // Refreshes the visible tab each time the shop regains focus.
        CurrentTab.OnFocusRefresh();

        if (_backgroundController != null)
        {
            _backgroundController.Activate();
        }
    }

    /// <summary>
    /// Undoes OnFocused: fades the background out, turns corridor input back on and signals that
    /// the modal has closed.
    /// </summary>
    public override void OnUnfocused()
    {
        base.OnUnfocused();

        if (_backgroundController != null)
        {
            _backgroundController.Deactivate();
        }

        if (_mainCamera != null)
        {
            CorridorController cc = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (cc != null)
            {
                _mainCamera.enabled = true;
                cc.EnableInput();
            }
        }
        OnEmptyModalClose.Dispatch();
    }

    /// <summary>
    /// Close-button path: turns off the click prevention set in OnInit, logs the UI interaction,
    /// then runs the shared back logic.
    /// </summary>
    public void OnClickHandlerClose()
    {
        Gui.DactivateClickPrevention();
        DevDebug.LogDralara("+++ id: CloseButton OnPurchaseButtonClicked");
        analytics.UIInteractionEvent("CloseButton", "SHOP");
        OnBackButton();
    }

    /// <summary>
    /// Turns corridor input back on and fades the background before hiding the window. The
    /// dispatches below run right after the hide request without waiting for its promise, and the
    /// Upgrades tab is refreshed on every close.
    /// </summary>
    public void OnBackButton()
    {
        if (_mainCamera != null)
        {
            CorridorController cc = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (cc != null)
            {
                _mainCamera.enabled = true;
                cc.EnableInput();
            }
        }

        SoundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);

        if (_backgroundController != null)
        {
            _backgroundController.Deactivate();
        }
        
        Gui.HideWindow("Shop").Then(() =>
        {
            Debug.Log("ShopWindow Hidden");
        });
            OnEmptyModalClose.Dispatch();
            _tabs["Upgrades"].Refresh();
            RefreshHudButtons.Dispatch();
        shopClosedSignal.Dispatch();
    }

    /// <summary>
    /// Only the three known ids switch tabs; any other id is ignored. Each case highlights the
    /// button, swaps the tab, refreshes it and reports the visit with the upper-cased id.
    /// </summary>
    void OnTabButtonClick(string id)
    {
        switch (id)
        {
            case "Upgrades":
                ActivateTabButton("Upgrades");
                CurrentTab = _tabs["Upgrades"];
                CurrentTab.OnFocusRefresh();
                ReportShopToAnalytics("UPGRADES", "UPGRADES", "SHOP");
                break;
            case "Coins":
                ActivateTabButton("Coins");
                CurrentTab = _tabs["Coins"];
                CurrentTab.OnFocusRefresh();
                ReportShopToAnalytics("COINS", "COINS", "SHOP");
                break;
            case "Special":
                ActivateTabButton("Special");
                CurrentTab = _tabs["Special"];
                CurrentTab.OnFocusRefresh();
                ReportShopToAnalytics("SPECIAL", "SPECIAL", "SHOP");
                break;
        }
    }

    /// <summary>
    /// Besides the ids, sends the entry source, 1 or 0 for whether any item can be bought with soft
    /// currency in the shop, and whether the Upgrades tab has a rewarded video available.
    /// </summary>
    private void ReportShopToAnalytics(string shopID, string shopNAME, string shopTYPE)
    {
        analytics.ShopEnteredEvent(shopID, shopNAME.ToUpper(), shopTYPE, StoreEnteredSource, IsUpgradeAvailableForPurchase() ? 1 : 0, _tabs["Upgrades"].IsRVAvailable());
    }

    /// <summary>
    /// Plays the tap sound, lights only the button whose Id matches and turns every other button
    /// off.
    /// </summary>
    void ActivateTabButton(string id)
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        _tabButtons.Where(tb => tb.Value.Id == id).ForEach(tb => tb.Value.Activate());
        _tabButtons.Where(tb => tb.Value.Id != id).ForEach(tb => tb.Value.Deactivate());
    }

    /// <summary>
    /// Buys a single item by id and lets the store detect the currency type. Each result code is
    /// only logged here.
    /// </summary>
    void OnPurchaseAction(ItemConfigData itemConfigData)
    {
        Debug.Log(itemConfigData.ToLogString());
        StoreManager.BuyItem(itemConfigData.id, CurrencyType.AutoDetect).Done((BuyItemResult result) =>
        {
            switch (result.resultCode)
            {
                case BuyItemResultCode.Success:
                    Debug.Log("Purchase Success [" + itemConfigData.id + "]");
                    break;
                case BuyItemResultCode.Error:
                    Debug.Log("Purchase Error [" + itemConfigData.id + "]");
                    break;
                case BuyItemResultCode.InAppPurchaseFailed:
                    Debug.Log("Purchase InAppPurchaseFailed [" + itemConfigData.id + "]");
                    break;
                case BuyItemResultCode.InsufficientCurrency:
                    Debug.Log("Purchase InsufficientCurrency [" + itemConfigData.id + "]");
                    break;
                case BuyItemResultCode.RestrictionsNotMet:
                    Debug.Log("Purchase RestrictionsNotMet [" + itemConfigData.id + "]");
                    break;
            }
        });
    }

    /// <summary>
    /// Group purchase: remembers the ids of rewarded-video groups so that the ad result can report
    /// them, then hands the group to the shop manager.
    /// </summary>
    void OnPurchaseAction(ItemGroupConfigData itemGroupConfigData)
    {
        Debug.Log("[OnPurchaseAction] Id: " + itemGroupConfigData.id + " group: " + itemGroupConfigData.category);

        if (itemGroupConfigData.category == "Store_Reward_Video_Upgrade" ||
            itemGroupConfigData.category == "Store_Reward_Video")
        {
            _lastRVClicked = itemGroupConfigData.id;
        }

        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        ShopManager.HandlePurchase(itemGroupConfigData);
    }

    public void RefreshTab()
    {
        Debug.Log("Refresh Tab");
        if (CurrentTab != null)
        {
            CurrentTab.Refresh();
        }
    }

    /// <summary>
    /// Unknown ids are ignored. Unlike a tab click, this calls Refresh instead of OnFocusRefresh
    /// and passes the id unchanged as the analytics shop id.
    /// </summary>
    public void SetTab(string tabId)
    {
        if (_tabs.ContainsKey(tabId))
        {
            ActivateTabButton(tabId);
            CurrentTab = _tabs[tabId];
            CurrentTab.Refresh();
            ReportShopToAnalytics(tabId, tabId, "SHOP");
        }
    }

    public bool IsUpgradeAvailableForPurchase()
    {
        bool result = itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT);
        return result;
    }

    /// <summary>
    /// Refreshes every built tab after a model sync. Before InitializeTabs runs the dictionary is
    /// empty, so nothing happens.
    /// </summary>
    private void OnSyncComplete() {
        Debug.Log ("+++ Shop OnSyncComplete refresh all tabs");
        foreach (var tab in _tabs) {
            tab.Value.Refresh ();
            Debug.Log ("+++ Shop OnSyncComplete refresh tab: " + tab.Key);

        }

    }

    void PrintItemGroupsDebug()
    {
    }
}
