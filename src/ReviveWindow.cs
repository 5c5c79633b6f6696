/*
 * A revive offer window. PrepareScreen stores the revive length and reason, fills the title and
 * bonus labels, and starts a real-time countdown. If the countdown runs out, the window hides and
 * ReviveFailed is dispatched with the stored reason. The continue button requests a rewarded ad
 * whose reward is the configured extra time. The ad result listener is attached only between
 * OnEnable and OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale.Publishing;
using TabTale;

public class ReviveWindow : BaseWindow
{
	public Text ReviveTitle;
	public Text AdditionalLabelPrefix;
	public Text AdditionalLabel;
	public Text ReviveCounter;
	public Image ReviveFillImage;

	private BaseWindow _testingWindow;

	private int _additionalTimeRevive;
	private float _reviveTime;
	private ModalPopupRevive.ReasonForRevive _reviveReason;

	#region Injected

	[Inject]
	public ReviveModalStarted ReviveStartEvent { get; set; }

	[Inject]
	public ReviveFailed ReviveFailed { get; set; }

	[Inject]
	public IRewardedAds RewardedAds { get; set; }

	[Inject]
	public RequestRewardedAdsSignal RequestRewardedAdsSignal { get; set; }

	[Inject]
	public ReviveSuccess ReviveSuccess { get; set; }

	[Inject]
	public RewardedAdResultSignal RewardedAdResultSignal { get; set; }

	[Inject]
	public GeneralParameterConfigModel GeneralParameterConfigModel { get; set; }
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
	}

	public override void OnUnfocused()
	{
		base.OnUnfocused();

		UnityEngine.Debug.Log(Id + " OnUnfocused");
	}

	public void OnBackButton()
	{
		UnityEngine.Debug.Log("OnBackButton Clicked");

		// Hides the popup registered as "Shop", not this window's Id.
		Gui.HidePopup("Shop").Then(() => 
		{
			UnityEngine.Debug.Log(GetType().Name + " Hidden");
		});
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		RewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		RewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);
	}

	public void OnContinueButton()
	{
		// The reward is a State element named "additionalTimeRevive" carrying the value read in
		// PrepareScreen. Before PrepareScreen has run, that value is 0.
		GameElementData reward = new GameElementData(GameElementType.State, "additionalTimeRevive", _additionalTimeRevive);
		RequestRewardedAdsSignal.Dispatch(reward);
	}

    public void PrepareScreen(ModalPopupRevive.ReasonForRevive reviveReason, float reviveTime, bool showCacheButtonRevive)
    {
		_reviveTime = reviveTime;
		// Falls back to 0 when the config has no "additionalTimeRevive" entry, which gives the
		// label "+0".
		_additionalTimeRevive = GeneralParameterConfigModel.GetInt("additionalTimeRevive", 0);

		_reviveReason = reviveReason;
		// A reason other than these three leaves the title text unchanged.
		if (reviveReason == ModalPopupRevive.ReasonForRevive.LEVEL_TIME_OUT)
		{
			ReviveTitle.text = "Time out!";
		}
		else if (reviveReason == ModalPopupRevive.ReasonForRevive.CAUGHT)
		{
			ReviveTitle.text = "Busted!";
		}
		else if (reviveReason == ModalPopupRevive.ReasonForRevive.OBJECTIVE_FAILED)
		{
			ReviveTitle.text = "Failed!";
		}

		string numberAdditionalSeconds = "+" + _additionalTimeRevive;

		// These two modes show "Reset!" and hide the prefix. Other modes show, for example, "+10"
		// before "SECONDS" for a configured 10.
		if (Game.game.level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			AdditionalLabel.text = "Reset!        ";
			AdditionalLabelPrefix.gameObject.SetActive(false);
		}
		else
		{
			AdditionalLabel.text = "SECONDS    ";
			AdditionalLabelPrefix.gameObject.SetActive(true);
			AdditionalLabelPrefix.text = numberAdditionalSeconds;
		}

		StartCoroutine(StartReviveTimer());
	}

	/// <summary>
	/// Example: with 5 s total, at 0.4 s elapsed 4.6 rounds to 5, so the counter is not touched. At
	/// 0.6 s, 4.4 rounds to 4, and the text and log update. A revive time of 0 or less skips the
	/// loop and fails at once.
	/// </summary>
	private System.Collections.IEnumerator StartReviveTimer()
	{
		float currentTime = UnityEngine.Time.realtimeSinceStartup;

		float currentTimeSeconds = _reviveTime;

		while (Time.realtimeSinceStartup < currentTime + _reviveTime)
		{
			float timer = _reviveTime - (Time.realtimeSinceStartup - currentTime);
			float reviveTime = timer;

			ReviveFillImage.fillAmount = reviveTime / _reviveTime;

			if (currentTimeSeconds > Mathf.RoundToInt(reviveTime))
			{
				currentTimeSeconds = Mathf.RoundToInt(reviveTime);
				ReviveCounter.text = currentTimeSeconds.ToString();
				Debug.Log("REVIVE seconds = " + currentTimeSeconds);
			}

			yield return null;
		}

		ReviveTimerFinished();
	}

	private void ReviveTimerFinished()
	{
		Gui.HideWindow(Id);

		ReviveFailed.Dispatch(_reviveReason);
	}

	private void OnRewardedAdResultSignal(bool watch, GameElementData rewardData)
	{
	}
}
