/*
 * Runs the map/corridor HUD: it prepares the popup pool, unlocks HUD buttons from level progress,
 * and shows or hides buttons and their call-to-action marks from MapStateModel. Almost every popup
 * follows one rule: opening it hides UIRoot, and its close signal or close event shows UIRoot
 * again. Masked popups opened here share one flow: create a handle in _appModalHandle, append it
 * to _allAppModaleHandle, subscribe its events, then pass it to modalityManager. OnModalOpening
 * then records the view in LevelLoader.Loader.ActiveModals, and OnModalCloseComplete removes it.
 * Signals subscribed in Awake or Start are removed in OnDestroy; the scene-loading and
 * debug-option handlers are tied to OnEnable/OnDisable.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using System.Collections.Generic;
using System.Collections;

public class UIMap : GameView
{
	/// <summary>
	/// Inspector-set link from a HUD enum value to its button; when hasParent is true the button's
	/// parent object is toggled instead of the button, and CallToActionMark is always looked up
	/// under that parent.
	/// </summary>
	[System.Serializable]
	public class UIMapButtonPair
	{
		public UIMapButtons enumValue;
		public Button button;
		public bool hasParent;
	}
	
	/// <summary>
	/// Member names become string keys through ToString for MapStateModel's unlocked-button checks,
	/// so renaming a member changes the stored key.
	/// </summary>
	public enum UIMapButtons
	{
		SHOP,
		CHARACTER_SELECTION,
		YEARBOOK,
		ENERGY,
		EVENT,
		MESSAGE,
		DAILY_VIDEO,
		HOME_GO_TO_CORRIDOR
	}
	
	/// <summary>
	/// Container for the whole HUD; hidden while a popup is open, and its direct children other
	/// than "TutorialMap" are hidden during corridor tutorials.
	/// </summary>
	public GameObject UIRoot;
	
	public Button LeftCorridorArrowButton;
	public Button RightCorridorArrowButton;
	
	public Image meButtonIcone;
	/// <summary>
	/// Icon choice: TOM as selectedCheater gives tom; any other value gives tammy.
	/// </summary>
	public Sprite tom, tammy;
	
	[Inject]
	public ObjectPool ObjectPool { get; set; }
	
	[Inject]
	public SoundManager SoundManager { get; set; }
	
	[Inject]
	public IGUIManager GuiManager { get; set; }
	
	[Inject]
	public NetworkCheck networkCheck { get; set; }
	
	[Inject]
	public MapStateModel MapStateModel { get; set; }
	
	[Inject]
	public IBillingService billingService { get; set; }
	
	[Inject]
	public QuitAppModalOpen quitAppModalOpen { get; set; }
	
	[Inject]
	public IModalityManager modalityManager { get; set; }
	
	[Inject]
	public ShopModalStarted ShopModalStarted { get; set; }
	
	[Inject]
	public QuitAppModalStarted quitAppModalStarted { get; set; }
	
	[Inject]
	public EnergySystemService EnergySystemService { get; set; }
	
	[Inject]
	public ModalYearBookStarted ModalYearBookStarted { get; set; }
	
	[Inject]
	public FinishTutorialMapStep FinishTutorialMapStep { get; set; }
	
	[Inject]
	public RestorePurchaseClicked restorePurchaseClicked { get; set; }
	
	[Inject]
	public SettingsPopupModalStarted SettingsPopupModalStarted { get; set; }
	
	[Inject]
	public MessagesPopupModalStarted MessagesPopupModalStarted { get; set; }
	
	[Inject]
	public StartScenesSequenceLoading StartScenesSequenceLoading { get; set; }
	
	[Inject]
	public UnlockDoorModalPopupStarted UnlockDoorModalPopupStarted { get; set; }
	
	[Inject]
	public RestoringPurchasesCloseModal restoringPurchasesCloseModal { get; set; }
	
	[Inject]
	public LeftCorridorArrowButtonClick LeftCorridorArrowButtonClick { get; set; }
	
	[Inject]
	public RightCorridorArrowButtonClick RightCorridorArrowButtonClick { get; set; }

	[Inject]
	public CharacterSelectionModalStarted CharacterSelectionModalStarted { get; set; }
	
	[Inject]
	public LeftCorridorArrowButtonChanged LeftCorridorArrowButtonChanged { get; set; }
	
	[Inject]
	public RightCorridorArrowButtonChanged RightCorridorArrowButtonChanged { get; set; }
	
	[Inject]
	public UnlockDoorModalPopupAnimOutFinished UnlockDoorModalPopupAnimOutFinished { get; set; }
	
	[Inject]
	public CheckNextDoorTutorialInCorridorStart CheckNextDoorTutorialInCorridorStart { get; set; }
	
	[Inject]
	public LastAdditiveSceneLoaded LastAdditiveSceneLoaded { get; set; }
	
	[Inject]
	public TutorialClickOnFirstDoorInCorridorStart TutorialClickOnFirstDoorInCorridorStart { get; set; }
	
	[Inject]
	public ProgressStateModel progressStateModel { get; set; }

	[Inject]
	public ShopClosedSignal ShopClosedSignal { get; set; }

	[Inject]
	public CatalogClosedSignal CatalogClosedSignal { get; set; }

	[Inject]
	public CharacterSelectionClosedSignal CharacterSelectionClosedSignal { get; set; }

	[Inject]
	public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished { get; set; }

	[Inject]
	public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }

	[Inject]
	public ItemServices itemServices { get; set; }

	[Inject]
	public CurrencyStateChanged currencyStateChanged { get; set; }

	[Inject]
	public UpdateCharacterIcon UpdateCharacterIcon { get; set; }

	[Inject]
	public RefreshHudButtons RefreshHudButtons { get; set; }

	public List<UIMapButtonPair> hudButtons;
	/// <summary>
	/// Each masked handle opened here is appended; the close handler detaches events from the last
	/// entry.
	/// </summary>
	private List<AppModalHandle> _allAppModaleHandle;
	/// <summary>
	/// Most recently created handle; OnModalOpening reads its view, so it must be assigned before
	/// the handle reaches modalityManager.
	/// </summary>
	private AppModalHandle _appModalHandle;
	private AppModalView _appModalView;

	private TutorialMapUI _tutorialMapUI;

	private Transform _callToActionMark;	
	
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened map view.
	/// </summary>
	public static UIMap Map;
	
	protected override void Awake()
	{
		base.Awake();
		Map = this;
		// The existing list is emptied and then replaced, so modal views recorded earlier are not
		// carried over.
		LevelLoader.Loader.ActiveModals.Clear();
		LevelLoader.Loader.ActiveModals = new List<AppModalView>();
		
		_allAppModaleHandle = new List<AppModalHandle>();
		
		// These subscriptions are made in Awake, not Start, so they stay attached while the object
		// is disabled; OnDestroy removes them.
		UnlockDoorModalPopupStarted.AddListener(OnUnlockDoorModalPopupStarted);
		UnlockDoorModalPopupAnimOutFinished.AddListener(OnUnlockDoorModalPopupAnimOutFinished);

		currencyStateChanged.AddListener(OnCurrencyStateChanged);
		UpdateCharacterIcon.AddListener(UpdateIcon);
	}
	
	/// <summary>
	/// Waits 0.1 s, then replays the debug options that are already on through OnCheatToggle with
	/// the same names a change event would send.
	/// </summary>
	IEnumerator UnlockCheats()
	{
		yield return new WaitForSeconds(0.1f);

		if (SROptions.Current.IsShopCheatUsed) {
			OnCheatToggle(this,"Unlock Shop");
		}
		if (SROptions.Current.IsCostumesCheatUsed) {
			OnCheatToggle(this,"Unlock Costumes");
		}
	}
	    
	protected override void Start()
	{
		base.Start();
		Job.Make(UnlockCheats());

		SoundManager.StopSoundLayer(SoundLayer.Music);
		
		CheckRestorePurchases();

		// Level-only popups leave the pool, and each map popup gets one pooled instance only if
		// none exists, so later visits add no duplicates.
		foreach (string modalityObject in GameDefinitions.modalityPopupsForPoolLevel)
		{
			ObjectPool.RemoveFromPool(modalityObject);
		}
		
		foreach (string modalityObject in GameDefinitions.modalityPopupsForPoolMap)
		{
			if(!ObjectPool.IsInPool(modalityObject))
			{
				ObjectPool.AddToPool(modalityObject, 1);
			}
		}
		
		// Unlocks from progress. For example, max level 5 with pin 4 animated unlocks YEARBOOK,
		// but max level 4 does not, because that test is a strict > 4 while the shop and character
		// tests use >=.
		if (progressStateModel.GetMaxLevel() >= GameDefinitions.MapShopTutorialLevelIndex && MapStateModel.IsFinishedPinAnimation(GameDefinitions.MapShopTutorialLevelIndex) && !MapStateModel.HudButtonIsUnlocked(UIMapButtons.SHOP.ToString()))
		{
			MapStateModel.AddToUnlockedHudButtons(UIMapButtons.SHOP.ToString());
		}

		if (progressStateModel.GetMaxLevel() > 4 && MapStateModel.IsFinishedPinAnimation(4) && !MapStateModel.HudButtonIsUnlocked(UIMapButtons.YEARBOOK.ToString()))
		{
			MapStateModel.AddToUnlockedHudButtons(UIMapButtons.YEARBOOK.ToString());
		}

		if (progressStateModel.GetMaxLevel() >= GameDefinitions.MapCharSelTutorialLevelIndex && MapStateModel.IsFinishedPinAnimation(GameDefinitions.MapCharSelTutorialLevelIndex) && !MapStateModel.HudButtonIsUnlocked(UIMapButtons.CHARACTER_SELECTION.ToString()))
		{
			MapStateModel.AddToUnlockedHudButtons(UIMapButtons.CHARACTER_SELECTION.ToString());
		}

		RefreshHudButtons.AddListener(CheckHUDButtons);

		LeftCorridorArrowButtonChanged.AddListener(OnLeftCorridorArrowButtonChanged);
		RightCorridorArrowButtonChanged.AddListener(OnRightCorridorArrowButtonChanged);
		CheckNextDoorTutorialInCorridorStart.AddListener(OnCheckNextDoorTutorialInCorridorStart);
		TutorialClickOnFirstDoorInCorridorStart.AddListener(OnTutorialClickOnFirstDoorInCorridorStart);
		LastAdditiveSceneLoaded.AddListener(OnLastAdditiveSceneLoaded);
		
		restorePurchaseClicked.AddListener(RestorePurchase);
		quitAppModalOpen.AddListener(OnOpenQuitAppPopup);
		
		ModalYearBookStarted.AddListener(OnModalYearBookStarted);
		ShopModalStarted.AddListener(OnShopModalStarted);
		CharacterSelectionModalStarted.AddListener (OnCharacterSelectionModalStarted);

		ShopClosedSignal.AddListener (OnShopClosedSignal);
		CatalogClosedSignal.AddListener (OnCatalogClosedSignal);
		CharacterSelectionClosedSignal.AddListener (OnCharacterSelectionClosedSignal);

		settingsPopupAnimationOutFinished.AddListener (OnSettingsPopupAnimationOutFinished);
		settingsPopupModalStarted.AddListener (OnSettingsPopupModalStarted);

		// Cached here; OnCheatToggle still searches the scene for its own TutorialMapUI.
		if(_tutorialMapUI == null)
		{
			_tutorialMapUI = gameObject.GetComponent<TutorialMapUI>();
		}

		// During the corridor tutorial stage (go-to-corridor shown, check-next-door not yet
		// shown), only TutorialMap stays visible and the button check is skipped.
		if (MapStateModel.IsTutorialGoToCorridorShown() && !MapStateModel.IsTutorialCheckNextDoorInCorridorShown())
		{
			SetVisibilityForUIExceptTutorial(false);
		}
		else
		{
			CheckHUDButtons();
		}

		meButtonIcone.sprite = GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TOM ? tammy : tom;

	}

	/// <summary>
	/// Same sprite rule as at the end of Start, run again when the character changes.
	/// </summary>
	void UpdateIcon() {
		meButtonIcone.sprite = GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TOM ? tammy : tom;
	}

	/// <summary>
	/// These two subscriptions live only while the object is enabled, unlike those made in Awake
	/// and Start.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		StartScenesSequenceLoading.AddListener(OnStartScenesSequenceLoading);
		
		SROptions.Current.PropertyChanged += OnCheatToggle;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		StartScenesSequenceLoading.RemoveListener(OnStartScenesSequenceLoading);
		
		SROptions.Current.PropertyChanged -= OnCheatToggle;
	}

	/// <summary>
	/// Matches by substring: a name with "Shop" toggles the shop button, otherwise "Costumes"
	/// toggles the me button. The value comes from the current option, not from the event, so a
	/// replayed call and a real change act the same.
	/// </summary>
	void OnCheatToggle(object sender, string propertyName)
	{
		Debug.Log("Cheat: "+propertyName);
		if(propertyName.Contains("Shop"))
		{
			GameObject _shopButton = UnityEngine.Object.FindObjectOfType<TutorialMapUI>().ShopButton;
			if(_shopButton != null)
			{
				_shopButton.SetActive(SROptions.Current.IsShopCheatUsed);
			}
		}
		else if(propertyName.Contains("Costumes"))
		{
			GameObject _meButton = UnityEngine.Object.FindObjectOfType<TutorialMapUI>().MeButton;
			if(_meButton != null)
			{
				_meButton.SetActive(SROptions.Current.IsCostumesCheatUsed);
			}
		}
	}
	
	/// <summary>
	/// Removes the listeners added in Awake and Start.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		RefreshHudButtons.RemoveListener(CheckHUDButtons);

		UnlockDoorModalPopupStarted.RemoveListener(OnUnlockDoorModalPopupStarted);
		UnlockDoorModalPopupAnimOutFinished.RemoveListener(OnUnlockDoorModalPopupAnimOutFinished);
		CheckNextDoorTutorialInCorridorStart.RemoveListener(OnCheckNextDoorTutorialInCorridorStart);
		TutorialClickOnFirstDoorInCorridorStart.RemoveListener(OnTutorialClickOnFirstDoorInCorridorStart);
		LastAdditiveSceneLoaded.RemoveListener(OnLastAdditiveSceneLoaded);

		restorePurchaseClicked.RemoveListener(RestorePurchase);
		quitAppModalOpen.RemoveListener(OnOpenQuitAppPopup);
		
		ModalYearBookStarted.RemoveListener(OnModalYearBookStarted);
		ShopModalStarted.RemoveListener(OnShopModalStarted);
		CharacterSelectionModalStarted.RemoveListener(OnCharacterSelectionModalStarted);

		ShopClosedSignal.RemoveListener(OnShopClosedSignal);
		CatalogClosedSignal.RemoveListener(OnCatalogClosedSignal);
		CharacterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);
		
		settingsPopupAnimationOutFinished.RemoveListener(OnSettingsPopupAnimationOutFinished);
		settingsPopupModalStarted.RemoveListener(OnSettingsPopupModalStarted);

		currencyStateChanged.RemoveListener(OnCurrencyStateChanged);
		UpdateCharacterIcon.RemoveListener (UpdateIcon);
	}

	/// <summary>
	/// The handle is stored in _appModalHandle first, because SubscribeOnModalEvents subscribes
	/// that field; events are hooked before the handle is given to modalityManager.
	/// </summary>
	public void OnClickHandlerMessage()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main);

		_appModalHandle = new AppModalHandle("Prefabs/Popup/Map/MessagePopup", IModalMaskType.Masked);
		_allAppModaleHandle.Add(_appModalHandle);
		SubscribeOnModalEvents();
		modalityManager.Add(_appModalHandle);

		MessagesPopupModalStarted.Dispatch();
	}

	public void OnClickHandlerSettings()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main);
		
		_appModalHandle = new AppModalHandle("Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked);
		_allAppModaleHandle.Add(_appModalHandle);
		SubscribeOnModalEvents();
		modalityManager.Add(_appModalHandle);

		SettingsPopupModalStarted.Dispatch();
		
	}

	public void OnClickHandlerEvents()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main);
	}

	public void OnClickHandlerGarfield()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main);
		OpenCharacterSelection();
	}
	
	public void OnClickHandlerYearBook()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main);
		OpenYearBook();
	}
	
	public void OnClickHandlerShop()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main);
		// Source label set before the shop opens.
		ModalPopupShop.ShopOpenedFrom = "CORRIDOR";
		OpenShop();
	}
	
	public void OnClickHandlerDebugMaxHearts()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main);
		// Debug helper that fills energy to EnergySystemService.MaxEnergy.
		EnergySystemService.ChargeEnergy(EnergySystemService.MaxEnergy);
	}
	
	public void OnClickHandlerDebugSpendHeart()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main);
		EnergySystemService.ConsumeEnergy();
	}

	/// <summary>
	/// The arrows only dispatch; their visibility comes back through the Changed signals handled
	/// below.
	/// </summary>
	public void OnClickHandlerLeftCorridorArrow()
	{
		LeftCorridorArrowButtonClick.Dispatch();
	}

	public void OnClickHandlerRightCorridorArrow()
	{
		RightCorridorArrowButtonClick.Dispatch();
	}

	/// <summary>
	/// Pushes a non-masked placeholder modal, then shows the "Shop" window. This modal is not
	/// tracked in _allAppModaleHandle, so UIRoot returns through ShopClosedSignal instead of
	/// OnModalCloseComplete.
	/// </summary>
	void OpenShop(string insufficientCurrencyType = "")
	{
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/Empty", IModalMaskType.NonMasked));
		ShopWindow.StoreEnteredSource = "CORRIDOR";
		GuiManager.ShowWindow ("Shop");
	}

	/// <summary>
	/// Same pattern as OpenShop, with the "Catalog" window; UIRoot returns through
	/// CatalogClosedSignal.
	/// </summary>
	void OpenYearBook()
	{
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/EmptyCatalog", IModalMaskType.NonMasked));
		GuiManager.ShowWindow ("Catalog");
	}

	void OpenCharacterSelection()
	{
		_appModalHandle = new AppModalHandle("Prefabs/Popup/Map/CharacterSelectionPopup", IModalMaskType.Masked);
		_allAppModaleHandle.Add(_appModalHandle);
		SubscribeOnModalEvents();
		modalityManager.Add(_appModalHandle);

		CharacterSelectionModalStarted.Dispatch();
	}

	/// <summary>
	/// Visibility and interactability are set separately, so an arrow can show while it is
	/// disabled; a missing arrow reference is ignored.
	/// </summary>
	public void OnLeftCorridorArrowButtonChanged(bool visibility, bool interactable)
	{
		if(LeftCorridorArrowButton != null)
		{
			LeftCorridorArrowButton.gameObject.SetActive(visibility);
			LeftCorridorArrowButton.interactable = interactable;
		}
	}

	public void OnRightCorridorArrowButtonChanged(bool visibility, bool interactable)
	{
		if(RightCorridorArrowButton != null)
		{
			RightCorridorArrowButton.gameObject.SetActive(visibility);
			RightCorridorArrowButton.interactable = interactable;
		}
	}
	
	void OnStartScenesSequenceLoading()
	{
		UIRoot.SetActive(false);
	}
	
	/// <summary>
	/// In the corridor tutorial stage the tutorial pointers fade out first; UIRoot stays hidden
	/// until the popup's out animation finishes.
	/// </summary>
	void OnUnlockDoorModalPopupStarted(ItemConfigData currentDoorConfigData, ItemConfigData lastUnlockedDoorConfigData)
	{
		if (MapStateModel.IsTutorialGoToCorridorShown() && !MapStateModel.IsTutorialCheckNextDoorInCorridorShown())
		{
			_tutorialMapUI.FadeOutTutorialPointers();
		}
		
		UIRoot.SetActive(false);
	}
	
	void OnUnlockDoorModalPopupAnimOutFinished()
	{
		UIRoot.SetActive(true);
	}

	void SubscribeOnModalEvents()
	{
		if(_appModalHandle != null)
		{
			_appModalHandle.OpenHandlerEvent += OnModalOpening;
			_appModalHandle.CloseHandlerEvent += OnModalCloseComplete;
		}
	}

	/// <summary>
	/// Reads _appModalHandle, so it assumes the modal that is opening is the most recently created
	/// one. A null view is not recorded, but the HUD is still hidden.
	/// </summary>
	void OnModalOpening()
	{
		_appModalView = _appModalHandle.AppModalView;
		if (_appModalView != null)
		{
			LevelLoader.Loader.LastOpenedModal = _appModalView;
			LevelLoader.Loader.ActiveModals.Add(_appModalView);
		}
		UIRoot.SetActive(false);
	}

	/// <summary>
	/// Restores the HUD, drops LastOpenedModal from ActiveModals, and detaches both handlers from
	/// the last handle in the list. Each empty-list case logs an error instead of throwing.
	/// </summary>
	void OnModalCloseComplete()
	{
		UIRoot.SetActive(true);

		if(_allAppModaleHandle.Count > 0)
		{
			if (LevelLoader.Loader.ActiveModals.Count > 0)
			{
				LevelLoader.Loader.ActiveModals.Remove(LevelLoader.Loader.LastOpenedModal);
			}
			else
			{
				Debug.LogError("You tried to remove element from empty LevelLoader.Loader.ActiveModals list!");
			}
			_allAppModaleHandle[_allAppModaleHandle.Count - 1].OpenHandlerEvent -= OnModalOpening;
			_allAppModaleHandle[_allAppModaleHandle.Count - 1].CloseHandlerEvent -= OnModalCloseComplete;
		}
		else
		{
			Debug.LogError("You tried to unsubscribe listener for last element of empty _allAppModaleHandle list!");
		}
	}

	/// <summary>
	/// Shows each button, or its parent, by unlocked state. For an unlocked shop or character
	/// button, its mark shows whether any item can be bought with soft currency in that place.
	/// </summary>
	void CheckHUDButtons()
	{
		Debug.Log("Check HUD Buttons");

		for (int i = 0; i < hudButtons.Count; i++)
		{
			if(hudButtons[i].hasParent)
			{
				hudButtons[i].button.transform.parent.gameObject.SetActive(MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
			}
			else
			{
				hudButtons[i].button.transform.gameObject.SetActive(MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
			}

			if(hudButtons[i].enumValue == UIMapButtons.SHOP && MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
			{
				_callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");

				if(_callToActionMark != null)
				{
					_callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy( ItemServices.CheckAvailabilityIn.SHOP ,Currency.SOFT));
				}
			}

			if(hudButtons[i].enumValue == UIMapButtons.CHARACTER_SELECTION && MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
			{
				_callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");

				if(_callToActionMark != null)
				{
					_callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy( ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION ,Currency.SOFT));
				}
			}

		}

		// A second shop pass sets the mark from GuiManager.IsUpgradeAvailableForPurchase. It runs
		// whether or not the shop is unlocked, and its result is the mark's final state.
		UIMapButtonPair uiMapButtonPair = hudButtons.Where (b => b.enumValue == UIMapButtons.SHOP).FirstOrDefault ();

		if (uiMapButtonPair != null) {
			Debug.Log ("Shop button found in hud buttons");
			Transform callToActionMark = uiMapButtonPair.button.transform.parent.Find("CallToActionMark");
			if(callToActionMark != null)
			{
				Debug.Log ("Shop action mark found");
				callToActionMark.gameObject.SetActive(GuiManager.IsUpgradeAvailableForPurchase ());
			} 
			else {
				Debug.Log ("Couldn't find shop action mark");
			}
		}
		else {
			Debug.Log ("Couldn't find shop button in hud buttons");
		}

		// Replayed last so active debug options override the unlocked state set above.
		if (SROptions.Current.IsShopCheatUsed) {
			OnCheatToggle (this, "Unlock Shop");
		}
		if (SROptions.Current.IsCostumesCheatUsed) {
			OnCheatToggle (this, "Unlock Costumes");
		}
	}

	/// <summary>
	/// Only direct children of UIRoot are touched, and "TutorialMap" is skipped by exact name.
	/// </summary>
	void SetVisibilityForUIExceptTutorial(bool visibility)
	{
		
		for (int i = 0; i < UIRoot.transform.childCount; i++)
		{
			if(UIRoot.transform.GetChild(i).gameObject.name != "TutorialMap")
			{
				UIRoot.transform.GetChild(i).gameObject.SetActive(visibility);
			}
		}
	}
	
	void OnLastAdditiveSceneLoaded()
	{
		// Both arrows hide during the corridor tutorial stage or until the click-on-first-door
		// tutorial has been shown.
		if ((MapStateModel.IsTutorialGoToCorridorShown() && !MapStateModel.IsTutorialCheckNextDoorInCorridorShown()) || !MapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
		{
			LeftCorridorArrowButton.gameObject.SetActive(false);
			RightCorridorArrowButton.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Hides all HUD except TutorialMap before starting this tutorial step; the same applies to the
	/// first-door step below.
	/// </summary>
	void OnCheckNextDoorTutorialInCorridorStart()
	{
		SetVisibilityForUIExceptTutorial(false);
		
		_tutorialMapUI.StartTutorialCheckNextDoorInCorridor();
	}
	
	void OnTutorialClickOnFirstDoorInCorridorStart()
	{
		SetVisibilityForUIExceptTutorial(false);
		
		_tutorialMapUI.StartTutorialClickOnFirstDoorInCorridor();
	}
	
	/// <summary>
	/// Only when online: opens the restoring popup, listens for completion, then starts the
	/// restore. The listener removes itself from restorePurchaseClicked in every case, so this
	/// instance ignores later clicks.
	/// </summary>
	public void RestorePurchase()
	{
		DevDebug.LogDralara("+++ UIMap RestorePurchase");

		if(networkCheck.HasInternetConnection())
		{
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);
			
			billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);

			billingService.RestorePurchases();
		}

		restorePurchaseClicked.RemoveListener(RestorePurchase);
	}

	/// <summary>
	/// Runs only on Android, only when online, and only while the PurchasesRestored preference is
	/// still 0.
	/// </summary>
	void CheckRestorePurchases()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			DevDebug.LogDralara("+++ UIMap Try CheckRestorePurchases for Android PurchasesRestored = " + PlayerPrefs.GetInt( "PurchasesRestored", 0));
			if ( networkCheck.HasInternetConnection() && PlayerPrefs.GetInt( "PurchasesRestored", 0) == 0)
			{
				billingService.RestorePurchases();
				DevDebug.LogDralara("+++ UIMap CheckRestorePurchases RestorePurchases and susc on RestorePurchaseComplete ");
				billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
			}
		}
	}

	/// <summary>
	/// Sets PurchasesRestored to 1 whatever done holds, so the automatic restore does not repeat.
	/// It also asks the restoring popup to close and detaches itself from the billing signal.
	/// </summary>
	public void RestorePurchaseComplete(bool done)
	{
		DevDebug.LogDralara("+++ UIMap RestorePurchaseComplete");
		ModalPopupShop.refreshAfterPurchasesRestored = true;
		PlayerPrefs.SetInt("PurchasesRestored", 1);
		restoringPurchasesCloseModal.Dispatch();
		billingService.purchasesRestoredSignal.RemoveListener(RestorePurchaseComplete);
	}

	/// <summary>
	/// A currency change can change what is affordable, so the call-to-action marks are recomputed.
	/// </summary>
	void OnCurrencyStateChanged()
	{
		CheckHUDButtons();
	}
	
	void OnOpenQuitAppPopup()
	{
		OpenQuitAppDialog();
	}
	                
	void OpenQuitAppDialog()
	{
		// Opens the quit dialog only when no modal is present, so it never stacks on another
		// popup.
		if (!modalityManager.IsModalPresent)
		{
			_appModalHandle = new AppModalHandle("Prefabs/Popup/Map/QuitAppPopup", IModalMaskType.Masked);
			_allAppModaleHandle.Add(_appModalHandle);
			SubscribeOnModalEvents();
			modalityManager.Add(_appModalHandle);

			quitAppModalStarted.Dispatch();
		}
	}

	/// <summary>
	/// The handlers below hide UIRoot when the shop, yearbook, character selection or settings
	/// popup starts, and show it again on the matching close or out-animation signal.
	/// </summary>
	void OnShopModalStarted(ModalPopupShop.ShopTabs forcedTab, string insufficientCurrencyType)
	{
		UIRoot.SetActive(false);
	}

	void OnModalYearBookStarted()
	{
		UIRoot.SetActive(false);
	}

	void OnCharacterSelectionModalStarted()
	{
		UIRoot.SetActive(false);
	}
	
	void OnShopClosedSignal()
	{
		UIRoot.SetActive(true);
	}

	void OnCatalogClosedSignal()
	{
		UIRoot.SetActive(true);
	}

	void OnCharacterSelectionClosedSignal()
	{
		UIRoot.SetActive(true);
	}

	void OnSettingsPopupModalStarted()
	{
		UIRoot.SetActive(false);
	}

	void OnSettingsPopupAnimationOutFinished()
	{
		UIRoot.SetActive(true);
	}
	
}
