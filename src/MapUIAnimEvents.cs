using UnityEngine;
using TabTale;
/// <summary>
/// Relays animation-event callbacks from this object's animators to injected signals. Each public
/// method name is looked up by string from an animation clip event, so renaming a method silently
/// breaks the event.
/// </summary>
public class MapUIAnimEvents : GameView
{
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public PreLevelPopupAnimationInFinished preLevelPopupAnimationInFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public MessagesPopupAnimationInFinished messagesPopupAnimationInFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public MessagesPopupAnimationOutFinished messagesPopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public ReadMessagePopupAnimationOutFinished readMessagePopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public SettingsPopupAnimationInFinished settingsPopupAnimationInFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public ShopPopupAnimationInFinished shopPopupAnimationInFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public ShopPopupAnimationOutFinished shopPopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public CharacterSelectionPopupAnimationInFinished characterSelectionPopupAnimationInFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public CharacterSelectionPopupAnimationOutFinished characterSelectionPopupAnimationOutFinished { get; set; }

	/// <summary>
	/// Animation callback: Occurred when an animation of rate us panel is finished
	/// </summary>
	[Inject]
	public RateUsAnimationOutFinished rateUsAnimationOutFinished { get; set; }

	/// <summary>
	/// Animation callback: Occurred when an animation of daily reward panel is finished
	/// </summary>
	[Inject]
	public DailyRewardAnimationOutFinished dailyRewardAnimationOutFinished { get; set; }


	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public UnlockPopupAnimationOutFinished unlockPopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public PromptAnimationOutFinished promptPopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public OutOfLivesPopupAnimationOutFinished outOfLivesPopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public GetMoreLivesPopupAnimationOutFinished getMoreLivesPopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public AskForLivesPopupAnimationOutFinished askForLivesPopupAnimationOutFinished { get; set; }


	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public RewardNotificationPopupAnimationOutFinished rewardNotificationPopupAnimationOutFinished { get; set; }

	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public EnergyRestoredPopupAnimationOutFinished energyRestoredPopupAnimationOutFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public BuyNotificationPopupAnimationInFinished buyNotificationPopupAnimationInFinished{get;set;}
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished{get;set;}
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public GatePanelAnimationInFinished gatePanelAnimationInFinished { get; set; }
	/// <summary>
	/// Animation callback: Occurred when an animation reached it's last anim clip
	/// </summary>
	[Inject]
	public GatePanelAnimationOutFinished gatePanelAnimationOutFinished { get; set; }


	/// <summary>
	/// Animation callback: Occurred when an animation of popup not connected is finished 
	/// </summary>
	[Inject]
	public EventNotConnectedPopupAnimationOutFinished eventNotConnectedPopupAnimationOutFinished { get; set; }

	/// <summary>
	/// Animation callback: Occurred when an animation of popup with no events is finished 
	/// </summary>
	[Inject]
	public EventNoEventsPopupAnimationOutFinished eventNoEventsPopupAnimationOutFinished { get; set; }

	/// <summary>
	/// Animation callback: Occurred when an animation of events pop up that the player clicked on is finished
	/// </summary>
	[Inject]
	public EventAvailableEventsPopupAnimationOutFinished eventAvailableEventsPopupAnimationOutFinished { get; set; }

	/// <summary>
	/// Animation callback: Occurred when an animation of enter name pop up is finished
	/// </summary>
	[Inject]
	public EventEnterNamePopupAnimationOutFinished eventEnterNamePopupAnimationOutFinished { get; set; }


	/// <summary>
	/// Animation callback: Occurred when an animation of facebook permission pop up is finished
	/// </summary>
	[Inject]
	public ModalFacebookPermissionPopupOutFinished modalFacebookPermissionPopupOutFinished { get; set; }


	/// <summary>
	/// Animation callback: Occurred when an animation of credit panel is finished
	/// </summary>
	[Inject]
	public ModalCreditsAnimationOUT modalCreditsAnimationOUT { get; set; }


	/// <summary>
	/// Animation callback : tutorial alpha in
	/// </summary>
	[Inject]
	public TutorialMapAnimInFinised tutorialMapAnimInFinised { get; set; }

	/// <summary>
	/// Animation callback : tutorial alpha out
	/// </summary>
	[Inject]
	public TutorialMapAnimOutFinised tutorialMapAnimOutFinised { get; set; }


	
	/// <summary>
	/// Animation callback : year book out
	/// </summary>
	[Inject]
	public ModalYearBookOutFinished modalYearBookOutFinished { get; set; }


	
	/// <summary>
	/// Animation callback : unlock door out
	/// </summary>
	[Inject]
	public UnlockDoorModalPopupAnimOutFinished unlockDoorModalPopupAnimOutFinished { get; set; }


	
	/// <summary>
	/// Animation callback : select hero popup out
	/// </summary>
	[Inject]
	public ModalSelectHeroPopupAnimationOutFinished modalSelectHeroPopupAnimationOutFinished { get; set; }


	

	/// <summary>
	/// Fired from the last frame of the pre-level popup's in-animation; listeners may rely on the
	/// popup being fully shown.
	/// </summary>
	public void AnimEventPreLevelAnimationInFinished() 
	{
		preLevelPopupAnimationInFinished.Dispatch ();
	}
	
	/// <summary>
	/// Fired when the pre-level popup's out-animation ends; teardown listeners should run only
	/// after this, not when the close starts.
	/// </summary>
	public void AnimEventPreLevelAnimationOutFinished() 
	{
		preLevelPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventMessagesPopupAnimationInFinished() 
	{
		messagesPopupAnimationInFinished.Dispatch ();
	}
	
	public void AnimEventMessagesPopupAnimationOutFinished() 
	{
		messagesPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventReadMessagePopupAnimationOutFinished() 
	{
		readMessagePopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventSettingsPopupAnimationInFinished() 
	{
		settingsPopupAnimationInFinished.Dispatch ();
	}
	
	public void AnimEventSettingsPopupAnimationOutFinished() 
	{
		settingsPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventShopAnimationInFinished() 
	{
		shopPopupAnimationInFinished.Dispatch ();
	}
	
	public void AnimEventShopAnimationOutFinished() 
	{
		shopPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventCharacterAnimationInFinished() 
	{
		characterSelectionPopupAnimationInFinished.Dispatch ();
	}
	
	public void AnimEventCharacterAnimationOutFinished() 
	{
		characterSelectionPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventRateUsAnimationOutFinished() 
	{
		rateUsAnimationOutFinished.Dispatch ();
	}

	public void AnimEventDailyRewardAnimationOutFinished() 
	{
		dailyRewardAnimationOutFinished.Dispatch ();
	}

	public void AnimEventUnlockPopupAnimationOutFinished() 
	{
		unlockPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventPromptPopupAnimationOutFinished() 
	{
		promptPopupAnimationOutFinished.Dispatch ();
	}


	public void AnimEventOutOfLivesAnimationOutFinished() 
	{
		outOfLivesPopupAnimationOutFinished.Dispatch ();
	}


	public void AnimEventGetMoreLivesAnimationOutFinished() 
	{
		getMoreLivesPopupAnimationOutFinished.Dispatch ();
	}


	public void AnimEventAskForLivesAnimationOutFinished() 
	{
		askForLivesPopupAnimationOutFinished.Dispatch ();
	}


	public void AnimEventRewardNotificationAnimationOutFinished() 
	{
		rewardNotificationPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventEnergyRestoredNotificationAnimationOutFinished() 
	{
		energyRestoredPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventGatePanelAnimationInFinished() 
	{
		gatePanelAnimationInFinished.Dispatch ();
	}

	public void AnimEventGatePanelAnimationOutFinished() 
	{
		gatePanelAnimationOutFinished.Dispatch ();
	}

	/// <summary>
	/// The popup component is fetched but not used; the in-signal carries no data.
	/// </summary>
	public void AnimEventShopNotificationAnimationInFinished() 
	{
		ModalBuyNotificationPopup view;
		view = this.gameObject.GetComponent<ModalBuyNotificationPopup>();
		
		this.buyNotificationPopupAnimationInFinished.Dispatch();
	}


	/// <summary>
	/// Requires a ModalBuyNotificationPopup on this same GameObject, because its result code and
	/// currency type are forwarded with the out-signal. Without that component this throws a
	/// NullReferenceException.
	/// </summary>
	public void AnimEventShopNotificationAnimationOutFinished() 
	{
		ModalBuyNotificationPopup view;
		view = this.gameObject.GetComponent<ModalBuyNotificationPopup>();
		
		// The values are read when the animation ends, so anything set on the view before closing
		// reaches the listeners.
		this.buyNotificationPopupAnimationOutFinished.Dispatch( view.resultCode, view.insufficientCurrencyType);
	}


	public void AnimEventEventNotConnectedAnimationOutFinished() 
	{
		eventNotConnectedPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventEventNoEventsAnimationOutFinished() 
	{
		eventNoEventsPopupAnimationOutFinished.Dispatch ();
	}

	public void AnimEventEventAvailableEventsAnimationOutFinished() 
	{
		eventAvailableEventsPopupAnimationOutFinished.Dispatch ();
	}
	
	public void AnimEventEnterNameAnimationOutFinished() 
	{
		eventEnterNamePopupAnimationOutFinished.Dispatch ();
	}


	/// <summary>
	/// These callbacks dispatch through this. explicitly; the behaviour is the same as in the
	/// methods above.
	/// </summary>
	public void AnimFacebookPermissionPopupOutFinished()
	{
		this.modalFacebookPermissionPopupOutFinished.Dispatch();
	}

	

	public void AnimCreditsPanelOutFinished()
	{
		this.modalCreditsAnimationOUT.Dispatch();
	}

	
	/// <summary>
	/// Tutorial fade callbacks. Both the in and out events are relayed so the tutorial can sequence
	/// its steps after each fade.
	/// </summary>
	public void AnimTutorialMapFadeInFinished()
	{
		this.tutorialMapAnimInFinised.Dispatch();
	}

	public void AnimTutorialMapFadeOutFinished()
	{
		this.tutorialMapAnimOutFinised.Dispatch();
	}

    
    public void AnimModalUnlockDoorAnimOutFinished()
    {
        this.unlockDoorModalPopupAnimOutFinished.Dispatch();
    }

    
    public void AnimModalYearBookFadeOutFinished()
    {
        this.modalYearBookOutFinished.Dispatch ();
    }

    
    /// <summary>
    /// Despite the name, this dispatches the select-hero popup's out-finished signal.
    /// </summary>
    public void AnimModalSelectHeroPopupFinished()
    {
        this.modalSelectHeroPopupAnimationOutFinished.Dispatch ();
    }
}
