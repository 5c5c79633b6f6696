/*
 * Shows the outcome of a purchase in a popup that closes itself. A started signal carries the
 * result code, group and currency type, and its handler sets the status text and fires the
 * Animator's in-trigger. The popup then closes on any of three paths: a two-second countdown run
 * down in Update, the OK button, or the back button. Each fires the out-trigger, and the
 * out-finished signal then closes the AppModalView. The animator is cached only by the started
 * handler, so the closing paths rely on that signal having arrived first.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.injector;
using TabTale;


public class ModalBuyNotificationPopup : BaseModalView,  IBackButtonListener
{ 
    [Inject]
    public BuyNotificationPopupStarted buyNotificationPopupStarted{ get; set; }
    
    [Inject]
    public BuyNotificationPopupAnimationInFinished buyNotificationPopupAnimationInFinished{ get; set; }
    
    [Inject]
    public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished{ get; set; }
    
    [Inject]
    public SoundManager soundManager { get; set; }

    public Text buyStatus;
    Animator animator;
    string groupID = string.Empty;

    [HideInInspector]
    public BuyItemResultCode resultCode = BuyItemResultCode.Error;
    [HideInInspector]
    public string insufficientCurrencyType = string.Empty;

    /// <summary>
    /// Seconds left before auto-close; any value at or below zero means no countdown is running.
    /// </summary>
    float countdownTimer = -1;
    static float countdownDuration = 2.0f;
    
    protected override void Awake ()
    {
        base.Awake ();
        // Subscribed in Awake rather than Start, so a started signal dispatched before the first
        // frame still reaches this popup.
        buyNotificationPopupStarted.AddListener(OnShopNotificationPopupStarted);
    }
    
    protected override void Start ()
    {
        base.Start ();
        buyNotificationPopupAnimationInFinished.AddListener(OnBuyNotificationPopupAnimationInFinished);
        buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
    }
    
    protected override void OnDestroy ()
    {
        base.OnDestroy ();
        buyNotificationPopupStarted.RemoveListener(OnShopNotificationPopupStarted);
        buyNotificationPopupAnimationInFinished.RemoveListener(OnBuyNotificationPopupAnimationInFinished);
        buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
    }
    
    public void OnClickHandlerOkButton()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        ClosePopup ();
    }

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        ClosePopup();
        return true;
    }

    private void OnShopNotificationPopupStarted (BuyItemResultCode resultCode, string groupID, string currencyType)
    {
        this.resultCode = resultCode;
        this.groupID = groupID;
        this.insufficientCurrencyType = currencyType;
        if(animator == null) 
        {
            animator = gameObject.GetComponent<Animator>();
        }

        // The free-video reward skips the result switch and does not start the countdown here; its
        // countdown starts only when the in-animation finished signal arrives.
        if(groupID == "FreeVideo")
        {
            buyStatus.text = "Coins reward!";
            animator.SetTrigger("AnimationIn");
        }
        else
        {
            // A result code with no case below leaves the text from the previous showing in place.
            switch (resultCode) 
            {
                case TabTale.BuyItemResultCode.Success:
                    buyStatus.text = "Purchase successful!";
                    break;
                
                case TabTale.BuyItemResultCode.InsufficientCurrency:
                    buyStatus.text = "Not enough cash";
                    break;
                
                case TabTale.BuyItemResultCode.Error:
                    buyStatus.text = "Error";
                    break;

                case TabTale.BuyItemResultCode.InAppPurchaseFailed:
                    buyStatus.text = "Purchase failed!";
                    break;

                case TabTale.BuyItemResultCode.RestrictionsNotMet:
                    buyStatus.text = "Restrictions Not Met";
                    break;
            }
            animator.SetTrigger("AnimationIn");
            // Starts the countdown while the in-animation plays; the in-finished handler later
            // restarts it at the full two seconds.
            countdownTimer = countdownDuration;
        }   
    }

    private void OnBuyNotificationPopupAnimationInFinished()
    {
        countdownTimer = countdownDuration;
    }

    void Update()
    {
        if(countdownTimer > 0.0f)
        {
            // Example: at 60 frames per second about 0.0167 is taken off each frame, so 2.0
            // crosses below zero after roughly 120 frames. The timer is then negative, so
            // ClosePopup fires only once.
            countdownTimer -= Time.deltaTime;
            if (countdownTimer < 0.0f)
            {
                ClosePopup();
            }
        }
    }

    private void ClosePopup()
    {
        animator.SetTrigger("AnimationOut");
    }

    private void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
    {
        gameObject.GetComponent<AppModalView>().Close();
    }
}
