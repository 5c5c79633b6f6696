/*
 * A settings popup. It toggles the main sound and music layers and mirrors their mute state in
 * button sprites. It also manages Facebook and Google Play sign-in buttons and opens the credits,
 * leaderboards and achievements. OnInit syncs all button graphics once. The restore-purchases
 * signal is listened to only while the component is enabled, and it refreshes the corridor doors.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class SettingsWindow : BaseWindow
{
	#region PUBLIC

	public Sprite SoundOnSprite;
	public Sprite SoundOffSprite;
	public Sprite MusicOnSprite;
	public Sprite MusicOffSprite;
	public Sprite DefaultBlueButtonSprite;
	public Sprite DarkBlueButtonSprite;
	public Sprite GooglePlayCenterSprite;
	public Sprite AppleGameCenterSprite;

	/// SOUND,MUSIC

	public Image MusicButtonIcon;
	public Image MusicButtonBackground;
	public Image SoundButtonIcon;
	public Image SoundButtonBackground;

	public Text ConnectLabel;

	public Text VersionLabel;

	/// SOCIAL CONNECT

	public Button FbButton;
	public GameObject FbCheckmark;
	public Button GooglePlayButton;
	public GameObject GooglePlayCheckmark;

	/// CENTER

	public GameObject AppleGameCenter;
	public GameObject GooglePlayCenter;
	public Image CenterIconHolder;

	#endregion

	#region Injected

	[Inject]
	public SoundManager SoundManager { get; set; }

	[Inject]
	public IModalityManager ModalityManager { get; set; }

	[Inject]
	public ModalCreditsAnimationIN ModalCreditsAnimationIn { get; set; }

	[Inject]
	public RestorePurchaseClicked RestorePurchaseClicked { get; set; }

	[Inject]
	public MapStateModel MapStateModel { get; set; }

	[Inject]
	public GeneralServices GeneralServices { get; set; }

	[Inject]
	public IBillingService BillingService { get; set; }

	[Inject]
	public NetworkCheck NetworkCheck { get; set; }

	[Inject]
	public InventoryStateModel InventoryStateModel { get; set; }

	[Inject]
	public ISocialNetworkService SocialNetworkService { get; set; }
	
	[Inject]
	public ISocialService SocialService { get; set; }

	[Inject]
	public PromptModalStarted PromptModalStarted { get; set; }

	#endregion
	
	#region IMPLEMENTATION
	
	
	//--------------------------------------
	// SYSTEM METHODS
	//--------------------------------------
	
	public override void OnInit()
	{
		base.OnInit();
		// Graphics are set from the current manager state at init, and each toggle redraws them
		// afterwards.
		UpdateSoundButtonGraphic ();
		UpdateMusicButtonGraphic ();
		CheckSocialButtonsGraphic ();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		BillingService.purchasesRestoredSignal.AddListener(OnPurchasesRestoredSignal);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		BillingService.purchasesRestoredSignal.RemoveListener(OnPurchasesRestoredSignal);
	}
	
	public override void OnFocused()
	{
		base.OnFocused();
		
		UnityEngine.Debug.Log(Id + " OnFocused");
	}
	
	public override void OnUnfocused()
	{
		base.OnUnfocused();
		
		UnityEngine.Debug.Log(Id + " OnUnfocused");
	}
	
	//--------------------------------------
	// PUBLIC METHODS
	//--------------------------------------
	
	public void OnSoundButton()
	{
		// Flips the current mute state of the Main layer, then redraws the button from the new
		// state.
		if (SoundManager.IsLayerMuted(TabTale.SoundLayer.Main))
		{
			SoundManager.UnMuteSoundLayer (TabTale.SoundLayer.Main);
		}
		else
		{
			SoundManager.MuteSoundLayer (TabTale.SoundLayer.Main);
		}

		UpdateSoundButtonGraphic ();
	}

	private void UpdateSoundButtonGraphic()
	{
		if (SoundManager.IsLayerMuted (TabTale.SoundLayer.Main))
		{
			SoundButtonIcon.sprite = SoundOffSprite;
			SoundButtonBackground.sprite = DarkBlueButtonSprite;
		}
		else
		{
			SoundButtonIcon.sprite = SoundOnSprite;
			SoundButtonBackground.sprite = DefaultBlueButtonSprite;
		}
	}

	public void OnMusicButton()
	{
		if (SoundManager.IsLayerMuted(TabTale.SoundLayer.Music))
		{
			SoundManager.UnMuteSoundLayer (TabTale.SoundLayer.Music);
		}
		else
		{
			SoundManager.MuteSoundLayer (TabTale.SoundLayer.Music);
		}

		UpdateMusicButtonGraphic ();
	}

	private void UpdateMusicButtonGraphic()
	{
		if (SoundManager.IsLayerMuted (TabTale.SoundLayer.Music)) 
		{
			MusicButtonIcon.sprite = MusicOffSprite;
			MusicButtonBackground.sprite = DarkBlueButtonSprite;
		} 
		else 
		{
			MusicButtonIcon.sprite = MusicOnSprite;
			MusicButtonBackground.sprite = DefaultBlueButtonSprite;
		}
	}

	public void OnFacebookButton()
	{
		// The settings popup is hidden before any branch, so it closes even when there is no
		// connection.
		Gui.HidePopup(this.Id);

		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		if (NetworkCheck.HasInternetConnection())
		{

			if (!this.GeneralServices.FacebookIsLogged())
			{
				// A missing or not-yet-logged-in "FbConnect" item opens the prompt popup instead
				// of logging in directly.
				if(!InventoryStateModel.HasItem("FbConnect"))
				{
					ModalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
					PromptModalStarted.Dispatch(true, false);
				}
				else
				{
					SocialNetworkService.Login ();
				}
			} 
			else
			{
				FbButton.interactable = false;
			}
		}
		else
		{
			FbButton.interactable = false;
			FbCheckmark.SetActive(false);
		}
	}

	public void OnGooglePlayButton()
	{
		if (NetworkCheck.HasInternetConnection ()) 
		{

			if (SocialService.IsAuthenticated)
			{
				GooglePlayCheckmark.SetActive(true);
				GooglePlayCenter.SetActive( SocialService.IsAuthenticated );
				GooglePlayButton.GetComponent<Button> ().interactable = false;
			} 
			else 
			{
				// Subscribes before calling Authenticate, so a result raised during that call is
				// still received.
				SocialService.onAuthenticateEvent += OnSocialLoginCompleted;
				SocialService.Authenticate();
			}
		}
	}

	
	/// LOG IN

	public void OnSocialLoginCompleted(bool success)
	{
		if (success) 
		{
			GooglePlayCheckmark.SetActive(true);
			GooglePlayButton.GetComponent<Button>().interactable = false;
			GooglePlayCenter.SetActive( SocialService.IsAuthenticated );
		} 
		else
		{
			GooglePlayCheckmark.SetActive(false);
			GooglePlayButton.GetComponent<Button>().interactable = true;
		}
		
		// The handler removes itself after each result, success or failure.
		SocialService.onAuthenticateEvent -= OnSocialLoginCompleted;
	}
	
	/// LEADER BOARDS
	public void OnLeaderboardsButton()
	{
		SocialService.ShowLeaderboard();
	}
	
	/// ACHIEVEMENTS

	public void OnAchievementsButton()
	{	
		SocialService.ShowAchievements ();	
	}
	
	/// RESTORE

	public void OnRestorePurchasesButton()
	{
		// Refreshes the corridor doors directly rather than through the billing service.
		this.GeneralServices.RefreshCorridorDoors ();
	}

	/// MORE GAMES

	public void OnMoreGamesButton()
	{
	}

	/// CREDITS

	public void OnCreditsButton()
	{
		Gui.HidePopup(this.Id);

		ModalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/CreditsPanel", IModalMaskType.Masked), true, true);
		ModalCreditsAnimationIn.Dispatch();
	}
	
	/// PRIVACY

	public void OnPrivacyPolicyButton()
	{	
		Application.OpenURL("https://www.tabtale.com/privacy_policy.html");
	}
	
	/// CLOSE
	public void OnCloseButton()
	{
		Gui.HidePopup(this.Id);
	}
	
	private void OnPurchasesRestoredSignal(bool done)
	{
		DevDebug.LogDralara("+++ SettingsWindow OnPurchasesRestoredSignal");

		// Sets the character-selection tutorial flag only if it is not already set.
		if (!MapStateModel.IsTutorialFirstOpenCharacterSelectionShown ())
		{
			MapStateModel.SetTutorialFirstOpenCharacterSelectionShown ();
		}

		this.GeneralServices.RefreshCorridorDoors ();
	}

	private void CheckSocialButtonsGraphic() 
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so a missing "isSocialNetworkAllowed"
		// entry also disables both social buttons.
		if (PlayerPrefs.GetInt ("isSocialNetworkAllowed") == 0) 
		{
			FbButton.interactable = false;
			GooglePlayButton.interactable = false;
			ConnectLabel.text = "You are not allowed to connect."; //Fixed Text
		} 
		else 
		{
			//FACEBOOK
			if (NetworkCheck.HasInternetConnection()) 
			{
				if (this.GeneralServices.FacebookIsLogged()) 
				{
					FbButton.interactable = false;
					FbCheckmark.SetActive(true);
				} 
				else 
				{
					FbButton.interactable = true;
					FbCheckmark.SetActive(false);
				}
			} 
			else 
			{
				FbButton.interactable = false;
				FbCheckmark.SetActive(false);
			}
			
			//GOOGLE PLAY
			CenterIconHolder.sprite = GooglePlayCenterSprite;
			
			if (NetworkCheck.HasInternetConnection ()) 
			{
				if (SocialService.IsAuthenticated)
				{
					GooglePlayCheckmark.SetActive(true);
					GooglePlayButton.GetComponent<Button> ().interactable = false;
					GooglePlayCenter.SetActive( SocialService.IsAuthenticated );
				} 
				else 
				{
					GooglePlayButton.GetComponent<Button>().interactable = true;
				}
			} 
			else
			{
				GooglePlayButton.GetComponent<Button>().interactable = false;
			}
		}
	}
	
	#endregion
}
