/*
 * Runs a timed pre-level booster offer that the player can take by watching a rewarded video or by
 * paying soft currency. The prelevelBoosterStarted signal resets the countdown and hooks
 * TickingReviveTimer into the updater delegate, which Update calls every frame. While an ad or a
 * store purchase is pending, the timer is unhooked; it is hooked again on failure, and on success
 * the SummonTom item is granted and ClosePanelAndStartGame runs. Closing plays the out animation,
 * and when its finished signal arrives a short coroutine dispatches the notification flag and
 * closes the modal view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale;

public class ModalPopupPrelevelBooster : TabTale.BaseModalView, TabTale.IBackButtonListener
{
	public UnityEngine.UI.Text          Titletext;
	public UnityEngine.UI.Image         Fill;
	public UnityEngine.UI.Text          Counter;
	public UnityEngine.UI.Button        WatchVideo;

	public UnityEngine.UI.Text 			coinBoxAmount;
	public UnityEngine.UI.Text 			coinButtonPriceAmount;

	[Inject]
	public TabTale.SoundManager soundManager { get; set; }
	
	[Inject]
	public TabTale.Publishing.IRewardedAds iRewaredAds			{ get; set; }

	[Inject]
	public TabTale.StoreManager storeManager					{ get; set; }

	[Inject]
	public TabTale.NetworkCheck networkCheck					{ get; set; }


	private int coinCost;

	[Inject]
	public TabTale.MapStateModel mapStateModel						{ get; set; }

	[Inject]
	public TabTale.ItemConfigModel itemConfigModel					{ get; set; }

	[Inject]
	public LevelTogglePause levelTogglePause						{ get; set; }

	[Inject]
	public BriefingFinished briefingFinished						{ get; set; }

	[Inject]
	public TabTale.CurrencyStateModel currencyStateModel				{ get; set; }

	[Inject]
	public TabTale.ProgressStateModel progressStateModel				{ get; set; }

	[Inject]
	public InterstitialChecker interstitialChecker					{ get; set; }

	[Inject]
	public TabTale.InventoryStateModel				inventory				{ get; set; }

	[Inject]
	public TabTale.OpenMysteryBoxSignal				openMysteryBoxSignal	{ get; set; }

	[Inject]
	public CurrencyStateChanged				currencyStateChanged			{get; set;}

	[Inject]
	public DeltaDNAEventsService 			analytics				{get;set;}

	[Inject]
	public TabTale.RewardedAdResultSignal			rewardedAdResultSignal	{get; set;}

	[Inject]
	public TabTale.RequestRewardedAdsSignal requestRewardedAdsSignal		{ get; set; }

	[Inject]
	public ModalPrelevelBoosterStarted  			prelevelBoosterStarted	{ get; set; }

	[Inject]
	public PreLevelPopupBoosterOpened			PreLevelPopupBoosterOpened {get;set;}

	[Inject]
	public TabTale.GeneralParameterConfigModel generalParameterConfigModel {get;set;}

	[Inject]
	public BoosterNotificationAnimStarted		boosterNotificationAnimStarted {get;set;}

	[Inject]
	public PrelevelBoosterAnimationInFinished	prelevelBoosterAnimationInFinished	{ get; set; }

	[Inject]
	public PrelevelBoosterAnimationOutFinished	prelevelBoosterAnimationOutFinished {get;set;}

	private bool buySuccessful							= false;

	private UnityEngine.Animator animator;

	/// <summary>
	/// Per-frame work hook; Start adds Empty so the invocation list is never empty once Start has
	/// run, and TickingReviveTimer is added and removed on top of it.
	/// </summary>
	private delegate void Updater();

	private Updater updater;

	public UnityEngine.Sprite tom_icon;
	public UnityEngine.Sprite tammy_icon;

	public UnityEngine.UI.Image IconHolder;

	private bool showNotification;

	protected override void Awake()
	{
		base.Awake();
		// Subscribed in Awake and removed only in OnDestroy, so this listener lasts across
		// enable/disable cycles, unlike the ones in AddListener.
		prelevelBoosterStarted.AddListener(OnPreBoosterStarted);
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		updater += Empty;
		prelevelBoosterAnimationInFinished.AddListener(OnPrelevelBoosterAnimationInFinished);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		prelevelBoosterStarted.RemoveListener(OnPreBoosterStarted);
		prelevelBoosterAnimationInFinished.RemoveListener(OnPrelevelBoosterAnimationInFinished);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Pairs with AddListener in OnEnable, so the ad-result, out-animation and currency
		// listeners exist only while the object is enabled.
		RemoveListener();
	}

	private void RemoveListener()
	{
		rewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);
		prelevelBoosterAnimationOutFinished.RemoveListener(OnPreLevelBoosterAnimationFinished);
		currencyStateChanged.RemoveListener (ReloadCoins);
	}

	/// <summary>
	/// These counters are not reset in OnPreBoosterStarted; ClosePanelAndStartGame sums them into
	/// Game.game.numberBoughtBoosters.
	/// </summary>
	int numberBoostersForCoins;
	int numberBoostersForRV;
	protected override void OnEnable()
	{
		base.OnEnable();

		TabTale.ItemConfigData tomItemConfigData = itemConfigModel.GetItem("SummonTom");
		// The price is the first cost entry of the SummonTom config; "N00" means number format
		// with zero decimals, so 1500 shows as "1,500" in an en-US culture.
		coinCost = tomItemConfigData.costs[0].value;
		coinButtonPriceAmount.text = coinCost.ToString("N00");
		AddListener();
	}

	private void AddListener()
	{
		rewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
		prelevelBoosterAnimationOutFinished.AddListener(OnPreLevelBoosterAnimationFinished);
		currencyStateChanged.AddListener (ReloadCoins);
	}

	void Update()
	{
		updater();
	}


	void Empty()
	{
	}

	public void OnClickClose()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, TabTale.SoundLayer.Main, false);
		ClosePanelAndStartGame();
    }

	/// <summary>
	/// Each background tap removes one second while more than one second remains and broadcasts the
	/// new remaining time, e.g. 3.4 becomes 2.4.
	/// </summary>
	public void OnClickBackground(){
		if(currentEndTime > 1f)
		{
			currentEndTime--;
			PreLevelPopupBoosterOpened.Dispatch(currentEndTime);
		}
	}

	public void OnClickHandlerWatch()
	{
		if(!networkCheck.HasInternetConnection())
		{
			networkCheck.ShowNoConnectionPopup();
			return;
		}

		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap , TabTale.SoundLayer.Main, false );

		// The timer is unhooked so the offer cannot expire during the video;
		// OnRewardedAdResultSignal either closes the panel or hooks the timer again.
		if (iRewaredAds.IsAdReady())
		{
			Game.game.blockAnimOutObjectiveMsgTimer = true;
			GameElementData dataInput = new GameElementData(TabTale.GameElementType.Item, "SummonTom", 1);
			Debug.Log("+++ OnClickHandlerWatch requestRewardedAdsSignal.Dispatch " + inventory.GetQuantity("SummonTom"));
			Game.game.preLevelBoosterRVClicked = true;
			requestRewardedAdsSignal.Dispatch(dataInput);
			updater -= TickingReviveTimer;
		}
		else
		{
			// With no ad ready the button is disabled; AvailableVideoToWatchOnce can enable it
			// again on the next showing.
			WatchVideo.interactable = false;
			UnityEngine.Debug.LogError("RewaredAds is not ready! Pre level booster OnClickHandlerWatch");
		}
	}

	public void OnClickHandlerBuyForCoins()
	{
		Debug.Log("1");
		if(!networkCheck.HasInternetConnection())
		{
			networkCheck.ShowNoConnectionPopup();
			return;
		}

		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap , TabTale.SoundLayer.Main, false );
		Debug.Log("2");
		// When the balance is short, a coin pack is bought first. For example, a price of 500 with
		// 300 coins takes this path, while 500 coins pays directly below.
		if (currencyStateModel.GetCurrency(Currency.SOFT).value < coinCost)
		{
			Debug.Log("3");
			Debug.Log("+++ current soft currency amount: " + currencyStateModel.GetCurrency(Currency.SOFT).value);

			Game.game.blockAnimOutObjectiveMsgTimer = true;
			updater -= TickingReviveTimer;
			storeManager.BuyItem("StackOfCoins",TabTale.CurrencyType.AutoDetect).Done(result => 
				{
					if(result.resultCode == TabTale.BuyItemResultCode.Ok)
					{
						Debug.Log("+++ Distraction token added after bought StackOfCoins in pre level booster, cost: " + coinCost + " current soft currency amount: " + currencyStateModel.GetCurrency(Currency.SOFT).value);
						currencyStateChanged.Dispatch();
						AddTokenAfterBuy();
                    }
					else
					{
						// Removing before adding keeps the timer registered once; a multicast
						// delegate would otherwise call it twice per frame.
						updater -= TickingReviveTimer;
						updater += TickingReviveTimer;
					}
				});

			// Returns so the booster is granted only from the store callback, after the coin pack
			// has arrived.
			return;
		}
		Debug.Log("+++ Distraction token added regurlary in pre level booster, cost: " + coinCost + " current soft currency amount: " + currencyStateModel.GetCurrency(Currency.SOFT).value);

		AddTokenAfterBuy();
	}

	/// <summary>
	/// Records one coin-bought booster, deducts coinCost, adds one SummonTom and closes. Both the
	/// direct path and the store callback end here.
	/// </summary>
	private void AddTokenAfterBuy()
	{
		numberBoostersForCoins ++;
		showNotification = true;
		Game.game.blockAnimOutObjectiveMsgTimer = false;
		PreLevelPopupBoosterOpened.Dispatch(0f);			

		currencyStateModel.DecreaseCurrency(Currency.SOFT, coinCost);
		inventory.IncreaseQuantity("SummonTom", 1);
		currencyStateChanged.Dispatch ();
		ClosePanelAndStartGame();
	}

	private void ReloadCoins()
	{
	}	

	/// <summary>
	/// Counts currentEndTime down by frame time and shows its ratio to buyTime as the fill; e.g.
	/// 0.1 left of 0.2 gives 0.5. When the value goes below zero, the panel closes.
	/// </summary>
	private void TickingReviveTimer()
	{
		currentEndTime -= UnityEngine.Time.deltaTime;
		if(currentEndTime >=0f)
		{
			float fill = currentEndTime / buyTime;
			Fill.fillAmount = fill;
			int newTime =(int) UnityEngine.Mathf.RoundToInt(currentEndTime);
			// The counter text changes only when the rounded time drops below the shown number, so
			// it never counts up.
			if(newTime< currentIntTime)
			{
				currentIntTime = newTime;
				Counter.text = currentIntTime.ToString();
			}
		}
		else
		{
			ClosePanelAndStartGame();
		}
	}

	/// <summary>
	/// Remaining seconds of the offer; buyTime is the full span used for the fill ratio, and
	/// currentIntTime is the last whole number shown.
	/// </summary>
	private float currentEndTime			= 0.2f;

	private float buyTime = 0.2f;

	private int currentIntTime				= 1;

	/// <summary>
	/// Enables the watch button only when the device is online and an ad is ready.
	/// </summary>
	private void AvailableVideoToWatchOnce()
	{
		if(networkCheck.HasInternetConnection() && iRewaredAds.IsAdReady()){
			WatchVideo.interactable = true;
		}
		else
		{
			WatchVideo.interactable = false;
		}
	}

	private float timeroll;


	private void AvailableVideoToWatch()
	{
		timeroll += UnityEngine.Time.deltaTime;
		if(timeroll > 0.15f)
		{
		timeroll = 0;

		if(iRewaredAds.IsAdReady() && networkCheck.HasInternetConnection())
		{
			WatchVideo.interactable = true;
		}
		else
		{
			WatchVideo.interactable = false;
		}
		}
	}
	
	/// <summary>
	/// Shared exit for the close button, back button, timeout and both purchase paths. It stops the
	/// countdown, reports to analytics, plays the out animation and dispatches briefingFinished.
	/// </summary>
	private void ClosePanelAndStartGame()
	{
		currentEndTime	= 0f;
		Fill.fillAmount = 0f;
		buySuccessful = false;
		// Unhooking stops TickingReviveTimer from calling this method again on every frame after
		// time runs out.
		updater -=  TickingReviveTimer;
		Game.game.numberBoughtBoosters = numberBoostersForCoins + numberBoostersForRV;
		analytics.BoosterScreenEvent(Game.game.numberBoughtBoosters, numberBoostersForCoins, numberBoostersForRV, Game.game.level.id, Game.game.levelData.config.id, GameDefinitions.objectives[Game.game.levelData.config.gameMode], Game.game.level.oneStarScore, 
			Game.game.level.twoStarsScore, Game.game.level.threeStarsScore, Game.game.levelData.currentStarIndex, 0);
		animator.SetTrigger("AnimationOut");
		Game.game.blockAnimOutObjectiveMsgTimer = false;
		PreLevelPopupBoosterOpened.Dispatch(0f);

		briefingFinished.Dispatch();
	}

	private void OnRewardedAdResultSignal(bool watch, TabTale.GameElementData reward)
	{
		Debug.Log("+++ ModalPopupPrelevelBooster OnRewardedAdResultSignal watched: " + watch + " reward: " + reward.key + " amount: " + reward.value);
		if (Game.game.preLevelBoosterRVClicked)
		{
			Game.game.preLevelBoosterRVClicked = false;
		}

		if (watch)
		{
			Debug.Log("+++ ModalPopupPrelevelBooster OnRewardedAdResultSignal in if ");
			buySuccessful = true;
			showNotification = true;
			numberBoostersForRV++;
			Game.game.blockAnimOutObjectiveMsgTimer = false;
			PreLevelPopupBoosterOpened.Dispatch(0f);			
			// Grants the key and amount carried by the result, not a fixed SummonTom count.
			inventory.IncreaseQuantity(reward.key , reward.value);
			analytics.RVWatchedEvent("FREE BOOSTER");
			ClosePanelAndStartGame();
		}
		else
		{
			// if failed - return to normal state
			Debug.Log("+++ ModalPopupPrelevelBooster OnRewardedAdResultSignal watch is null");
			// A failed or skipped video resumes the countdown from where it paused.
			updater -= TickingReviveTimer;
			updater += TickingReviveTimer;
		}
	}

	/// <summary>
	/// Resets the countdown, counter and fill for a new showing, registers the timer once, and
	/// checks whether the video button can be used.
	/// </summary>
	private void OnPreBoosterStarted()
	{
		ReloadCoins ();

		currentEndTime = 0.2f;

		buyTime =  0.2f;

		currentIntTime  = 6;
		Counter.text = currentIntTime.ToString();
		Fill.fillAmount = 1f;
		showNotification = false;

		updater -= TickingReviveTimer;
		updater += TickingReviveTimer;			

		AvailableVideoToWatchOnce();

		// With TAMMY selected the icon is tom_icon; any other selection shows tammy_icon.
		if(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY){
			IconHolder.sprite = tom_icon;
		}
		else{
			IconHolder.sprite = tammy_icon;
		}

		// The animator is cached here, so a start must come before any close, because
		// ClosePanelAndStartGame uses it.
		if (animator == null)
		{
			animator = gameObject.GetComponent<UnityEngine.Animator>();
		}
		animator.SetTrigger("AnimationIn");
		Game.game.blockAnimOutObjectiveMsgTimer = false;
		PreLevelPopupBoosterOpened.Dispatch(currentEndTime);			
	}

	private IEnumerator DelayBoosterNotification(float delay)
	{
	    yield return new UnityEngine.WaitForSeconds(delay);

		// Tells listeners whether a booster was gained in this showing, from either purchase path.
		boosterNotificationAnimStarted.Dispatch(showNotification);

		gameObject.GetComponent<TabTale.AppModalView>().Close();
	}

	private void OnPreLevelBoosterAnimationFinished()
	{	
		// Runs after the out animation; the 0.3 second wait delays the notification and the modal
		// close.
		StartCoroutine(DelayBoosterNotification(0.3f));
	}

	private void OnPrelevelBoosterAnimationInFinished()
	{
		AvailableVideoToWatchOnce();
	}

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
		// The back button closes the panel the same way a timeout does; returning true marks the
		// press as handled.
		ClosePanelAndStartGame();
        return true;
    }
}
