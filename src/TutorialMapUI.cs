/*
 * Runs the map screen's tutorial: it shows one popup message at a time with a talking character, a
 * dark overlay and pulsing pointers, and decides by player level whether the events button may be
 * shown. Start subscribes handlers to injected signals, and OnDestroy removes the same ones. A
 * popup opens only while allowFadeInPopup is true. Opening it clears the flag, and the flag is set
 * again only after the close animation's finished signal, so a message requested while a popup is
 * open or fading out is dropped. Corridor and lives steps move the hand or the head-and-balloon
 * group onto named position holders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TabTale;
using UnityEngine.UI;
public class TutorialMapUI : GameView
{
	public GameObject EnergyObject;
	public GameObject MessageButton;
	public GameObject SettingsButton;
	public GameObject EventButton;
	public GameObject DailyRewardButton;
	public GameObject MeButton;
	public GameObject ShopButton;
	public GameObject GoToCorridorButton;
	public GameObject RemovePopupButton;
	
	public Text baloonText;
	public GameObject tutorialHand;
	public GameObject tutorialArrowShop;
	public GameObject tutorialArrowEvents;
	public GameObject tutorialArrowLifes;
	public Transform headAndBaloon;
	public Animator TutorialMapAnimator;
	public Animator TutorialTomAnimator;
	public List<Transform> tutorialPostionHolders = new List<Transform>();
	public List<Pulsar> allTutorialosArrows = new List<Pulsar>();
	public TutorialBaloon tutorialBaloon;
	public GameObject tutorialDarkOverlay;
	
	public static int EVENT_LEVEL_HIDE = 10; // First level when the player can play events
	public static int DAILY_REWARD_LEVEL_HIDE = 3; // First level when the player can claim daily rewards
	public static int UNLOCK_ME_SHOP_BUTTONS = 3; // First level when the player is required to buy a mystery box
	[Inject] public GameObjectReferencesValid gameObjectReferencesValid { get; set; }
	[Inject] public NewStuffUnlocked newStuffUnlocked { get; set; }
	[Inject] public MapStateModel mapStateModel { get; set; }
	[Inject] public ItemGroupConfigModel itemGroupConfigModel { get; set; }
	[Inject] public TutorialPowerupActivated tutorialPowerupActivated { get; set; }
	[Inject] public GeneralParameterConfigModel generalParameters { get; set; }
	[Inject] public EventSystemService eventSystemService { get; set; }
	[Inject] public SoundManager soundManager { get; set; }
	[Inject] public DeltaDNAEventsService analytics { get; set; }
	[Inject] public MysteryBoxTutorialBought mysteryBoxTutorialBought { get; set; }
	[Inject] public PowerupUpgradedFirstTimeInShop powerupUpgradedFirstTimeInShop { get; set; }
	[Inject] public TutorialMapAnimInFinised tutorialMapAnimInFinised { get; set; }
	[Inject] public TutorialMapAnimOutFinised tutorialMapAnimOutFinised { get; set; }
	[Inject] public FinishTutorialMapStep finishTutorialMapStep { get; set; }
	
	public GameObject shopTutorialPosHolder;
	public GameObject characterSelTutorialPosHolder;
	public GameObject goToCorridorTutorialPosHolder;
	
	
	/// <summary>
	/// When true, closing the popup dispatches tutorialPowerupActivated(false) and clears this
	/// flag.
	/// </summary>
	bool tutorialPowerupIsActive = false;
	/// <summary>
	/// Starts true, so DisplayEventButton does nothing until ManageTutorialUI has evaluated the
	/// level.
	/// </summary>
	bool eventsAreDisabled = true;
	
	bool isMysteryBoxTutShown;
	bool isShopUpgradeTutShown;
	bool isLifesOnMapTutShown;
	
	/// <summary>
	/// Gate for ShowTutorialMessage: cleared when a popup opens, set again in
	/// OnTutorialMapAnimOutFinised.
	/// </summary>
	bool allowFadeInPopup = true;
	
	int tutorialLevelIndex;
	
	/// <summary>
	/// Both the mystery-box-bought and the first-shop-upgrade signals route to OnClosePopup, so
	/// either event dismisses the current popup.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		tutorialPowerupIsActive = false;
		newStuffUnlocked.AddListener(OnNewStuffUnlocked);
		mysteryBoxTutorialBought.AddListener(OnClosePopup);
		powerupUpgradedFirstTimeInShop.AddListener(OnClosePopup);
		gameObjectReferencesValid.AddListener(OnGameObjectReferencesValid);
		tutorialMapAnimInFinised.AddListener(OnTutorialMapAnimInFinised);
		tutorialMapAnimOutFinised.AddListener(OnTutorialMapAnimOutFinised);
		finishTutorialMapStep.AddListener(OnFinishTutorialMapStep);
		MessageButton.SetActive(false);
		DailyRewardButton.SetActive(false);
	}

	/// <summary>
	/// Removes exactly the listeners added in Start, so the signals stop calling into this
	/// destroyed view.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		newStuffUnlocked.RemoveListener(OnNewStuffUnlocked);
		mysteryBoxTutorialBought.RemoveListener(OnClosePopup);
		powerupUpgradedFirstTimeInShop.RemoveListener(OnClosePopup);
		gameObjectReferencesValid.RemoveListener(OnGameObjectReferencesValid);
		tutorialMapAnimInFinised.RemoveListener(OnTutorialMapAnimInFinised);
		tutorialMapAnimOutFinised.RemoveListener(OnTutorialMapAnimOutFinised);
		finishTutorialMapStep.RemoveListener(OnFinishTutorialMapStep);
	}
	
	/// <summary>
	/// Example: in a non-debug build, level 5 disables events. Level 10, with events available and
	/// the first-event step not yet recorded, shows the events popup and records it, so it appears
	/// once. Level 11 only enables events. Debug builds never disable events.
	/// </summary>
	public void ManageTutorialUI(int levelIndex)
	{		
		tutorialLevelIndex = levelIndex;
		
		eventsAreDisabled = false;
		//Disable  EVENTS
		if(levelIndex < EVENT_LEVEL_HIDE && !Debug.isDebugBuild)
		{
			eventsAreDisabled = true;
		}
		//Show Dialog for events
		else if(levelIndex == EVENT_LEVEL_HIDE && eventSystemService.HaveAvailableEvents() && !mapStateModel.IsTutorialFirstEventShown())
		{
			ShowTutorialMessage("You unlocked EVENTS! Compete for rare PRIZES!");
			analytics.TutorialStepStartEvent("MAP_EVENTS");
			tutorialArrowEvents.GetComponent<Pulsar>().StartPulse(false);
			mapStateModel.SetTutorialFirstEventShown();
		}
	}
	
	/// <summary>
	/// Runs only until the map state records this step as shown. SetAsLastSibling draws the
	/// corridor button after its siblings, placing it above them in the UI.
	/// </summary>
	public void StartGoToCorridorTutorial ()
	{
		if(!mapStateModel.IsTutorialGoToCorridorShown())
		{
			GoToCorridorButton.gameObject.transform.SetAsLastSibling();
			SetHeadAndBaloonPosOnHolder("CenterPointTutorialPosHolder");
			ShowTutorialMessage("Let’s check out the history class!");
			tutorialHand.transform.position = goToCorridorTutorialPosHolder.transform.position;
			tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x, tutorialHand.transform.localRotation.y, tutorialHand.transform.localRotation.z + 320);
			var pulsar = tutorialHand.transform.GetComponent<Pulsar>();
			if(pulsar != null)
			{
				pulsar.StartPulse(false);
			}
		}
	}
	/// <summary>
	/// Positions the hand itself, not the head-and-balloon group, and shows no message.
	/// </summary>
	public void StartTutorialCheckNextDoorInCorridor()
	{
		SetHeadAndBaloonPosOnHolder("CorridorNextDoorPosHolder",tutorialHand.transform);
		tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x, tutorialHand.transform.localRotation.y, tutorialHand.transform.localRotation.z + 320);
		var pulsar = tutorialHand.transform.GetComponent<Pulsar>();
		if(pulsar != null)
		{
			pulsar.StartPulse(false);
		}
	}
	/// <summary>
	/// Like the next-door step, but on the first-door holder.
	/// </summary>
	public void StartTutorialClickOnFirstDoorInCorridor()
	{
		SetHeadAndBaloonPosOnHolder("CorridorFirstTutorialPosHolder",tutorialHand.transform);
		tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x, tutorialHand.transform.localRotation.y, tutorialHand.transform.localRotation.z + 320);
		var pulsar = tutorialHand.transform.GetComponent<Pulsar>();
		if(pulsar != null)
		{
			pulsar.StartPulse(false);
		}
	}
	
	/// <summary>
	/// Waits 1.5 seconds, brings EnergyObject to the front, shows the lives message, pulses the
	/// lives arrow and records the step in the map state.
	/// </summary>
	IEnumerator ShowLivesOnMapTutorial()
	{
		yield return new WaitForSeconds(1.5f);

		EnergyObject.gameObject.transform.SetAsLastSibling();
		SetHeadAndBaloonPosOnHolder("LivesOnMapTutorialPosHolder");
		ShowTutorialMessage ("From now you must carefully spend your lives!");

		var pulsar = tutorialArrowLifes.transform.GetComponent<Pulsar>();
		if(pulsar != null)
		{
			pulsar.StartPulse(false);
		}
		
		mapStateModel.SetLifesOnMapTutorial();
	}
	
	/// <summary>
	/// Linear search by GameObject name; the first match wins. If no holder matches, the element
	/// keeps its current position. Defaults to moving headAndBaloon.
	/// </summary>
	void SetHeadAndBaloonPosOnHolder(string holderName, Transform elementForPositioning = null)
	{
		// Set pos ot default element
		if(elementForPositioning == null)
			elementForPositioning = headAndBaloon;
		
		for(int d = 0; d < tutorialPostionHolders.Count; d++)
		{
			if(tutorialPostionHolders[d].gameObject.name == holderName )
			{
				elementForPositioning.position = tutorialPostionHolders[d].position;
				break;
			}
		}
	}
	
	/// <summary>
	/// Besides toggling EventButton, moves DailyRewardButton's anchored position to (-4, -262.7)
	/// when events show and to (-24, -24) when they hide.
	/// </summary>
	public void DisplayEventButton (bool display)
	{
		if( !eventsAreDisabled )
		{			
			EventButton.SetActive (display);
			RectTransform eventsRect  = DailyRewardButton.GetComponent<RectTransform>();
			float x;
			float y;
			if(display)
			{
				x = -4;
				y = -262.7f;
			}
			else
			{
				x = -24;
				y = -24;
			}
			eventsRect.anchoredPosition = new Vector2(x, y);
		}
	}
	
	public void TutorialMessageUnlockButtons()
	{
		// With the default value this reads "Complete level 3 to unlock!".
		ShowTutorialMessage("Complete level " + UNLOCK_ME_SHOP_BUTTONS + " to unlock!");
		analytics.TutorialStepStartEvent("MAP_UNLOCK_ME_SHOP_BUTTONS");
	}
	
	/// <summary>
	/// Button handler: plays the close sound, then takes the same close path as the signal-driven
	/// closes.
	/// </summary>
	public void OnClickHandlerRemovePopup()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuClose,SoundLayer.Main);
		OnClosePopup();
	}
	
	/// <summary>
	/// allowFadeInPopup is not reset here, so a new message can open only once the out-animation
	/// finished signal arrives.
	/// </summary>
	void OnClosePopup()
	{
		RemovePopupButton.SetActive(false);
		if(tutorialPowerupIsActive)
		{
			
			tutorialPowerupActivated.Dispatch(false);
			tutorialPowerupIsActive = false;
		}
		
		TutorialMapAnimator.SetTrigger("TriggerTutorialMapPopupOut");
		tutorialDarkOverlay.SetActive(false);
		FadeOutTutorialPointers();
	}
	
	/// <summary>
	/// Stops only the Pulsars in allTutorialosArrows; a pulse on tutorialHand stops here only if
	/// that Pulsar is in the list.
	/// </summary>
	public void FadeOutTutorialPointers()
	{
		foreach(Pulsar p in allTutorialosArrows)
		{
			p.KillPulse();
		}
	}
	
	void OnNewStuffUnlocked(string giftGroupId)
	{
	}
	
	/// <summary>
	/// The close button is shown but disabled until the in-animation finishes. The balloon height
	/// is recalculated after the new text is assigned.
	/// </summary>
	void ShowTutorialMessage(string message)
	{
		if(allowFadeInPopup)
		{
			allowFadeInPopup = false;
			RemovePopupButton.GetComponent<Button>().interactable = false;
			RemovePopupButton.SetActive(true);
			baloonText.text = message;
			tutorialBaloon.CalculateAndSetHeight();
			tutorialDarkOverlay.SetActive(true);
			TutorialMapAnimator.SetTrigger("TriggerTutorialMapPopupIn");
			TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");
		}
	}
	
	void OnGameObjectReferencesValid()
	{
	}
	
	/// <summary>
	/// Lets the player close the popup only after it has fully faded in.
	/// </summary>
	void OnTutorialMapAnimInFinised () 
	{
		RemovePopupButton.GetComponent<Button>().interactable = true;
	}
	
	void OnTutorialMapAnimOutFinised ()
	{	
		// Re-arms ShowTutorialMessage for the next tutorial step.
		allowFadeInPopup = true;
	}
	
	void OnFinishTutorialMapStep ()
	{
		// If the dark overlay is active, that means some tutorial popup is shown so close it show old one when new tut step is made
		if(tutorialDarkOverlay.activeSelf)
		{
			OnClosePopup();
		}
	}
}
