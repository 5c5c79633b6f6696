/*
 * Runs a mystery box reward modal from box selection through opening, optional ad-doubling and
 * closing. SetData reads the first reward, fills the prize text and icon, records the reward for
 * analytics and dispatches modalMysteryBoxRewardStarted, whose listener resets both screens and
 * starts the chosen box's idle animation. A first tap or back press opens the box;
 * mysteryBoxIsOpenFinished then shows the second screen and, two seconds later, grows the buttons
 * through the per-frame updater delegate. A tap after that plays the modal's out animation and
 * reports analytics, and the out-finished signal closes the modal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using TabTale;
using TabTale.Publishing;

using ParticleSystem = UnityEngine.ParticleSystem;


public class ModalMysteryBoxRewardView : BaseModalView, IBackButtonListener, IModalDataReceiver<MysteryBoxData>
{
	/// <summary>
	/// Scale units added per second while items grow in; at 10, an item at scale 0 reaches full
	/// size in about 0.1 s.
	/// </summary>
	private float showingSpeed = 10; 

	[Inject]
	public NetworkCheck networkCheck { get; set; }

	[Inject]
	public RewardService rewardService { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	[Inject]
	public RewardedAdReadySignal rewardedAdReadySignal { get; set; }

	[Inject]
	public RewardedAdResultSignal rewardedAdResultSignal { get; set; }

	[Inject]
	public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }

	[Inject]
	public MysteryBoxIsOpenFinished mysteryBoxIsOpenFinished { get; set; }

	[Inject]
	public ModalMysteryBoxRewardStarted modalMysteryBoxRewardStarted { get; set; }

	[Inject]
	public ModalMysteryBoxPrizeListStarted modalMysteryBoxPrizeListStarted { get; set; }

	[Inject]
	public ModalMysteryBoxRewardInFinished modalMysteryBoxRewardInFinished { get; set; }

	[Inject]
	public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public RewardItemConfigModel rewardItemModel { get; set; }

	[Inject]
	public RewardStateModel rewardStateModel { get; set; }

	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }

	[Inject]
	public ProgressStateModel progressStateModel { get; set; }

	[Inject]
	public CollectibleConfigModel collectibleConfigModel { get; set; }

	[Inject]
	public RestrictionVerifier restrictionVerifier { get; set; }

	[Inject]
	public CollectGameElementsSignal collectGameElementsSignal { get; set; }

	[Inject]
	public ItemGroupConfigModel itemGroupConfigModel { get; set; }

	[Inject]
	public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }

	[Inject]
	public ItemServices itemServices { get; set; }

	[Inject]
	public DeltaDNAEventsService analytics { get; set; }

	[Inject]
	public DoubleUpMysteryBoxSignal doubleUpMysteryBoxSignal { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public PlaySoundInAnimation playSoundInAnimation { get; set; }

	[Inject]
	public IRewardedAds iRewaredAds { get; set; }

	[Inject]
	public ModalMysteryBoxPrizeListOutFinished modalMysteryBoxPrizeListOutFinished { get; set; }

	/// <summary>
	/// Set by SelectBox; picks which glitter effect plays or stops and is sent when the prize list
	/// opens.
	/// </summary>
	private string MysteryBoxConfigID = "MysteryBoxNormal";

	public enum MysteryBoxType { NORMAL, PREMIUM }

	public GameObject firstSreen;
	public GameObject secondSreen;
	public Sprite itemIcon;
	public Text prizeAmount;
	public Text needMoreCollectablesTxt;
	
	public GameObject rewardIconHolder;
	private MysteryBoxData mbData;
	private GameObject tapSign;
	public GameObject normalBox;
	public GameObject premiumBox;


	public List<GameObject> fadeInItems;
	public Animator rewardShowOff;

	public UnityEngine.UI.Button PrizesBtnOrange;


	
	private GameObject centarPzie;
	private GameObject continueTite;
	private Text descriptionTiteText;
	private GameObject btnGreenDouble;
	private GameObject btnOrangePrize;

	private GameObject descriptionTiteGObj;

	private ParticleSystem fxStarsNormalBox;
	private ParticleSystem fxStarsPremiumBox;

	/// <summary>
	/// Update calls updater every frame; Awake adds Idle so it is never empty, and the grow-in and
	/// count-up steps add and remove themselves.
	/// </summary>
	private delegate void Updater();

	private Updater updater;
	/// <summary>
	/// Counts, across frames, each time an item is found at full size; the grow-in stops once this
	/// total reaches fadeInItems.Count.
	/// </summary>
	private int i;

	private Animator animator;
	/// <summary>
	/// False until the grow-in finishes; OpenBoxAndCloseView uses it to choose between opening the
	/// box and closing the view.
	/// </summary>
	private bool closeAndCollec;
	/// <summary>
	/// Seconds the doubled count-up takes to reach its final value.
	/// </summary>
	private float countUpAnimDuration = 1;
	
	private UnityEngine.GameObject selectedBox;

	List<GameElementData> konwMysteryRewardForCollect;

	private int tempScore;
	private int tempDoubleScore;
	private float countUpCount;

	/// <summary>
	/// Once true, ad readiness updates no longer touch the double button, and analytics reports the
	/// reward as doubled.
	/// </summary>
	private bool isDoubled;

	private bool isSomethingUnlocked;

	private UnityEngine.UI.Button displayTap;

	private List<VirtualCurrencyData> virtualCurencyRewardList = new List<VirtualCurrencyData> ();
	private List<TransactionItemData> transactionItemRewardList = new List<TransactionItemData> ();

	/// <summary>
	/// Suffix shown after the number during the doubled count-up; stays empty if no branch in
	/// CollectDoubleReward sets it.
	/// </summary>
	private string typeOfrevard = string.Empty;

	/// <summary>
	/// Group holding the item unlocked last; the last group listing that item wins.
	/// </summary>
	private string unlockGroupId = string.Empty;

	private MysteryBoxType reciveItemType = MysteryBoxType.PREMIUM;




	/// <summary>
	/// Must run before the started signal's listener, since that listener picks the box from
	/// reciveItemType. Only rewards[0] is read, so an empty rewards list throws.
	/// </summary>
	public void SetData(MysteryBoxData data)
	{
		string configId = rewardItemModel.GetConfig (data.rewardItemId).rewardConfigId;


		// Only these two config ids give the normal box; any other id gives the premium box.
		if (configId == "MysteryBoxNormal" || configId == "MysteryBoxTutorial")
			reciveItemType = MysteryBoxType.NORMAL;
		else
			reciveItemType = MysteryBoxType.PREMIUM;


		mbData = data;

		ItemConfigData rewardItem;
		AssetData tmpAD;

		string imageId = String.Empty;

		string key = data.rewards [0].key;

		// Per-showing state is cleared here so a reused modal does not keep the previous box's
		// unlock text, doubling or reward lists.
		needMoreCollectablesTxt.text = string.Empty;

		isDoubled = false;
		isSomethingUnlocked = false;

		virtualCurencyRewardList.Clear ();
		transactionItemRewardList.Clear ();

		// Item rewards show a token image when the reward item id contains "Token", else a soft or
		// hard currency image.
		if (data.rewards [0].type == GameElementType.Item) {
			rewardItem = itemConfigModel.GetItem(key);

			if (rewardItem != null && data.rewardItemId.Contains("Token")) {
				itemServices.SetImageOnItemHolder (rewardIconHolder,"tom_token");
				rewardIconHolder.transform.FindChild("tom_token").GetComponent<RectTransform>().SetSize(new Vector2(666f,666f));
				prizeAmount.text = data.rewards [0].value + " TOKEN!";
			}
			else{

				tmpAD = itemConfigModel.GetAsset (data.rewardItemId, "itemIconImage");
				imageId = (itemConfigModel.GetItemTypeKey (key) != "SOFT") ? "hard_currency_mystery_box" : "soft_currency_mystery_box";
				itemServices.SetImageOnItemHolder (rewardIconHolder, imageId);
				rewardIconHolder.transform.FindChild(imageId).GetComponent<RectTransform>().SetSize(new Vector2(666f,666f));
				// Any type key other than "SOFT" counts as cash; for example value 50 with "SOFT"
				// shows "50 COINS! ".
				prizeAmount.text = data.rewards [0].value + ((itemConfigModel.GetItemTypeKey (key) != "SOFT") ? " CASH! " : " COINS! ");
			}
			
			
			TransactionItemData transactionItemData = new TransactionItemData(data.rewards[0].value, data.rewards[0].key, data.rewards[0].type.ToString());
			transactionItemRewardList.Add(transactionItemData);
		}
		else if (data.rewards [0].type == GameElementType.State) {
			// State rewards are collectibles; CheckForItemUnlock sets the text and icon and may
			// grant an unlocked item.
			CheckForItemUnlock(data.rewards);
			TransactionItemData transactionItemData = new TransactionItemData(data.rewards[0].value, data.rewards[0].key, data.rewards[0].type.ToString());
			transactionItemRewardList.Add(transactionItemData);
		} else if ( data.rewards[0].type == GameElementType.Virtual) {

			// Virtual rewards get a generic icon and are recorded in the virtual currency list
			// instead of the item list.
			itemServices.SetImageOnItemHolder (rewardIconHolder,"default_reward");

			prizeAmount.text =  "Currency" ;
			
			VirtualCurrencyData rewardCurrencyData = new VirtualCurrencyData(data.rewards[0].value, data.rewards[0].key, "GRIND");
			virtualCurencyRewardList.Add(rewardCurrencyData);
		}
	

		modalMysteryBoxRewardStarted.Dispatch();
	}


	/// <summary>
	/// ResetState runs here so both screens start in their hidden-button state before the first
	/// showing.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.updater += this.Idle;
		this.ResetState();
	}


	protected override void Start()
	{
		base.Start();
	}



	protected override void OnEnable()
	{
		base.OnEnable();

		rewardedAdReadySignal.AddListener(OnAdIsReady);

		modalMysteryBoxRewardStarted.AddListener (OnStartedMysteryBoxReward);
		modalMysteryBoxRewardInFinished.AddListener (OnAnimationInMysteryBoxReward);
		modalMysteryBoxRewardOutFinished.AddListener (OnAnimationOutMysteryBoxReward);


		mysteryBoxIsOpenFinished.AddListener (BoxIsOpenShowReward);

		playSoundInAnimation.AddListener (PlayFX);

		modalMysteryBoxPrizeListOutFinished.AddListener (ReActivePrizeBut);
	}
	
	/// <summary>
	/// Besides undoing OnEnable, this stops the shake loop and cancels a pending
	/// AddingButtonsToZoom so neither outlives the view.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();

	

		rewardedAdReadySignal.RemoveListener(OnAdIsReady);

		modalMysteryBoxRewardStarted.RemoveListener (OnStartedMysteryBoxReward);
		modalMysteryBoxRewardInFinished.RemoveListener (OnAnimationInMysteryBoxReward);
		modalMysteryBoxRewardOutFinished.RemoveListener (OnAnimationOutMysteryBoxReward);


		mysteryBoxIsOpenFinished.RemoveListener (BoxIsOpenShowReward);

		collectGameElementsSignal.RemoveListener(OnDoubleRewardCollected);

		playSoundInAnimation.RemoveListener (PlayFX);

		soundManager.StopSound (CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main);

		CancelInvoke ("AddingButtonsToZoom");


		modalMysteryBoxPrizeListOutFinished.RemoveListener (ReActivePrizeBut);
	}


	private void Update()
	{
		this.updater();
	}


	private void ReActivePrizeBut(){
	}


	/// <summary>
	/// The reward image goes back to the map holder when the loaded scene is "Map", else to the
	/// level holder.
	/// </summary>
	void ReturnRewardImageOnReturnPoint(){
		if (Application.loadedLevelName == "Map") {
			itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(rewardIconHolder);
		}else{
			itemServices.levelImagesHolder.ReturnImageFromHolderToReturnPoint(rewardIconHolder);
		}
	}


	/// <summary>
	/// multi only scales the shown count; for example value 3 and multi 2 show "6X " followed by
	/// the collectible name.
	/// </summary>
	void CheckForItemUnlock(List<GameElementData> rewards , int multi = 1)
	{
		AssetData tmpAD;
		string imageId = String.Empty;

		string key = rewards [0].key;


		CollectibleConfigData collectible = collectibleConfigModel.GetConfig(key);

		prizeAmount.text = (rewards[0].value*multi).ToString()+"X "+ collectible.name;

		List<AssetData> assets = collectibleConfigModel.GetAssets(key);

		// this is here because in one case the asset key for the collectable iss different 
		if (key == "SunglassesTokenCharselection")
		{
			// First throws if the collectible has no asset with the expected id.
			tmpAD = assets.First(ass => ass.id == "MysteryBoxIconBig");
		}
		else
		{
			tmpAD = assets.First(ass => ass.id == "rewardImage");
		}

		imageId = tmpAD.value;

		itemServices.SetImageOnItemHolder (rewardIconHolder, imageId);

		// Each item whose restrictions mention this collectible is checked: if its full
		// restriction set passes and it is not owned, one is granted; if owned, a note is shown;
		// otherwise the remaining count is shown.
		foreach (ItemConfigData item in itemConfigModel.GetAllItems()) {


			if (item.restrictions == null || item.restrictions.Count <= 0)
			{
				continue;
			}


			foreach(GameElementData restriction in item.restrictions){

				if(restriction.key == key){

					bool match = restrictionVerifier.VerifyRestrictions(itemConfigModel.GetRestrictions(item.id));
					
					if(match){
						if(!inventoryStateModel.HasItem(item.id)){

							// Granting writes to the inventory, so SetData and a successful double
							// for the same box each run this check.
							inventoryStateModel.IncreaseQuantity(item.id, 1);
							
							AssetData icon = itemConfigModel.GetAsset(item.id, "rewardImage");
							
							itemServices.SetImageOnItemHolder(rewardIconHolder, icon.value);

						

							ReturnRewardImageOnReturnPoint();
							
							List<ItemGroupConfigData> allGroups = itemGroupConfigModel.GetAllGroups();
							// break leaves only the inner loop, so a later group listing the same
							// item overwrites unlockGroupId.
							foreach(ItemGroupConfigData group in allGroups){
								foreach(string groupItem in group.items){
									if(groupItem == item.id){
										unlockGroupId = group.id;
										break;
									}
								}
							}
							
							needMoreCollectablesTxt.text = item.name +" unlocked";
							TransactionItemData[] rewardedItems = { 
								new TransactionItemData(1, item.id, unlockGroupId) 
							};

							analytics.RewardCollectedEvent("UNLOCKED BY COLLECTIBLES IN MYSTERY BOX",rewardedItems,new VirtualCurrencyData[]{},false);

						}else{

							needMoreCollectablesTxt.text = "You allready unlocked "+item.name;
						}
					}else{
						int currentCount = progressStateModel.GetProgress(key).value;
						// The needed count comes from the item's first restriction; for example
						// needed 10 and progress 7 show "You need 3X more to unlock".
						int neededCount = item.restrictions[0].value;
						int collectcount = neededCount - currentCount;
						needMoreCollectablesTxt.text = "You need "+ collectcount + "X more to unlock "+ item.name;
						Debug.Log("YOU CURRENTLY HAVE "+ currentCount +" / "+neededCount+ "  " + restriction.key);
					}
				}
			}
		}


	}
	



	/// <summary>
	/// Shows exactly one box, keeps the config id in step with it and returns the box for the
	/// animation helpers.
	/// </summary>
	private GameObject SelectBox(MysteryBoxType box){
		if (box == MysteryBoxType.NORMAL) {
			selectedBox = normalBox;
			normalBox.SetActive(true);
			premiumBox.SetActive(false);
			MysteryBoxConfigID = "MysteryBoxNormal";
		}
		if (box == MysteryBoxType.PREMIUM) {
			selectedBox = premiumBox;
			premiumBox.SetActive(true);
			normalBox.SetActive(false);
			MysteryBoxConfigID = "MysteryBoxPremium";
		}


		return selectedBox;
	}



	private void PlayIdleBoxAnimation(UnityEngine.GameObject box){
		Animator animator = null;

		if (animator == null) { 

				animator = box.gameObject.GetComponent("Animator") as UnityEngine.Animator;
			
		};	



		animator.SetTrigger("AnimationIn");
	}

	/// <summary>
	/// Clears pending triggers on both boxes so one left from an earlier showing cannot fire when
	/// the box is shown again.
	/// </summary>
	void ResetIdleBoxAnimation(){

		Animator animator = null;

		animator = normalBox.gameObject.GetComponent("Animator") as UnityEngine.Animator;

		animator.ResetTrigger("AnimationIn");

		animator = null;

		animator = premiumBox.gameObject.GetComponent("Animator") as UnityEngine.Animator;
		
		animator.ResetTrigger("AnimationIn");
	}


	/// <summary>
	/// The shake loop started by PlayFX stops here, before the box's out animation.
	/// </summary>
	private void PlayOpenBoxAnimation(UnityEngine.GameObject box){

		Animator animator = null;
		if (animator == null) { 

			animator = box.gameObject.GetComponent("Animator") as UnityEngine.Animator;
			
		};

		soundManager.StopSound (CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main);

		animator.SetTrigger("AnimationOut");
	}

	void ResetOpenBoxAnimation(){

		Animator animator = null;
		
		animator = normalBox.gameObject.GetComponent("Animator") as UnityEngine.Animator;
		
		animator.ResetTrigger("AnimationOut");
		
		animator = null;
		
		animator = premiumBox.gameObject.GetComponent("Animator") as UnityEngine.Animator;
		
		animator.ResetTrigger("AnimationOut");
	}


	/// <summary>
	/// The effect follows MysteryBoxConfigID, so SelectBox must have run first.
	/// </summary>
	private void PlayFxAnimation(){

		if (MysteryBoxConfigID == "MysteryBoxNormal") {
			fxStarsNormalBox.Play();	
			fxStarsNormalBox.startLifetime = fxStarsNormalBox.startLifetime;
		}else{
			fxStarsPremiumBox.Play();
			fxStarsPremiumBox.startLifetime = fxStarsPremiumBox.startLifetime;
		}
	}
	
	void ResetFxAnimation(){
		if (MysteryBoxConfigID == "MysteryBoxNormal") {
			fxStarsNormalBox.Stop();	
		}else{
			fxStarsPremiumBox.Stop();
		}
	}


	
	/// <summary>
	/// Each showing starts from ResetState; the modal's Animator is fetched once and cached in the
	/// field.
	/// </summary>
	void OnStartedMysteryBoxReward ()
	{
		ResetState ();
			
		if (animator == null) animator = this.gameObject.GetComponent("Animator") as UnityEngine.Animator;
			
		animator.SetTrigger("AnimationIn");



		PlayIdleBoxAnimation (SelectBox (reciveItemType));
	}
	
	void OnAnimationInMysteryBoxReward()
	{
	}
	
	/// <summary>
	/// The reward image must go back to its holder before the modal closes.
	/// </summary>
	void OnAnimationOutMysteryBoxReward (){
		ReturnRewardImageOnReturnPoint();	
		this.gameObject.GetComponent<TabTale.AppModalView>().Close();
	}
	
	/// <summary>
	/// Runs from Awake and at each start: first screen on, second off, buttons at scale zero so the
	/// grow-in can enlarge them, and animation triggers cleared.
	/// </summary>
	private void ResetState()
	{
		closeAndCollec = false;
		i =0;


		displayTap = this.GetComponent<Button>();

		displayTap.interactable = true;



		fxStarsNormalBox = (firstSreen.transform.FindChild ("LaunchboxNormal/FX-MisteryBoxFix/glitter")).gameObject.GetComponent( "ParticleSystem" ) as ParticleSystem;
		fxStarsPremiumBox = (firstSreen.transform.FindChild ("LaunchboxPremium/FX-MisteryBoxFix/glitter")).gameObject.GetComponent( "ParticleSystem" ) as ParticleSystem;

		
		firstSreen.SetActive (true);

		tapSign = firstSreen.transform.FindChild ("TAP").gameObject;
		tapSign.SetActive (true);


		btnOrangePrize = secondSreen.transform.FindChild ("PRIZES_BTN(ORANGE)").gameObject;
		btnOrangePrize.transform.localScale = Vector3.zero;

		btnGreenDouble = secondSreen.transform.FindChild ("DOUBLEREWARD_BTN(GREEN)").gameObject;
		btnGreenDouble.SetActive (true);
		btnGreenDouble.transform.localScale = Vector3.zero;
		UnityEngine.UI.Button doubleButton = btnGreenDouble.GetComponent<UnityEngine.UI.Button> ();
		
		// The double button is usable only when an ad is ready and the network check passes;
		// OnAdIsReady can change this later.
		if (iRewaredAds.IsAdReady()  &&  networkCheck.HasInternetConnection()) {
			doubleButton.interactable = true;	
		}else{
			doubleButton.interactable = false;	
		}

		descriptionTiteGObj = secondSreen.transform.FindChild ("MaskImage/THERESTFORITEM").gameObject;
		descriptionTiteText = descriptionTiteGObj.GetComponent<UnityEngine.UI.Text> ();

		continueTite = secondSreen.transform.FindChild ("CONTINUE").gameObject;
		continueTite.transform.localScale = Vector3.zero;

		rewardShowOff.ResetTrigger("AnimationIn");

		ResetIdleBoxAnimation ();
		ResetOpenBoxAnimation ();
		ResetFxAnimation ();

		secondSreen.SetActive (false);
	}

	/// <summary>
	/// Added by AddingButtonsToZoom; each frame grows every fadeInItems entry by deltaTime ×
	/// showingSpeed on x and y until x reaches 1, then removes itself, re-enables the tap and
	/// allows closing.
	/// </summary>
	private void FadeInItesOnScreen()
	{

		if (i < fadeInItems.Count) {

			foreach(GameObject obj in fadeInItems){
				
				Vector3 objSize = obj.transform.localScale;
				
				if (objSize.x < 1) {
					
					obj.transform.localScale = new Vector3 (obj.transform.localScale.x + Time.deltaTime * showingSpeed, 
					                                        obj.transform.localScale.y + Time.deltaTime * showingSpeed, 
					                                        1);
				} else {
					
					obj.transform.localScale = Vector3.one;
					i++;
				}	
			}	
		} else {
			updater -= this.FadeInItesOnScreen;
			displayTap.interactable = true;
			closeAndCollec = true;
		}
	}


	/// <summary>
	/// fraction is elapsed time over duration, capped at 1; for example after 0.35 s of 1 s with a
	/// target of 100 the text reads "35 COINS!".
	/// </summary>
	private void ScoreDoubleCountVisualDisplay()
	{
		countUpCount += Time.deltaTime;

		float fraction = Math.Min(countUpCount / countUpAnimDuration, 1);

		prizeAmount.text =  string.Concat ( Math.Floor(fraction*tempDoubleScore) , typeOfrevard );

		// The cap makes fraction exactly 1 at the end, so this check always ends the count-up.
		if (fraction == 1) {
			
			this.updater -= this.ScoreDoubleCountVisualDisplay;
		}
	}



	/// <summary>
	/// Listener for the open-finished signal that MysteryBoxAnimatorDispatch.OpenBoxFinish
	/// dispatches; buttons start growing two seconds after the reward appears.
	/// </summary>
	private void BoxIsOpenShowReward()
	{
		secondSreen.SetActive (true);
		rewardShowOff.SetTrigger("AnimationIn");

		soundManager.PlaySound (CustomSoundMapping.Map.GiftOpen, SoundLayer.Main,false);

		Invoke ("AddingButtonsToZoom", 2);
	}

	void AddingButtonsToZoom(){
		// Removing before adding keeps a second call from subscribing the grow-in twice.
		this.updater -= this.FadeInItesOnScreen;
		this.updater += this.FadeInItesOnScreen;
	}


	private void OnAdIsReady(bool active){
		if (isDoubled) return;
		btnGreenDouble.GetComponent<UnityEngine.UI.Button> ().interactable = active;
		btnGreenDouble.SetActive (active);
	}

	/// <summary>
	/// Added on a double-button click and removed at the end whatever the result, so each click
	/// handles one ad result.
	/// </summary>
	private void CollectDoubleReward(bool watch , GameElementData reward)
	{

		if (watch == true) {

			analytics.RVWatchedEvent("MYSTERY BOX MODAL");

			btnGreenDouble.SetActive (false);

			isDoubled = true;

			// The doubled reward is dispatched with mbData here; the lists below only change what
			// analytics reports.
			doubleUpMysteryBoxSignal.Dispatch(mbData);

			if (reward.type == GameElementType.Item) {	
				if (itemConfigModel.GetItemTypeKey (mbData.rewards [0].key) == "SOFT") {
					typeOfrevard = " COINS!";	
				}else if(itemConfigModel.GetItemTypeKey (mbData.rewards [0].key) == "HARD"){
					typeOfrevard = " CASH!";	
				}else if(mbData.rewardItemId.Contains("Token")){
					typeOfrevard = " TOKEN!";	
				}

				tempScore = mbData.rewards[0].value; 
				// Item rewards count up to twice the value and replace the item list entry; for
				// example 40 coins becomes 80.
				tempDoubleScore = tempScore *2;

				countUpCount = 0;

				updater -= ScoreDoubleCountVisualDisplay;
				updater += ScoreDoubleCountVisualDisplay;


				transactionItemRewardList.Clear ();

				TransactionItemData transactionItemData = new TransactionItemData (tempDoubleScore, reward.key, reward.type.ToString ());

				transactionItemRewardList.Add (transactionItemData);
			
			}
			
			if (reward.type == GameElementType.State) {
				transactionItemRewardList.Clear ();
				
				// State rewards record a quantity of 2, and the unlock check runs again with multi
				// 2.
				TransactionItemData transactionItemData = new TransactionItemData (2, reward.key, reward.type.ToString ());
				
				transactionItemRewardList.Add (transactionItemData);
				
				CheckForItemUnlock (mbData.rewards, 2);
			}
			
			// Reported here for the doubled reward and again when the view closes.
			ReportToAnalytics ();
		}
		rewardedAdResultSignal.RemoveListener(CollectDoubleReward);
		}
	
	private void OnDoubleRewardCollected(List<GameElementData> rewards){
		btnGreenDouble.SetActive (false);
		collectGameElementsSignal.RemoveListener(OnDoubleRewardCollected);
	}
	
	/// <summary>
	/// Running updaters are removed before the out animation; the close happens in
	/// OnAnimationOutMysteryBoxReward.
	/// </summary>
	private void BackAnimation(){
		updater -= this.ScoreDoubleCountVisualDisplay;
		updater -= this.FadeInItesOnScreen;

		animator.SetTrigger("AnimationOut");
	}

	/// <summary>
	/// First call opens the box; once the grow-in has set closeAndCollec, the next call closes and
	/// reports.
	/// </summary>
	private void OpenBoxAndCloseView(){

		if (closeAndCollec) {
			closeAndCollec = false;
			BackAnimation ();			
			ReportToAnalytics ();

		} else {
			
			tapSign.SetActive (false);
			PlayFxAnimation ();
			PlayOpenBoxAnimation (SelectBox (reciveItemType ));
		}
	}

	private void Idle()
	{

	}

	private void ReportToAnalytics() {
		analytics.RewardCollectedEvent("MYSTERY BOX REWARD",transactionItemRewardList.ToArray(),virtualCurencyRewardList.ToArray(), isDoubled);
	}

	/// <summary>
	/// Triggered by the playSoundInAnimation signal; the loop runs until PlayOpenBoxAnimation or
	/// OnDisable stops it.
	/// </summary>
	void PlayFX ()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main,false);
	}
	
	#region IBackButtonListener implementation
	
	public void SubscribeToBackButtonEvent()
	{
		
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{
		
	}
	
	/// <summary>
	/// Back acts like a tap, but displayTap is not disabled; always returns true.
	/// </summary>
	public bool HandleBackButtonPress()
	{
		OpenBoxAndCloseView();
		
		return true;
	}
	
	#endregion


	#region  UI BUTTONS
	public void OnDiplayTapClicked()
	{
		// Disabled so repeated taps are ignored until ResetState or the end of the grow-in enables
		// it again.
		displayTap.interactable = false;

		OpenBoxAndCloseView();

	}

	public void OnDoubleButtonCliced()
	{
		// Offline shows a popup and subscribes nothing, so no ad result is handled.
		if (!networkCheck.HasInternetConnection()) {
			networkCheck.ShowNoConnectionPopup();
			return;
		} 
		
		// Subscribing before the request ensures the ad result reaches CollectDoubleReward.
		rewardedAdResultSignal.AddListener(CollectDoubleReward);
		requestRewardedAdsSignal.Dispatch(mbData.rewards[0]);
		
	}

	public void OnPrizesButtonCliced()
	{
		AppModalHandle modalInfo = new AppModalHandle ("Prefabs/MysteryBox/MysteryBoxPrizeListView", IModalMaskType.Masked);

		modalityManager.Add (modalInfo, true, true);
	
		// Dispatched after the modal is added, with the config id of the box last chosen by
		// SelectBox.
		modalMysteryBoxPrizeListStarted.Dispatch (MysteryBoxConfigID);
	}


	#endregion


}
