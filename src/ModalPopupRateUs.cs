/*
 * Runs the rate-us modal. RateUsModalStarted fires "AnimationIn". The Close, Later and Rate
 * buttons each store the never-show toggle as 1 or 0 under the PlayerPrefs key "NeverShow", report
 * their result and the toggle to the rate-us service, and fire "AnimationOut". When the
 * out-animation signal arrives, the RateUsManager level index is recorded on the map state and the
 * AppModalView closes. An impression analytics event is sent once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using UnityEngine.Purchasing;

public class ModalPopupRateUs : GameView
{
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
	[Inject]
	public MapStateModel mapStateModel { get; set; }
	[Inject]
	public IRateUsService rateUsService { get; set; }
	[Inject] 
	public RateUsStateModel rateUsState { get; set; }
 	[Inject]
 	public RateUsModalStarted rateUsModalStarted { get; set; }
	[Inject]
	public RateUsAnimationOutFinished rateUsAnimationOutFinished { get; set; }
	[Inject]
	public NetworkCheck networkCheck { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }

    Animator animator;
    /// <summary>
    /// Its isOn value decides both the stored "NeverShow" flag and the flag sent with every dialog
    /// result.
    /// </summary>
    public Toggle NeverShowToggle;

    protected override void Awake ()
    {
        base.Awake ();
		rateUsModalStarted.AddListener(OnRateUsPopUpStarted);
    }
    protected override void Start ()
    {
        base.Start ();
		rateUsAnimationOutFinished.AddListener(OnRateUsAnimationFinished);

		analytics.RateGameImpressionEvent();
    }

	public void OnClickHandlerClose()
    {
		PlayerPrefs.SetInt("NeverShow", NeverShowToggle.isOn ? 1 : 0);
		rateUsService.DialogResultEvent(RateUsDialogResult.Close, NeverShowToggle.isOn);
        BackAnimation();

        // Only the Close path plays a sound, and it does so after the out animation has been
        // triggered.
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
    }

	public void OnLaterClicked()
    {	
		PlayerPrefs.SetInt("NeverShow", NeverShowToggle.isOn ? 1 : 0);
		rateUsService.DialogResultEvent(RateUsDialogResult.Later, NeverShowToggle.isOn);
		
		// The analytics label depends on the toggle: "CANCELDONTASK" when it is checked and
		// "CANCEL" when it is not.
		analytics.RateGameEvent(NeverShowToggle.isOn ? "CANCELDONTASK" : "CANCEL");

		BackAnimation();
    }
	
    public void OnRateUsClicked()
    {
        // When offline, the no-connection popup is shown and the method returns before anything is
        // saved or reported, so the modal stays open.
        if (!networkCheck.HasInternetConnection()) { 
            networkCheck.ShowNoConnectionPopup();
            return;
        }
        
		PlayerPrefs.SetInt("NeverShow", NeverShowToggle.isOn ? 1 : 0);
		rateUsService.DialogResultEvent(RateUsDialogResult.Rate, NeverShowToggle.isOn);
		analytics.RateGameEvent("RATE");

		BackAnimation();
    }

	private void OnRateUsPopUpStarted()
	{
		if (animator == null)
		{
			animator = base.gameObject.GetComponent<Animator>();
		}
		
		animator.SetTrigger("AnimationIn");
	}

	private void OnRateUsAnimationFinished()
	{
		mapStateModel.AddLevelIndexWhereRateUsShowed(RateUsManager.GetRateUsLevelIndex);
		
		base.gameObject.GetComponent<AppModalView>().Close();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		rateUsModalStarted.RemoveListener(OnRateUsPopUpStarted);
		rateUsAnimationOutFinished.RemoveListener(OnRateUsAnimationFinished);
	}

    /// <summary>
    /// Uses the animator cached by OnRateUsPopUpStarted, so a button handled before the start
    /// signal finds it null.
    /// </summary>
    private void BackAnimation(){

        animator.SetTrigger("AnimationOut");

    }



}
