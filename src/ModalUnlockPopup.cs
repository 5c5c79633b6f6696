/*
 * Drives the unlock popup in two modes chosen by its start signal. A powerup unlock is shown
 * through a gift box that must be tapped open, and a graduation-cap unlock is shown directly from
 * an item's properties. OnUnlockPopupModalStarted stores the request and starts a coroutine that
 * lays out the chosen mode. Taps and the back button then go through OnTapHandler, which fires the
 * box and popup exit animations. Animation-finished signals call back in: the box opening reveals
 * the powerup's item, and the popup exit grants the reward, may open the pre-level popup and
 * closes the modal. A per-frame updater delegate runs timed steps such as delaying the
 * tap-to-continue text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System;

public class ModalUnlockPopup : BaseModalView, IBackButtonListener
{
	#region SECOURITY_SETUPS

	public Text topTitle;

	#endregion

	#region SECOURITY_SETUPS

	public Text descTitle;

	#endregion

	#region SECOURITY_SETUPS

	public Text description;

	#endregion

	#region SECOURITY_SETUPS

	public Text descriptionGradCap;

	#endregion

	#region SECOURITY_SETUPS

	public GameObject giftBox;

	#endregion

	#region SECOURITY_SETUPS

	public Image bigTap;

	#endregion

	#region SECOURITY_SETUPS

	public Text tapToContinue;

	#endregion

	#region SECOURITY_SETUPS

	public Image imageHolder;

	#endregion

	#region SECOURITY_SETUPS

	public Image imageHolderTutorial;

	#endregion

	#region SECOURITY_SETUPS

	/// <summary>
	/// Holds the station from the last start signal that passed a non-null one. A null station
	/// leaves the previous one in place.
	/// </summary>
	private LevelStation levelStation;

	#endregion
	[Inject]
	public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }
	[Inject]
	public UnlockPopupAnimationOutFinished unlockPopupAnimationOutFinished { get; set; }
	[Inject]
	public OpenPreLevelPopup openPreLevelPopup { get; set; }
	[Inject]
	public TutorialPowerupActivated tutorialPowerupActivated { get; set; }
	[Inject]
	public MapStateModel mapStateModel { get; set; }
	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }
	[Inject]
	public ItemGroupConfigModel itemGroupConfigModel { get; set; }
	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }
	[Inject]
	public NewStuffUnlocked newStuffUnlocked { get; set; }
	[Inject]
	public ItemServices itemServices { get; set; }
	[Inject]
	public UnlocGiftBoxAnimOpenFinished unlocGiftBoxAnimOpenFinished { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }
	[Inject]
	public PlaySoundInAnimation playSoundInAnimation { get; set; }
	[Inject]
	public CurrencyStateModel currencyStateModel { get; set; }
	[Inject]
	public CurrencyStateChanged currencyStateChanged { get; set; }
	[Inject]
	public DeltaDNAEventsService analytics { get; set; }

	[Inject]
	public SpriteStorage SpriteStorage { get; set; }

	#region SECOURITY_SETUPS

	[HideInInspector]
	public bool openPreLevel = false;

	/// <summary>
	/// Both animators are looked up on the first start signal and reused afterwards.
	/// </summary>
	private Animator animator;

	private Animator animatorBox;

	public List<GameObject> regularElements;

	#endregion

	#region SECOURITY_SETUPS

	public List<GameObject> graduatingCapElements;

	#endregion

	#region SECOURITY_SETUPS

	private string groupID = string.Empty;
	#endregion

	#region SECOURITY_SETUPS

	private ItemGroupConfigData groupDataForUnlock;
	#endregion

	#region SECOURITY_SETUPS
	private ItemConfigData dataItemForUnlock;
	#endregion

	#region SECOURITY_SETUPS

	/// <summary>
	/// Counts taps accepted after the 0.6 s guard on a powerup popup. The first opens the box, and
	/// later ones may close the popup.
	/// </summary>
	private int tapCounter = 0;

	#endregion

	#region SECOURITY_SETUPS

	private bool tutorialPowerupIsActive = false;

	#endregion

	#region SECOURITY_SETUPS

	private float timestampOnPopup = 0;

	#endregion

	#region SECOURITY_SETUPS

	private float timestampRewardOpen = 0;

	#endregion

	#region SECOURITY_SETUPS

	private UnlockType _unlockType = UnlockType.NONE;

	#endregion

	#region SECOURITY_SETUPS

	private ItemConfigData _unlockDoorConfigData;

	#endregion

	#region SECOURITY_SETUPS

	private ItemConfigData _graduatingCapItemConfigData;

	#endregion

	#region SECOURITY_SETUPS

	public GameObject BoxHolder;

	#endregion

	#region SECOURITY_SETUPS

	public ParticleSystem fxOnRewardShow;

	#endregion

	#region SECOURITY_SETUPS

	public Animator animatGiftHolder;

	#endregion

	#region SECOURITY_SETUPS

	/// <summary>
	/// Seconds accumulated by ShowTextTapToCon, reset to 0 once the text is shown.
	/// </summary>
	private float waitTimeBeforeShow;

	#endregion

	#region SECOURITY_SETUPS

	private delegate void Updater();

	#endregion

	#region SECOURITY_SETUPS

	/// <summary>
	/// Update invokes this every frame. Awake subscribes idle, so the delegate is never null when
	/// invoked.
	/// </summary>
	private Updater updater;

	#endregion

	#region SECOURITY_SETUPS

	private ItemConfigData _startingUnlockItemInCalculation;

	#endregion

	#region SECOURITY_SETUPS

	private ItemConfigData _tmpItemConfigDataInCalculation;

	#endregion

	#region SECOURITY_SETUPS

	private ItemGroupConfigData _unlockGroupItem;

	#endregion

	private enum UnlockType
	{
		NONE,
		POWERUP_UNLOCK,
		NEW_GRADUATION_CAP
	};

	protected override void Awake()
	{
		base.Awake();
		unlockPopupModalStarted.AddListener(OnUnlockPopupModalStarted);

		updater += idle;
	}

	protected override void Start ()
	{
		base.Start ();
		unlockPopupAnimationOutFinished.AddListener (OnUnlockPopupAnimationOutFinished);
		tutorialPowerupActivated.AddListener (OnTutorialPowerupChange);
		unlocGiftBoxAnimOpenFinished.AddListener (OnUnlocGiftBoxAnimOpenFinished);
		playSoundInAnimation.AddListener(PlayFX);
	}

	/// <summary>
	/// Unhooks every listener added in Awake and Start and stops the gift shake loop sound.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		unlockPopupModalStarted.RemoveListener(OnUnlockPopupModalStarted);
		unlockPopupAnimationOutFinished.RemoveListener(OnUnlockPopupAnimationOutFinished);
		tutorialPowerupActivated.RemoveListener(OnTutorialPowerupChange);
		unlocGiftBoxAnimOpenFinished.RemoveListener(OnUnlocGiftBoxAnimOpenFinished);
		playSoundInAnimation.RemoveListener(PlayFX);
		soundManager.StopSound(CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main);
	}

	void Update()
	{
		updater();
	}

	#region SECOURITY_SETUPS

	private void EnableUnlockElements(bool enable)
	{
		descTitle.gameObject.SetActive(enable);
		description.gameObject.SetActive(enable);
	}

	#endregion

	public void SubscribeToBackButtonEvent()
	{
	}

	public void UnSubscribeFromBackButtonEvent()
	{
	}
	/// <summary>
	/// The back button acts like a tap and returns true, reporting the press as handled.
	/// </summary>
	public bool HandleBackButtonPress()
	{
		OnTapHandler();
		return true;
	}

	/// <summary>
	/// Example for a powerup popup prepared at t = 10.0. A tap at 10.5 is ignored. A tap at 10.7
	/// opens the box and stamps 10.7. A tap at 11.5 counts but does nothing, since it comes before
	/// 12.3. A tap at 12.4 starts the exit animation.
	/// </summary>
	public void OnTapHandler()
	{
		// A graduation-cap popup has no box, so any tap goes straight to the exit animation.
		if (_unlockType == UnlockType.NEW_GRADUATION_CAP)
		{
			animator.SetTrigger("AnimationOut");
			return;
		}
		else if (Time.unscaledTime > timestampOnPopup + 0.6f) // We can tap after .6s, to ignore previous pop-up taps.
		{
			tapCounter++;
			if (tapCounter == 1)
			{
				timestampRewardOpen = Time.unscaledTime;
				soundManager.StopSound(CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main);
				soundManager.PlaySound(CustomSoundMapping.Map.GiftOpen, SoundLayer.Main, false);
				animatorBox.SetTrigger("AnimationOut");
				bigTap.gameObject.SetActive(false);
			}
			else
			{
				if (Time.unscaledTime > timestampRewardOpen + 1.6f) // We can tap after 1.6sec to reveal the golden star(ignore tap presses when we show the reward).
				{
					animator.SetTrigger("AnimationOut");
					if (levelStation != null)
					{
						levelStation.unlockGiftBox.SetActive (false);
					}
				}
			}
		}
	}
	#region SECOURITY_SETUPS

	private void RevealUnlockedStuff()
	{
		EnableUnlockElements(true);
		// Runs when the box-open animation reports it has finished. It sets groupDataForUnlock and
		// dataItemForUnlock, which OnUnlockPopupAnimationOutFinished later reads to grant the
		// reward.
		groupDataForUnlock = itemGroupConfigModel.GetConfig(groupID);
		imageHolder.transform.localScale = Vector3.zero;
		imageHolderTutorial.transform.localScale = Vector3.zero;
		dataItemForUnlock = itemServices.GetItemForRefreshOrUnlock(groupDataForUnlock);
		// The title defaults to 'NEW ' plus the upper-cased group category, so category 'hat'
		// gives 'NEW HAT'. The item's bigTitle property replaces it when that property is not
		// empty.
		string text = "NEW " + groupDataForUnlock.category.ToUpper();
		string bigTitleForLocalization = itemServices.GetPropertyFromItemDataById (dataItemForUnlock, "bigTitle");

		if (bigTitleForLocalization != String.Empty) 
		{
			text = bigTitleForLocalization;
		}
		topTitle.text = text;
		descTitle.text = itemServices.GetPropertyFromItemDataById(dataItemForUnlock, "title");
		string imageId = itemServices.GetAssetFromItemGroupDataById(groupDataForUnlock, "unlockImage");
		imageHolder.sprite = SpriteStorage.Get(imageId);
		// The tutorial image uses the same asset id with '_tutorial' appended.
		imageHolderTutorial.sprite = SpriteStorage.Get(imageId + "_tutorial");
		description.text = itemServices.GetPropertyFromItemGroupDataById(groupDataForUnlock, "unlockDescription");
		fxOnRewardShow.Play();
		fxOnRewardShow.startLifetime = fxOnRewardShow.startLifetime;
		animatGiftHolder.gameObject.SetActive(true);
		animatGiftHolder.SetTrigger("AnimationIn");
		// Removing before adding keeps a single ShowTextTapToCon subscription.
		updater -= ShowTextTapToCon;
		updater += ShowTextTapToCon;
	}

	#endregion

	#region SECOURITY_SETUPS

	private void EnableGraduatingCapelements(bool enable)
	{
		int i = 0;

		// Cap elements take the given state and regular elements the opposite, so the two sets are
		// shown alternately.
		for (i = 0; i < graduatingCapElements.Count; i++)
		{
			graduatingCapElements [i].SetActive (enable);
		}

		for (i = 0; i < regularElements.Count; i++)
		{
			regularElements [i].SetActive (!enable);
		}
	}

	#endregion

	#region SECOURITY_SETUPS

	private void ShowTextTapToCon()
	{
		// Shows the tap-to-continue text once 2 s of frame time have accumulated, then
		// unsubscribes itself.
		waitTimeBeforeShow += Time.deltaTime;
		if (waitTimeBeforeShow >= 2) 
		{
			waitTimeBeforeShow = 0;
			updater -= ShowTextTapToCon;
			tapToContinue.gameObject.SetActive(true);
		}
	}

	#endregion

	#region SECOURITY_SETUPS
	private void idle()
	{
	}
    #endregion
        
    #region SECOURITY_SETUPS

    private IEnumerator PreparePopupForShow()
    {
		// Layout waits until the end of the frame in which the start signal arrived.
		yield return new WaitForEndOfFrame();
		if (_unlockType == UnlockType.NEW_GRADUATION_CAP) 
        {
			EnableGraduatingCapelements(true);
			BoxHolder.SetActive(false);

			// Copies the door item's properties into the UI by id. Other ids are skipped, and if
			// an id repeats, the last value wins.
			for (int i = 0; i < _unlockDoorConfigData.properties.Count; ++i) 
			{
				if (_unlockDoorConfigData.properties[i].id == "unlockTopTitle") 
				{
					topTitle.text = _unlockDoorConfigData.properties[i].value;
				}
				if (_unlockDoorConfigData.properties[i].id == "unlockTitle") 
				{
					descTitle.text = _unlockDoorConfigData.properties[i].value;
				}
				if (_unlockDoorConfigData.properties[i].id == "unlockDescription") 
				{
					descriptionGradCap.text = _unlockDoorConfigData.properties[i].value;
					description.text = _unlockDoorConfigData.properties[i].value;
				}
				if (_unlockDoorConfigData.properties[i].id == "unlockImage") 
				{
					imageHolder.GetComponent<Image>().sprite =  SpriteStorage.Get(_unlockDoorConfigData.properties[i].value);
				}
			}
			descTitle.gameObject.SetActive(false);
			fxOnRewardShow.Play();
			fxOnRewardShow.startLifetime = fxOnRewardShow.startLifetime;
			animatGiftHolder.gameObject.SetActive(true);
			soundManager.PlaySound(CustomSoundMapping.Map.GiftOpen, SoundLayer.Main, false);
		}
		else if (_unlockType == UnlockType.POWERUP_UNLOCK) 
		{
			EnableGraduatingCapelements(false);
			description.gameObject.SetActive(false);
			BoxHolder.SetActive(true);
			animatorBox.SetTrigger("AnimationIn");

			tapToContinue.gameObject.SetActive(false);
			bigTap.gameObject.SetActive(true);
			// Starts the 0.6 s tap guard checked in OnTapHandler.
			timestampOnPopup = Time.unscaledTime;
			timestampRewardOpen = -1; // Set -1 to indicate that no reward is shown in the INITIAL state(we only show the box).
			tapCounter = 0;
		}
		// Both modes end by starting the popup's entry animation. With type NONE, only this line
		// runs.
		animator.SetTrigger("AnimationIn");
	}

    #endregion

    #region SECOURITY_SETUPS

    private void OnUnlockPopupModalStarted(bool openPreLevel, string groupID, LevelStation levelStation, string unlockItemId)
	{
		if (animator == null)
		{
			animator = gameObject.GetComponent<Animator> ();
		}
		if (animatorBox == null)
		{
			animatorBox = giftBox.gameObject.GetComponent("Animator") as Animator;
		}
		itemServices.Init ();

		if (levelStation != null)
			this.levelStation = levelStation;
		this.groupID = groupID;
		this.openPreLevel = openPreLevel;
		// An empty unlockItemId means a powerup unlock. Any other id is a graduation-cap item,
		// whose config is loaded next.
		_unlockType = unlockItemId == String.Empty ? UnlockType.POWERUP_UNLOCK : UnlockType.NEW_GRADUATION_CAP;

		if (_unlockType == UnlockType.NEW_GRADUATION_CAP) 
		{
			_unlockDoorConfigData = itemConfigModel.GetItem (unlockItemId);
		}
		StartCoroutine(PreparePopupForShow());
	}

	#endregion

	#region SECOURITY_SETUPS

	/// <summary>
	/// Runs when the popup's exit animation finishes. This is the one place in the class that
	/// grants the reward and closes the modal.
	/// </summary>
	private void OnUnlockPopupAnimationOutFinished()
	{
		tapCounter = 0;
		EnableUnlockElements(false);
		topTitle.text = "NEW POWERUP"; 
		if (levelStation != null)
		{
			levelStation.unlockSeen = true;
		}
		if (_unlockType == UnlockType.POWERUP_UNLOCK) 
		{
			mapStateModel.AddToUnlocked(groupID);
			newStuffUnlocked.Dispatch(groupID);
			
			// Non-upgradable powerups grant something. The SummonTom item adds tutorial tokens and
			// reports a 3-token reward to analytics. Any other item gets 1 added to its inventory
			// quantity.
			if (!itemServices.isUpgradebale(groupDataForUnlock))
			{
				if("SummonTom" == dataItemForUnlock.id)
				{
					TransactionItemData transactionItemData = new TransactionItemData(3, "SummonTom", "TomToken");
					TransactionItemData[] transactionItems = { transactionItemData };
					VirtualCurrencyData[] virtualCurrency = new VirtualCurrencyData[] { };

					analytics.RewardCollectedEvent("UNLOCK_3_TOKENS_SUMMON_TOM", transactionItems, virtualCurrency, false);
					itemServices.AddTomTokensForTutorial();
				}
				else
				{
					inventoryStateModel.IncreaseQuantity(dataItemForUnlock.id, 1);
				}
			}

			if (openPreLevel)
			{
				// The pre-level popup opens only when no tutorial powerup is active and a station
				// is known. Otherwise an error is logged and nothing opens.
				if(!tutorialPowerupIsActive && levelStation != null)
				{
					openPreLevelPopup.Dispatch(levelStation);
				}
				else
				{
					Debug.LogError("Logic error! Trying open PreLevelPopup with levelStation = null (levelStation: "+levelStation+")");
				}
			}
		} 
		else if (_unlockType == UnlockType.NEW_GRADUATION_CAP) 
		{
		}
		// Pending triggers are cleared so they are not consumed the next time these animators run.
		animatorBox.ResetTrigger("AnimationIn");
		animatorBox.ResetTrigger("AnimationOut");
		animatGiftHolder.gameObject.SetActive(false);
		animatGiftHolder.ResetTrigger("AnimationIn");
		updater -= ShowTextTapToCon;
		_unlockType = UnlockType.NONE; // back to initial state
		
		gameObject.GetComponent<AppModalView>().Close();
	}

	#endregion

	#region SECOURITY_SETUPS

	/// <summary>
	/// Returns null for an empty id. Otherwise it sets the fetched item's quantity to 0, then adds
	/// the quantity of every entry equal to the id in each group named by an 'unlockGroupItem'
	/// property of _unlockDoorConfigData, so that field must already be set. A group that lists the
	/// id twice adds it twice. The quantity is written on the object GetItem returned.
	/// </summary>
	private ItemConfigData CalculateQuantityForUnlockItem(string unlockItemId = "")
	{
		if (unlockItemId == String.Empty)
		{
			return null;
		}

		_startingUnlockItemInCalculation = itemConfigModel.GetItem(unlockItemId);
		_startingUnlockItemInCalculation.quantity = 0;
		for (int i = 0; i < _unlockDoorConfigData.properties.Count; ++i) 
		{
			if (_unlockDoorConfigData.properties [i].id == "unlockGroupItem") 
			{
				_unlockGroupItem = itemGroupConfigModel.GetGroup (_unlockDoorConfigData.properties [i].value);
				for (int t = 0; t < _unlockGroupItem.items.Count; t++) 
				{
					if (_unlockGroupItem.items [t] == unlockItemId) 
					{
						_tmpItemConfigDataInCalculation = itemConfigModel.GetItem (_unlockGroupItem.items [t]);
						_startingUnlockItemInCalculation.quantity += _tmpItemConfigDataInCalculation.quantity;
					}
				} 
			}
		}
		return _startingUnlockItemInCalculation;
	}

	#endregion
   
    #region SECOURITY_SETUPS

    private void OnTutorialPowerupChange(bool activated)
	{
		tutorialPowerupIsActive = activated;
	}

    #endregion
    
    #region SECOURITY_SETUPS

    /// <summary>
    /// The reveal runs only after the box-open animation signals its end.
    /// </summary>
    private void OnUnlocGiftBoxAnimOpenFinished()
	{
		RevealUnlockedStuff ();
	}

    #endregion

    #region SECOURITY_SETUPS

    /// <summary>
    /// Called from the animation sound signal to play the gift shake loop.
    /// </summary>
    private void PlayFX()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main, false);
	}

    #endregion
}
