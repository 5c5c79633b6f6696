using UnityEngine;
using UnityEngine.UI;
using TabTale;

/// <summary>
/// A closed gate's popup: the stars its levels have earned against its requirement, and the
/// gate's unlock for the price of its item, bought through the store. A purchase the player cannot
/// pay changes nothing.
/// </summary>
public class ModalPopupGate : BaseModalView, IBackButtonListener
{
	[Inject]
	public GatePanelModalStarted gatePanelModalStarted { get; set; }
	[Inject]
	public GatePanelAnimationOutFinished gatePanelAnimationOutFinished { get; set; }
	[Inject]
	public GateUnlockWithCurrencySignal gateUnlockWithCurrencySignal { get; set; }
	[Inject]
	public MapStateModel mapStateModel { get; set; }
	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }
	[Inject]
	public IStoreManager storeManager { get; set; }

	public Text starsText;
	public Text priceText;
	// The item_config row whose price unlocks a gate.
	public string gateUnlockItemId;

	private Animator animator;
	private LevelStation station;

	protected override void Awake()
	{
		base.Awake();
		gatePanelModalStarted.AddListener(OnGatePanelModalStarted);
		gatePanelAnimationOutFinished.AddListener(OnGatePanelAnimationOutFinished);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		gatePanelModalStarted.RemoveListener(OnGatePanelModalStarted);
		gatePanelAnimationOutFinished.RemoveListener(OnGatePanelAnimationOutFinished);
	}

	private void OnGatePanelModalStarted(LevelStation levelStation, int actualLevel, int beforeGateLevel)
	{
		station = levelStation;
		starsText.text = station.gateStars + "/" + station.gateRequirements;
		priceText.text = itemConfigModel.GetItem(gateUnlockItemId).costs[0].value.ToString();
		animator = gameObject.GetComponent<Animator>();
		animator.SetTrigger("AnimationIn");
	}

	/// <summary>
	/// On a paid unlock the map opens the gate and dispatches GatePanelAnimationOutFinished, which
	/// closes the popup.
	/// </summary>
	public void OnClickHandlerUnlock()
	{
		storeManager.BuyItem(gateUnlockItemId).Done(result =>
		{
			if (result.resultCode == BuyItemResultCode.Success)
			{
				mapStateModel.SetGateUnlockedWithCurrency(station.levelindex);
				gateUnlockWithCurrencySignal.Dispatch(station);
			}
		});
	}

	public void OnClickHandlerClose()
	{
		animator.SetTrigger("AnimationOut");
	}

	public override bool HandleBackButtonPress()
	{
		OnClickHandlerClose();
		return true;
	}

	private void OnGatePanelAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView>().Close();
	}
}
