/*
 * Runs the Facebook gift prompt modal. When the PromptModalStarted signal fires, it either closes
 * the modal at once or shows the gift panel, fills the reward counts and costume images from the
 * "FbConnect" item's reward config, and fires the animator's "open" trigger. Close taps, back
 * presses and a successful social login all fire the "close" trigger, and a successful login also
 * grants the Facebook rewards first. When PromptAnimationOutFinished fires, the prompt level index
 * is recorded on the map state and the hosting AppModalView is closed. The animator is cached only
 * by the start handler, so BackAnimation depends on that handler having run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using UnityEngine.Purchasing;

public class ModalPopupPrompt : BaseModalView, IBackButtonListener
{
    [Inject]
    public NetworkCheck networkCheck { get; set; }
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    [Inject]
    public SocialStateModel socialStateModel { get; set; }
    [Inject]
    public PromptModalStarted promptStarted { get; set; }
    [Inject]
    public ISocialNetworkService facebookService { get; set; }
    [Inject]
    public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }
    [Inject]
    public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }
    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }
    [Inject]
    public RewardItemConfigModel rewardItemConfigModel { get; set; }
    [Inject]
    public ItemServices itemServices { get; set; }
    [Inject]
    public GeneralServices generalServices { get; set; }
    [Inject]
    public IStoreManager storeManager { get; set; }
    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public SpriteStorage SpriteStorage { get; set; }
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

	/// <summary>
	/// Stays null until OnPromptPopUpStarted fetches it, and that null check also gates the
	/// one-time reward text and image setup.
	/// </summary>
	Animator animator;
    
    public GameObject faceBookGift;
    public GameObject sale;
    public Image rewardUnlockItemImageHolder;
    public Image rewardUnlockItemImageHolder2;
    public Text rewardUnlockItemText;

    public Text rewardSoftCurrencyNumberText;
    public Text rewardHardCurrencyNumberText;
    public Text rewardTokenNumberText;
    public GameObject rewardTokenImgHolder;
    public Text bottomDescription;
    public GameObject fbButton;
    
    /// <summary>
    /// Every entry is switched on when the Facebook rewards have already been received.
    /// </summary>
    public GameObject[] checkMarks;


    Vector3 scaleDownThirtyPct = new Vector3 (0.7f, 0.7f, 0.7f);

    protected override void Awake ()
    {
        base.Awake ();
        // This listener is added in Awake and removed only in OnDestroy, so it is not tied to the
        // enable state the way the login listener is.
        promptStarted.AddListener(OnPromptPopUpStarted);
    }

    protected override void Start()
    {
        base.Start();
        promptAnimationOutFinished.AddListener(OnPromptAnimationFinished);
        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        promptStarted.RemoveListener(OnPromptPopUpStarted);
        promptAnimationOutFinished.RemoveListener(OnPromptAnimationFinished);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The login listener follows OnEnable/OnDisable, so a login that completes while this view
        // is disabled grants nothing through OnLogin.
        socialLoginCompletedSignal.AddListener(OnLogin);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        socialLoginCompletedSignal.RemoveListener(OnLogin);
    }

    public void ShowFacebookGiftPanel()
    {
        OffAllPanels();

        faceBookGift.SetActive(true);
    }

    public void ShowSalePanel()
    {
        OffAllPanels();

        sale.SetActive(true);
    }

    //******************************New social login on prompt********************//

    public void OnFacebookButtonClick()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
        
        // Login is attempted only when online and not already logged in as the stored facebookId;
        // otherwise the tap only plays the sound.
        if (networkCheck.HasInternetConnection() && !IsLoggedInAndVerified())
        {
            facebookService.Login();
                
            analytics.UIInteractionEvent("Claim Gift!", "Facebook Gift");
        }
    }

    public void OnCloseButtonClick()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
                
        BackAnimation();
    }

    private void OnPromptPopUpStarted(bool showFbprompt, bool fbRewardsAlreadyReceived)
    {
        if (showFbprompt)
        {
            // If FbConnect is owned and in use but the rewards are not flagged as received, the
            // modal closes immediately and no open animation runs.
            if (inventoryStateModel.HasItem("FbConnect") && inventoryStateModel.ItemInUse("FbConnect") && !fbRewardsAlreadyReceived)
            {
                base.gameObject.GetComponent<AppModalView>().Close();
                return;
            }
            ShowFacebookGiftPanel();
        }

        // This check is independent of showFbprompt: it swaps the description, ticks every check
        // mark and hides the Facebook button.
        if (fbRewardsAlreadyReceived)
        {
            bottomDescription.text = "Facebook Rewards";

            for (int i = 0; i < checkMarks.Length; i++)
			{
                checkMarks[i].SetActive(true);
            }
            
            fbButton.SetActive(false);
        }

        // The reward fields are filled only on the first start, because the animator becomes
        // non-null afterwards; later starts reuse the values already shown.
        if (animator == null)
        {
            animator = base.gameObject.GetComponent<Animator>();

            ItemConfigData newItemData = itemConfigModel.GetItem("FbConnect");

            RewardItemConfigData rewardData = rewardItemConfigModel.GetItemById(newItemData.itemTypeKey);
            foreach (GameElementData reward in rewardData.rewards)
            {
                switch (reward.type)
                {
                    case GameElementType.Currency:
                        // The reward key is parsed by enum name, so a key that names no Currency
                        // member makes Enum.Parse throw.
                        Currency rewardCurrency = (Currency)(int)Enum.Parse(typeof(Currency), reward.key);
                        if (rewardCurrency == Currency.SOFT)
                        {
                            // PadLeft gives at least two digits: a value of 5 shows "x05", and 150
                            // shows "x150".
                            rewardSoftCurrencyNumberText.text = "x" + reward.value.ToString().PadLeft(2, '0');
                        }
                        else if (rewardCurrency == Currency.HARD)
                        {
                            rewardHardCurrencyNumberText.text = "x" + reward.value.ToString().PadLeft(2, '0');
                        }
                        break;
                    case GameElementType.Item:
                        ItemConfigData rewardItemCfg = itemConfigModel.GetItem(reward.key);

                        // TaffyCostumes fill only the second image, TomCostumes fill the first
                        // image and the title, and items in any other category leave the UI
                        // unchanged.
                        if (rewardItemCfg.category == "TaffyCostumes")
                        {
                            rewardUnlockItemImageHolder2.sprite = SpriteStorage.Get(itemServices.GetPropertyFromItemDataById(rewardItemCfg, "promptImage"));
                        }

                        if(rewardItemCfg.category == "TomCostumes"){
                            rewardUnlockItemImageHolder.sprite = SpriteStorage.Get(itemServices.GetPropertyFromItemDataById(rewardItemCfg, "promptImage"));
                            rewardUnlockItemText.text = itemServices.GetPropertyFromItemDataById(rewardItemCfg, "promptTitle");
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        // This trigger is reached on every start except the early-close path above.
        animator.SetTrigger("open");
    }


    private void BackAnimation()
    {
        animator.SetTrigger("close");
    }

    private void OffAllPanels()
    {
        faceBookGift.SetActive(false);
        sale.SetActive(false);
    }

    private void OnPromptAnimationFinished()
    {
		// Records PromptManager.GetPromptLevelIndex on the map state before the modal is closed.
		mapStateModel.AddLevelIndexWhereFBookShowed(PromptManager.GetPromptLevelIndex);

        base.gameObject.GetComponent<AppModalView>().Close();
    }

    private void OnLogin(bool isSuccess, string message)
    {
        if (isSuccess)
        {
            generalServices.GiveTheFbRewardsToPlayer();
            BackAnimation();
            // Unsubscribing after the first success stops a later login event from granting the
            // rewards again while this view is still enabled.
            socialLoginCompletedSignal.RemoveListener(OnLogin);
        }
    }

    private bool IsLoggedInAndVerified()
    {
        // The user counts as verified only if the service is logged in and its UserId equals the
        // facebookId in the social state, so a login under a different account lets the button try
        // again.
        return facebookService.IsLoggedIn && socialStateModel.GetState().facebookId == facebookService.UserId;
    }


    public override bool HandleBackButtonPress()
    {
		// Always returns true, so the back press is consumed here.
		base.HandleBackButtonPress();
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);

        BackAnimation();
        return true;
    }
}
