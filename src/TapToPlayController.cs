/*
 * Sets up the tap-to-play screen's sound. Start plays looping start-screen music, restores the
 * Main and Music layer mute states from PlayerPrefs, and hooks the canvas sound button to a
 * toggle. The toggle flips both layers and refreshes the button icon.
 */
using UnityEngine;
using UnityEngine.UI;


public class TapToPlayController : TabTale.GameView {


	/// <summary>
	/// Assigned in Awake, so it points at whichever instance woke most recently.
	/// </summary>
	public static TapToPlayController ttpControl;


	/************ View ************/



	public Sprite musicOn;

	public Sprite musicOff;



	private Button soundButton;

	/************** Service ************/

	[Inject]
	public TabTale.SoundManager soundManager {
		get;
		set;
	}

	[Inject]
	public TabTale.MatchStateModel matchStateModel {
		get;
		set;
	}

	[Inject]
	public MapConfigModel mapConfigModel {
		get;
		set;
	}

	[Inject]
	public TabTale.LevelStateModel levelStateModel {
		get;
		set;
	}
	
	[Inject]
	public TabTale.MapStateModel mapStateModel {
		get;
		set;
	}

	[Inject]
	public InterstitialChecker interstitialChecker { get; set; }

	[Inject]
	public TabTale.InterstitialDoneSignal interstitialDoneSignal { get; set; }

	[Inject]
	public TabTale.IModalityManager modalityManager { get; set; }


	protected override void Awake(){
		base.Awake();
		ttpControl = this;
	}


	protected override void Start(){
		base.Start();


		soundManager.PlaySound (CustomSoundMapping.Map.MusicStartScreen, TabTale.SoundLayer.Music, true);

		// GetInt returns 0 for a missing key, so a layer is muted only when 1 was stored; on first
		// launch both layers start unmuted.
		if (PlayerPrefs.GetInt ("soundMute/Main") == 1) {
			soundManager.MuteSoundLayer (TabTale.SoundLayer.Main);
		} else {
			soundManager.UnMuteSoundLayer (TabTale.SoundLayer.Main);
		}

		if (PlayerPrefs.GetInt ("soundMute/Music") == 1) {
			soundManager.MuteSoundLayer (TabTale.SoundLayer.Music);
		} else {
			soundManager.UnMuteSoundLayer (TabTale.SoundLayer.Music);
		}

		// If the canvas is absent, soundButton stays null and no click listener is added.
		GameObject canvas = GameObject.Find ("CanvasTapToPlay");
		if (canvas != null) {
			StartingLoader sl = canvas.GetComponent<StartingLoader> ();
			soundButton = sl.soundButton.GetComponent<Button> ();
		}
	

		//button listeners
		if (soundButton != null) {
			soundButton.onClick.AddListener (() => ToggleSound());
		}

	}

	private void OnSoundReady(){
	}


	/// <summary>
	/// Plays the tap sound before muting, so it is heard when sound is being turned off.
	/// </summary>
	private void ToggleSound(){
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main, false);

		// Each layer flips on its own state, so a mismatch persists: Main muted and Music unmuted
		// become Main unmuted and Music muted.
		if (soundManager.IsLayerMuted (TabTale.SoundLayer.Main)) {
			soundManager.UnMuteSoundLayer (TabTale.SoundLayer.Main);
		} else {
			soundManager.MuteSoundLayer (TabTale.SoundLayer.Main);
		}

		if (soundManager.IsLayerMuted (TabTale.SoundLayer.Music)) {
			soundManager.UnMuteSoundLayer (TabTale.SoundLayer.Music);
		} else {
			soundManager.MuteSoundLayer (TabTale.SoundLayer.Music);
		}
	
		UpdateSoundButtons ();
	}

	private void UpdateSoundButtons(){
		// The icon is the Image on the button's first child, so the button hierarchy must keep it
		// at index 0.
		Image soundImg= (soundButton.gameObject.transform.GetChild (0)).GetComponent<Image> ();

		// The icon reflects the Main layer only, whatever the Music layer's state.
		if (soundManager.IsLayerMuted (TabTale.SoundLayer.Main)) {
			soundImg.sprite = musicOff;
		} else {
			soundImg.sprite = musicOn;
		}
	}


	
}
