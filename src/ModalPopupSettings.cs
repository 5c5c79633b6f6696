/*
 * Runs the settings popup. Awake and Start subscribe to the injected signals, and OnDestroy
 * removes those subscriptions. Opening is driven by the modal-started signal: it plays the in
 * animation, reflects network, social-login and mute state onto the buttons, reapplies the saved
 * mute flags and disables corridor input on the main camera. The close button, the back button and
 * the start of a model sync all share one close path. That path plays the out animation and
 * re-enables corridor input a second later, and the out-animation-finished signal closes the
 * hosting modal view.
 */
using System.Collections;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class ModalPopupSettings : BaseModalView, IBackButtonListener
{
	public Sprite musicOn;
	public Sprite musicOff;
	public Sprite soundOn;
	public Sprite soundOff;
    public Sprite normalBlueButton;
    public Sprite darkBlueButton;
    public Sprite googleIcon;
    public Sprite iosIcon;
    public Image musicButtonIcon;
	public Image soundButtonIcon;
    public Image musicButtonBg;
    public Image soundButtonBg;
    public Button fbButton;
    public GameObject fbCheckmark;
	public Image FacebookImage;
    public Sprite FacebookImageBackground;
    public Sprite FacebookImageBackgroundSelected;
    public GameObject GooglePlayButton;
    public Image gameCentarIcon;
    public Image GameCenterBackgroundImage;
    public Sprite gameCentarBackgroundSelected;
    public Sprite gameCentarBackground;
    public GameObject GooglePlayCheck;
    public GameObject RestorePurchasesButton;
    public GameObject googlePlayPanel;
    public GameObject appleGameCentarNotificationPanel;
    public Text connectLabel;
    public Text versionLabel;

    /// <summary>
    /// Looked up lazily on the first modal-started signal. CloseSetting uses it, so that signal
    /// must have fired before any close.
    /// </summary>
    private Animator animator;

    private bool _purcheseRestored;
    /// <summary>
    /// Overwritten by each main-camera lookup, both on open and after close.
    /// </summary>
    private Camera _mainCamera;


    /// <summary>
    /// Awake and Start add listeners to these signals and services, so they must already be
    /// injected by then.
    /// </summary>
    [Inject]
	public SettingsPopupAnimationInFinished settingsPopupAnimationInFinished { get; set; }

	[Inject]
	public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished { get; set; }

	[Inject]
	public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public NetworkCheck networkCheck { get; set; }

	[Inject]
	public ItemServices itemServices { get; set; }

	[Inject]
	public GeneralServices generalServices { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	[Inject]
	public PromptModalStarted promptModalStarted { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public ModalCreditsAnimationIN modalCreditsAnimationIN { get; set; }

	[Inject]
	public RequestAppShelfSignal requestAppShelfSignal { get; set; }

	[Inject]
	public DailyRewardModalStarted dailyRewardModalStarted { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public RestorePurchaseClicked restorePurchaseClicked { get; set; }

    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

    [Inject]
    public ModelSyncService modelSyncService { get; set; }

    [Inject]
    public ModelSyncStartSignal startModelSyncSignal { get; set; }

    [Inject]
    public ISocialService socialService { get; set; }

    [Inject]
    public ISocialNetworkService socialNetworkService { get; set; }

    [Inject]
    public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

    [Inject]
    public IBillingService billingService { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public SocialSync socialSync { get; set; }

    protected override void Awake()
	{
		base.Awake();
		// Registered in Awake, earlier than the other listeners, so a modal-started dispatch that
		// arrives between Awake and Start is still handled.
		settingsPopupModalStarted.AddListener(OnSettingsPopupModalStarted);

        if(Application.platform == RuntimePlatform.Android)
        {
            RestorePurchasesButton.SetActive(false);
        }
    }

	protected override void Start()
	{
		base.Start();
        // First status pass; opening the popup, regaining focus and resuming repeat it.
        CheckButtonsAndLabelsStatus();

        socialLoginCompletedSignal.AddListener(OnSocialLoginCompletedSignal);

        settingsPopupAnimationInFinished.AddListener(OnSettingsPopupAnimationInFinished);
		settingsPopupAnimationOutFinished.AddListener(OnSettingsPopupAnimationOutFinished);
        modelSyncCompletedSignal.AddListener(ReLoadGameAfterSync);
        startModelSyncSignal.AddListener(OnStartModelSyncSignal);

        billingService.purchasesRestoredSignal.AddListener(OnPurchasesRestoredSignal);

        // The Facebook button's object is deactivated after the first status pass; later passes
        // still update its interactable flag and sprites.
        fbButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Recomputes the Facebook and Play controls from three inputs: the stored
    /// "isSocialNetworkAllowed" flag, connectivity and each service's login state. For example,
    /// with the flag at 1, online, Facebook logged in and Play unauthenticated, the Facebook button
    /// is disabled with the selected sprite and checkmark, and the Play button is enabled with the
    /// plain background.
    /// </summary>
    private void CheckButtonsAndLabelsStatus()
    {
        // GetInt returns 0 for a missing key, so the social buttons stay disabled until the flag
        // has been stored as non-zero.
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
        {
            fbButton.interactable = false;
            FacebookImage.sprite = FacebookImageBackground;
            GooglePlayButton.GetComponent<Button>().interactable = false;
            connectLabel.text = "You are not allowed to connect.";
        }
        else
        {
            // Offline, the Facebook button is disabled whatever the login state.
            if (networkCheck.HasInternetConnection())
            {
                if (generalServices.FacebookIsLogged())
                {
                    fbButton.interactable = false;
                    FacebookImage.sprite = FacebookImageBackgroundSelected;
                    fbCheckmark.SetActive(true);
                }
                else
                {
                    fbButton.interactable = true;
                    fbCheckmark.SetActive(false);
                    FacebookImage.sprite = FacebookImageBackground;
                }
            }
            else
            {
                fbButton.interactable = false;
                FacebookImage.sprite = FacebookImageBackground;
                fbCheckmark.SetActive(false);
            }

        
            gameCentarIcon.sprite = googleIcon;
            if (networkCheck.HasInternetConnection())
            {
                if (socialService.IsAuthenticated)
                {
                    GooglePlayCheck.SetActive(true);
                    GameCenterBackgroundImage.sprite = gameCentarBackgroundSelected;
                    GooglePlayButton.GetComponent<Button>().interactable = false;
                    // ShowGooglePanel re-reads IsAuthenticated, which is true on this branch, so
                    // the panel is shown.
                    ShowGooglePanel();
                }
                else
                {
                    GooglePlayButton.GetComponent<Button>().interactable = true;
                    GameCenterBackgroundImage.sprite = gameCentarBackground;
                }
            }
            else
            {
                // Offline, only interactability changes; the check and background keep whatever an
                // earlier pass set.
                GooglePlayButton.GetComponent<Button>().interactable = false;
            }
        }
    }


	/// <summary>
	/// Removes, one for one, the seven listeners added in Awake and Start. The onAuthenticateEvent
	/// handler is not among them, because OnSocialLoginCompleted detaches it itself.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		settingsPopupAnimationInFinished.RemoveListener(OnSettingsPopupAnimationInFinished);
		settingsPopupAnimationOutFinished.RemoveListener(OnSettingsPopupAnimationOutFinished);
		settingsPopupModalStarted.RemoveListener(OnSettingsPopupModalStarted);
        socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
        modelSyncCompletedSignal.RemoveListener(ReLoadGameAfterSync);
        startModelSyncSignal.RemoveListener(OnStartModelSyncSignal);
        billingService.purchasesRestoredSignal.RemoveListener(OnPurchasesRestoredSignal);
    }


    /// <summary>
    /// Opens the privacy policy page in the external browser.
    /// </summary>
    public void onPolicyButtonClick()
	{
		Application.OpenURL("https://www.tabtale.com/privacy_policy_none_multiview.html");
	}

	public void OnCreditsButtonCliced()
	{
        // Same add-then-dispatch pattern as the prompt and daily reward popups.
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/CreditsPanel", IModalMaskType.Masked), true, true);
		modalCreditsAnimationIN.Dispatch();
	}

	public void OnClickHandlerClose()
	{
		CloseSetting();
	}

	/// <summary>
	/// Plays the tap sound, then branches. When online and not logged in, it shows the prompt popup
	/// and logs analytics if the "FbConnect" inventory item is missing, or logs in directly if the
	/// item is present. When already logged in, or offline, it only disables the button, and
	/// offline it also hides the checkmark. A login result comes back through
	/// socialLoginCompletedSignal.
	/// </summary>
	public void OnClickHandlerFb()
	{
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		if (networkCheck.HasInternetConnection()) 
		{
            if(!generalServices.FacebookIsLogged())
            {
                if (!inventoryStateModel.HasItem("FbConnect"))
                {
                    modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
                    promptModalStarted.Dispatch(true, false);

                    analytics.UIInteractionEvent("Connect to Facebook", "Settings");
                }
                else
                {
                    socialNetworkService.Login();
                }
            }
            else
            {
                fbButton.interactable = false;
            }
		}
		else
		{
			fbButton.interactable = false;
			fbCheckmark.SetActive(false);
		}
	}

	/// <summary>
	/// Offline, a tap does nothing. When already authenticated, it marks the check, shows the panel
	/// and disables the button. Otherwise it starts authentication, and the result arrives in
	/// OnSocialLoginCompleted.
	/// </summary>
	public void OnClickHandlerGooglePlay()
	{
		if (networkCheck.HasInternetConnection()) 
		{
            if (socialService.IsAuthenticated)
            {
                GooglePlayCheck.SetActive(true);
                GameCenterBackgroundImage.sprite = gameCentarBackgroundSelected;
                ShowGooglePanel();
                GooglePlayButton.GetComponent<Button>().interactable = false;
                GameCenterBackgroundImage.sprite = gameCentarBackground;
            }
            else
            {
                // Subscribed before Authenticate so that a result raised synchronously is not
                // missed. Each unauthenticated tap adds one subscription, and each result removes
                // one.
                socialService.onAuthenticateEvent += OnSocialLoginCompleted;
                socialService.Authenticate();
            }
        }
	}

	public void OnClickHandlerLeaderboard()
	{
        socialService.ShowLeaderboard();
    }

	public void OnClickHandlerAchievement()
	{
        socialService.ShowAchievements();
    }

    /// <summary>
    /// Plays the intro movie full screen on black with controls hidden.
    /// </summary>
    public void OnClickReplayButton()
    {
        PlayVideoAgain();
    }

	public void OnClickHandlerDailyReward()
	{
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/DailyRewardPopUp", IModalMaskType.NonMasked), true, true);
		dailyRewardModalStarted.Dispatch();
	}

    /// <summary>
    /// Only dispatches the signal. The restore result comes back through
    /// billingService.purchasesRestoredSignal to OnPurchasesRestoredSignal.
    /// </summary>
    public void OnClickHandlerRestorePurchase()
    {
        Debug.Log("RESTORE PURCHASES OnClickHandlerRestorePurchase");
        DevDebug.LogDralara("+++ ModalPopupSettings OnClickHandlerRestorePurchase");
        restorePurchaseClicked.Dispatch();
    }


    /// <summary>
    /// Close path shared by the close button, the back button and the model-sync start. The
    /// out-animation-finished signal closes the view, while Wait re-enables input after a fixed
    /// second that does not depend on the animation's length.
    /// </summary>
    private void CloseSetting()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        animator.SetTrigger("AnimationOut");
        Job.Make(Wait(1f));
    }

    /// <summary>
    /// Undoes the input disabling done on open. After the delay it takes the first camera in
    /// Camera.allCameras, which lists only enabled cameras, whose tag is "MainCamera". It enables
    /// that camera and restores corridor input only if the camera carries a CorridorController;
    /// otherwise nothing changes.
    /// </summary>
    private IEnumerator Wait(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        Debug.Log("Enable Input");

        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        if (_mainCamera != null) {
            CorridorController rooms = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (rooms != null) {
                _mainCamera.enabled = true;
                rooms.EnableInput();
            }
        }
    }

    /// <summary>
    /// Panel visibility follows IsAuthenticated at the moment of the call.
    /// </summary>
    private void ShowGooglePanel()
    {
        if(socialService.IsAuthenticated)
        {
            googlePlayPanel.SetActive(true);
        }
        else
        {
            googlePlayPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Builds a PlayServices connect request from the social network service's current user fields,
    /// marks it as user-initiated and passes it to socialSync.
    /// </summary>
    private void AskForSync()
    {
        SocialConnectData data = new SocialConnectData();
        data.network = SocialNetwork.PlayServices;
        data.email = socialNetworkService.Email;
        data.photoUrl = socialNetworkService.PhotoUrl;
        data.userName = socialNetworkService.UserName;
        data.userId = socialNetworkService.UserId;
        data.userToken = socialNetworkService.UserToken;
        data.initiatedByUser = true;

        socialSync.ConnectToNetwork(data);
    }

    /// <summary>
    /// A starting model sync closes the popup through the normal close path.
    /// </summary>
    private void OnStartModelSyncSignal()
    {
        CloseSetting();
    }

    private void ReLoadGameAfterSync()
    {
    }

    /// <summary>
    /// Opening sequence: cache the animator on the first call, start the in animation, refresh the
    /// social controls and sound icons, reapply the saved mute flags, set the version label, log
    /// analytics and disable corridor input.
    /// </summary>
    private void OnSettingsPopupModalStarted()
	{

        if (animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }

        animator.SetTrigger("AnimationIn");
        CheckButtonsAndLabelsStatus();


        UpdateSoundButtonVisual();
		UpdateMusicButtonVisual();

        // A stored 1 mutes the layer; any other value, including a missing key read as 0, unmutes
        // it, so the saved flags override the SoundManager's current state.
        if (PlayerPrefs.GetInt("soundMute/Main") == 1)
        {
            soundManager.MuteSoundLayer(SoundLayer.Main);
        }
        else
        {
            soundManager.UnMuteSoundLayer(SoundLayer.Main);
        }

        if (PlayerPrefs.GetInt("soundMute/Music") == 1)
        {
            soundManager.MuteSoundLayer(SoundLayer.Music);
        }
        else
        {
            soundManager.UnMuteSoundLayer(SoundLayer.Music);
        }
        // For example, an application version of "1.2" shows as "v1.2".
        versionLabel.text = "v" + Application.version;

        analytics.OptionsEnteredEvent("Enter", "Settings");

        // If there is no tagged camera or it has no CorridorController, input is left unchanged.
        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        if (_mainCamera != null) {
            CorridorController rooms = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (rooms != null) {
                rooms.DisableInput();
            }
        }
    }

    private void OnSettingsPopupAnimationInFinished()
	{
	}

	/// <summary>
	/// GetComponent needs the AppModalView on this same GameObject.
	/// </summary>
	private void OnSettingsPopupAnimationOutFinished()
	{
		GetComponent<AppModalView>().Close();
	}

    /// <summary>
    /// Refreshes the controls when focus returns, for example after login UI or a network change
    /// outside the app.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            CheckButtonsAndLabelsStatus();
        }
    }

    /// <summary>
    /// Same refresh when the app resumes from pause.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            CheckButtonsAndLabelsStatus();
        }
    }

    /// <summary>
    /// Receives the result of the Authenticate call started by a Play tap. On success it marks the
    /// check, selects the background, disables the button and shows the panel. On failure it resets
    /// them and re-enables the button so the user can try again. In both cases it detaches itself,
    /// so each subscription handles one result.
    /// </summary>
    public void OnSocialLoginCompleted(bool success)
    {
        DevDebug.LogDralara("+++ ModalPopupSettings OnSocialLoginCompleted " + success);
        if (success == true)
        {
            GooglePlayCheck.SetActive(true);
            GameCenterBackgroundImage.sprite = gameCentarBackgroundSelected;
            GooglePlayButton.GetComponent<Button>().interactable = false;
            ShowGooglePanel();
        }
        else
        {
            GooglePlayCheck.SetActive(false);
            GameCenterBackgroundImage.sprite = gameCentarBackground;
            GooglePlayButton.GetComponent<Button>().interactable = true;
        }

        socialService.onAuthenticateEvent -= OnSocialLoginCompleted;
    }

    


    //////
    // Buttons and Labels
    //////

    public void OnSoundToggleButton() {

		// Flips the mute state of the Main layer as read from the SoundManager, and stores 1 for
		// muted or 0 for unmuted under "soundMute/Main", which opening the popup reads back.
		if(soundManager.IsLayerMuted(SoundLayer.Main))
		{
			PlayerPrefs.SetInt("soundMute/Main", 0);
			soundManager.UnMuteSoundLayer(SoundLayer.Main);
		}
		else
		{
			PlayerPrefs.SetInt("soundMute/Main", 1);
			soundManager.MuteSoundLayer(SoundLayer.Main);
		}

		// Writes the preference to disk now rather than at quit.
		PlayerPrefs.Save();
		UpdateSoundButtonVisual();
	}

	/// <summary>
	/// Mirrors the sound toggle for the Music layer and the "soundMute/Music" key.
	/// </summary>
	public void OnMusicToggleButton() {
		if(soundManager.IsLayerMuted(SoundLayer.Music))
		{
			PlayerPrefs.SetInt("soundMute/Music", 0);
			soundManager.UnMuteSoundLayer(SoundLayer.Music);
		}
		else
		{
			PlayerPrefs.SetInt("soundMute/Music", 1);
			soundManager.MuteSoundLayer(SoundLayer.Music);
		}

		PlayerPrefs.Save();
		UpdateMusicButtonVisual();
	}

	public void UpdateSoundButtonVisual()
	{
		if(soundManager.IsLayerMuted(SoundLayer.Main))
		{
			soundButtonIcon.sprite = soundOff;
		}
		else
		{
			soundButtonIcon.sprite = soundOn;
		}
	}

	/// <summary>
	/// Unlike the sound button, the music button also switches its background: dark when muted,
	/// normal when not.
	/// </summary>
	public void UpdateMusicButtonVisual()
	{
		if(soundManager.IsLayerMuted(SoundLayer.Music))
		{
            musicButtonBg.sprite = darkBlueButton;
            musicButtonIcon.sprite = musicOff;
		}
		else
		{
            musicButtonBg.sprite = normalBlueButton;
            musicButtonIcon.sprite = musicOn;
		}
	}

	private void PlayVideoAgain()
	{
		Handheld.PlayFullScreenMovie("IntroVideo/storyboardgarfild.mp4", Color.black, FullScreenMovieControlMode.Hidden);
	}

    /// <summary>
    /// Only success updates the Facebook checkmark and sprite; a failure leaves the UI as it is.
    /// The listener is removed after the first success, which makes the later removal in OnDestroy
    /// a no-op.
    /// </summary>
    private void OnSocialLoginCompletedSignal(bool status, string msg)
    {
        Debug.Log("OnSocialCompleteSignal");
        if(status)
        {
            fbCheckmark.SetActive(true);
            FacebookImage.sprite = FacebookImageBackgroundSelected;
            socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
        }
    }

    /// <summary>
    /// For the character selection and shop, if the HUD button is unlocked or any item is buyable
    /// with soft currency, the first-open tutorial is marked as shown when it is not already. The
    /// corridor doors are then refreshed whatever the outcome.
    /// </summary>
    private void OnPurchasesRestoredSignal(bool done)
    {
        DevDebug.LogDralara("+++ ModalPopupSettings OnPurchasesRestoredSignal");
        if (mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString()) || itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT))
        {
            if (!mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
            {
                mapStateModel.SetTutorialFirstOpenCharacterSelectionShown();
            }
        }
        if (mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.SHOP.ToString()) || itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT))
        {
            if (!mapStateModel.IsTutorialFirstPowerupUpgradeShown())
            {
                mapStateModel.SetTutorialFirstPowerupUpgradeShown();
            }
        }

        generalServices.RefreshCorridorDoors();
    }

    private IEnumerator DisableRestorePurchaseButtonAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
    }


    #region IBackButtonListener implementation

    public void SubscribeToBackButtonEvent()
	{
	}

	public void UnSubscribeFromBackButtonEvent()
	{
	}

	/// <summary>
	/// Back press closes the popup like the close button, and returning true reports the press as
	/// handled.
	/// </summary>
	public bool HandleBackButtonPress()
	{
		CloseSetting();
		return true;
	}

	#endregion
}
