/*
 * A pre-level booster offer window. On focus it starts a countdown job, and if that job runs out
 * without being killed, the window reports analytics and hides. The coin and video buttons kill
 * the countdown first, so from then on only the purchase or ad path decides when to close. Both
 * paths add one "SummonTom" item to the inventory and are counted separately.
 * ClosePanelAndStartGame reports the two counts together in one analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class PrelevelBoosterWindow : BaseWindow
{
	/// <summary>
	/// Soft-currency price of one "SummonTom". OnPreBoosterStarted reads it from the first cost
	/// entry of that item's config.
	/// </summary>
	private int _coinCost;
	/// <summary>
	/// Boosters gained with coins and with rewarded video. ClosePanelAndStartGame stores their sum
	/// in Game.game.numberBoughtBoosters.
	/// </summary>
	private int _numberBoostersForCoins;
	private int _numberBoostersForRV;
	private bool _buySuccessful;
	private bool _showNotification;
	/// <summary>
	/// Countdown length in seconds. OnPreBoosterStarted sets it to 6, and StartTimer uses it as
	/// both the total and the fill divisor.
	/// </summary>
	private float _timeLeft;
	private Job _timerJob;

	public Button WatchVideoButton;
	public Image MainImageHolder;
	public Image ImageFill;
	public Text CounterText;
	public Text TotalCoinsText;
	public Text CoinsCostAmountText;

	public Sprite TomSprite;
	public Sprite TammySprite;

	#region Injected

	[Inject]
	public IShopManager ShopManager { get; set; }

	[Inject]
	public TabTale.StoreManager StoreManager { get; set; }

	[Inject]
	public TabTale.NetworkCheck NetworkCheck { get; set; }

	[Inject]
	public TabTale.SoundManager SoundManager { get; set; }

	[Inject]
	public TabTale.CurrencyStateModel CurrencyStateModel { get; set; }

	[Inject]
	public CurrencyStateChanged CurrencyStateChanged { get; set; }

	[Inject]
	public TabTale.InventoryStateModel Inventory { get; set; }

	[Inject]
	public DeltaDNAEventsService Analytics { get; set; }

	[Inject]
	public TabTale.ProgressStateModel ProgressStateModel { get; set; }

	[Inject]
	public TabTale.Publishing.IRewardedAds RewaredAds { get; set; }

	[Inject]
	public PrelevelBoosterAnimationOutFinished PrelevelBoosterAnimationOutFinished { get; set; }

	[Inject]
	public TabTale.ItemConfigModel ItemConfigModel { get; set; }

	[Inject]
	public TabTale.RewardedAdResultSignal RewardedAdResultSignal { get; set; }

	[Inject]
	public TabTale.RequestRewardedAdsSignal RequestRewardedAdsSignal { get; set; }

	#endregion

	public override void OnInit()
	{
		base.OnInit();

		UnityEngine.Debug.Log(Id + " OnInit");
	}

	public override void OnFocused()
	{
		base.OnFocused();

		UnityEngine.Debug.Log(Id + " OnFocused");

		_timerJob = Job.Make(StartTimer(), false);

		// A killed job reports isKilled true and only logs. A job that runs to its end closes the
		// window with the counts gathered so far.
		_timerJob.OnJobComplete += delegate(bool isKilled)
		{
			if (isKilled)
			{
				Debug.Log("BOOSTER JOB KILLED");
			}
			else
			{
				//NOT KILLED
				ClosePanelAndStartGame();
			}
		};

		_timerJob.Start();
	}

	public override void OnUnfocused()
	{
		base.OnUnfocused();

		UnityEngine.Debug.Log(Id + " OnUnfocused");
	}

	public void OnBackButton()
	{
		UnityEngine.Debug.Log("OnBackButton Clicked");

		Gui.HidePopup(Id).Then(() => 
		{
			UnityEngine.Debug.Log(GetType().Name + " Hidden");
		});
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	public void OnVideoButton()
	{
		// The countdown is killed before the connection check, so it stays stopped even when the
		// no-connection popup is shown and the method returns.
		_timerJob.Kill();

		if (!NetworkCheck.HasInternetConnection())
		{
			NetworkCheck.ShowNoConnectionPopup();
			return;
		}

		if(RewaredAds.IsAdReady())
		{
			// Nothing
		}

		// Asks for one "SummonTom" as the ad reward. The item is granted in
		// OnRewardedAdResultSignal when a watched result arrives.
		GameElementData reward = new GameElementData(GameElementType.Item, "SummonTom", 1);
		RequestRewardedAdsSignal.Dispatch(reward);

		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
	}

	public void OnCoinsButton()
	{
		_timerJob.Kill();

		if (!NetworkCheck.HasInternetConnection())
		{
			NetworkCheck.ShowNoConnectionPopup();
			return;
		}

		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		PlayerStateCurrency playerCurrencies = CurrencyStateModel.GetCurrency(Currency.SOFT);

		// With enough soft currency, the coin counter goes up and AddTokenAfterBuy charges
		// _coinCost. Otherwise a "StackOfCoints" store purchase runs first, and only a Success
		// result goes on to AddTokenAfterBuy. Any other result code leaves the window open with
		// its timer already killed.
		if (playerCurrencies.value >= _coinCost)
		{
			_numberBoostersForCoins++;
			AddTokenAfterBuy();
		}
		else
		{
			StoreManager.BuyItem("StackOfCoints", CurrencyType.AutoDetect).Done(result =>
			{
				if (result.resultCode == BuyItemResultCode.Success)
				{
					CurrencyStateChanged.Dispatch();

					AddTokenAfterBuy();
				}
			});
		}
	}

	/// <summary>
	/// Deducts _coinCost soft currency, adds one "SummonTom", signals the currency change and
	/// closes the window.
	/// </summary>
	private void AddTokenAfterBuy()
	{
		_showNotification = true;

		//Clean pay
		CurrencyStateModel.DecreaseCurrency(Currency.SOFT, _coinCost);
		Inventory.IncreaseQuantity("SummonTom", 1);

		CurrencyStateChanged.Dispatch();

		ClosePanelAndStartGame();
	}

	private void ClosePanelAndStartGame()
	{
		// Example: one coin booster and no video booster stores 1 and sends 1, 1, 0, followed by
		// the level and score data and a fixed 0.
		Game.game.numberBoughtBoosters = _numberBoostersForCoins + _numberBoostersForRV;

		Analytics.BoosterScreenEvent(Game.game.numberBoughtBoosters, 
										_numberBoostersForCoins, 
										_numberBoostersForRV, 
										Game.game.level.id, 
										Game.game.levelData.config.id,
	                                  	GameDefinitions.objectives[Game.game.levelData.config.gameMode], 
										Game.game.level.oneStarScore, Game.game.level.twoStarsScore, Game.game.level.threeStarsScore, 
										Game.game.levelData.currentStarIndex, 0);

		Gui.HideWindow(Id);
	}

	private void OnRewardedAdResultSignal(bool watch, GameElementData reward)
	{
		UnityEngine.Debug.Log("Pre level booster window [OnRewardedAdResultSignal]");

		// Only a watched ad grants the item and closes the window. A false result changes nothing
		// here.
		if (watch)
		{
			_buySuccessful = true;
			_showNotification = true;

			//Clean reward
			_numberBoostersForRV++;
			Inventory.IncreaseQuantity("SummonTom", 1);

			Analytics.RVWatchedEvent("FREE BOOSTER");

			ClosePanelAndStartGame();
		}
	}

	/// <summary>
	/// Resets the offer for a new showing: the price text, the coin balance, a 6-second countdown
	/// with a full fill bar, and the video button state. StartTimer reads _timeLeft, so this sets
	/// the length of the next countdown.
	/// </summary>
	private void OnPreBoosterStarted()
	{
		ItemConfigData itemTom = ItemConfigModel.GetItem("SummonTom");
		_coinCost = itemTom.costs[0].value;

		// The "N00" format adds group separators and no decimals; for example, 1500 becomes
		// "1,500" under an English culture.
		CoinsCostAmountText.text = _coinCost.ToString("N00");

		ReloadCoins();

		_timeLeft = 6.0f;
		CounterText.text = _timeLeft.ToString();
		ImageFill.fillAmount = 1.0f;

		_showNotification = false;

		AvailableVideoToWatchOnce();

		// When Tammy is selected, the Tom sprite is shown; for any other selection, the Tammy
		// sprite is shown.
		if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY)
		{
			//TOM
			MainImageHolder.sprite = TomSprite;
		}
		else
		{
			//TAMMY
			MainImageHolder.sprite = TammySprite;
		}
	}

	private void AvailableVideoToWatchOnce()
	{
		// The button is enabled only when a connection exists and an ad is ready. The check is
		// made once per call.
		if (NetworkCheck.HasInternetConnection() && RewaredAds.IsAdReady())
		{
			WatchVideoButton.interactable = true;
		}
		else
		{
			WatchVideoButton.interactable = false;
		}
	}

	private void ReloadCoins()
	{
		PlayerStateCurrency playerCurrencies = CurrencyStateModel.GetCurrency (Currency.SOFT);
		TotalCoinsText.text = playerCurrencies.value.ToString("N00");
	}

	/// <summary>
	/// Counts down in real time, so it keeps running while Time.timeScale is zero. Each frame sets
	/// the fill to remaining time divided by total time. The counter text changes only when the
	/// rounded seconds drop. Example: with 6 s total and 1.6 s elapsed, 4.4 s remain, the fill is
	/// about 0.73 and the text becomes "4". If _timeLeft is 0, the loop never runs and the job
	/// completes at once.
	/// </summary>
	private System.Collections.IEnumerator StartTimer()
	{
		float currentTime = Time.realtimeSinceStartup;

		float currentTimeSeconds = _timeLeft;

		while (Time.realtimeSinceStartup < currentTime + _timeLeft)
		{
			float timer = _timeLeft - (Time.realtimeSinceStartup - currentTime);
			float reviveTime = timer;

			ImageFill.fillAmount = reviveTime / _timeLeft;

			if (currentTimeSeconds > Mathf.RoundToInt(reviveTime))
			{
				currentTimeSeconds = Mathf.RoundToInt(reviveTime);
				CounterText.text = currentTimeSeconds.ToString();
			}

			yield return null;
		}
	}
}
