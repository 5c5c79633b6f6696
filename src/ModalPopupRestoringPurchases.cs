/*
 * Runs the restoring-purchases modal, which has no animation. It closes its AppModalView when
 * RestoringPurchasesCloseModal fires, when the close or back button is pressed, or on any
 * application focus change. Its start-signal handler is empty, so opening the modal changes
 * nothing here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using UnityEngine.Purchasing;

public class ModalPopupRestoringPurchases : BaseModalView, IBackButtonListener
{
	[Inject]
	public RestoringPurchasesPopupModalStarted restoringPurchasesPopupModalStarted { get; set; }
	[Inject]
	public RestoringPurchasesCloseModal restoringPurchasesCloseModal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    Animator animator;

    protected override void Awake ()
    {
        base.Awake ();
        restoringPurchasesPopupModalStarted.AddListener(OnRestoringPurchasesPopupModalStarted);
        // The close signal lets code outside this view dismiss the popup once restoring has
        // finished.
        restoringPurchasesCloseModal.AddListener(ClosePopup);

    }
    protected override void Start ()
    {
    }

	protected override void AddListeners ()
	{
	}
	
	/// <summary>
	/// Both subscriptions made in Awake are removed here; OnDestroy only calls the base method.
	/// </summary>
	protected override void RemoveListeners ()
	{
		restoringPurchasesPopupModalStarted.RemoveListener(OnRestoringPurchasesPopupModalStarted);
		restoringPurchasesCloseModal.RemoveListener(ClosePopup);
    }
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void OnClickHandlerClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
        
        ClosePopup();
	}
	
	public void OnRestoringPurchasesPopupModalStarted()
	{
	}

    public void ClosePopup()
	{
		base.gameObject.GetComponent<AppModalView>().Close();
	}
	
    public void SubscribeToBackButtonEvent()
    {
    }
    
    public void UnSubscribeFromBackButtonEvent()
    {
    }
    
    public bool HandleBackButtonPress()
    {
        ClosePopup();
		// Always returns true, consuming the back press.
		return true;
	}

    /// <summary>
    /// The inFocus argument is ignored, so both losing and regaining focus close the popup.
    /// </summary>
    private void OnApplicationFocus(bool inFocus)
    {
        ClosePopup();
    }
}
