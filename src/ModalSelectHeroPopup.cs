/*
 * Lets the player pick one of two heroes, equipping that hero's costume and switching the other
 * off, then closes through an animation. The started signal fetches the Animator and plays the in
 * animation. Each hero button updates inventory, analytics and the character icon before calling
 * Close, and the anim-out-finished signal then closes the modal view. Close also records that the
 * popup was shown, so that flag is set on every close path, back button included.
 */
using TabTale;
using UnityEngine;

public class ModalSelectHeroPopup : BaseModalView, IBackButtonListener
{
	[Inject]
	public InventoryStateModel InventoryStateModel { get; set; } 

	[Inject]
	public SoundManager SoundManager { get; set;}

	[Inject] 
	public ModalSelectHeroPopupStarted ModalSelectHeroPopupStarted { get; set;}
	
	[Inject] 
	public ModalSelectHeroPopupAnimationOutFinished ModalSelectHeroPopupAnimationOutFinished { get; set;}
	
	[Inject]
	public DeltaDNAEventsService Analytics { get; set; }

	[Inject]
	public UpdateCharacterIcon UpdateCharacterIcon { get; set;}

	[Inject]
	public MapStateModel mapStateModel { get; set;}

	/// <summary>
	/// Fetched on the started signal; Close and the Tom handler use it, so they rely on that signal
	/// having run first.
	/// </summary>
	Animator _animator;
	
	public void SubscribeToBackButtonEvent()
	{
		
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{
		
	}
	
	public bool HandleBackButtonPress()
	{
		Close();
		return true;
	}
	
	protected override void Awake()
	{
		base.Awake(); 
		ModalSelectHeroPopupStarted.AddListener(OnModalSelectHeroPopupStarted);
	}
	
	protected override void Start()
	{
		base.Start();
		ModalSelectHeroPopupAnimationOutFinished.AddListener(OnModalSelectHeroPopupAnimationOutFinished);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		ModalSelectHeroPopupStarted.RemoveListener(OnModalSelectHeroPopupStarted);
		ModalSelectHeroPopupAnimationOutFinished.RemoveListener(OnModalSelectHeroPopupAnimationOutFinished);
	}
	#region action listeners
	
	public void OnClickHandlerTom()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		// The global selection is set first, then the other hero's costume is unequipped before
		// this one is equipped, so only one classic costume stays in use.
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;
		
		InventoryStateModel.SetItemUnUsed("CostumeTaffyClassic");

		// The costume is granted only when missing, so its quantity does not grow on repeat
		// selections.
		if (!InventoryStateModel.HasItem("CostumeClassicTom"))
		{
			InventoryStateModel.IncreaseQuantity("CostumeClassicTom", 1);
		}

		InventoryStateModel.SetItemInUse("CostumeClassicTom");

		_animator.SetTrigger("AnimationOut");
		Analytics.CharacterGenderSelectCompleteEvent(GameDefinitions.Cheaters.TOM.ToString());
		Analytics.TutorialStepCompleteEvent("character_selected");

		// The icon refresh is dispatched after the costume switch, so it runs with the new costume
		// already in use.
		UpdateCharacterIcon.Dispatch();
		Close();
	}
	
	public void OnClickHandlerTammy()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TAMMY;
		
		InventoryStateModel.SetItemUnUsed("CostumeClassicTom");

		if (!InventoryStateModel.HasItem("CostumeTaffyClassic"))
		{
			InventoryStateModel.IncreaseQuantity("CostumeTaffyClassic", 1);
		}

		InventoryStateModel.SetItemInUse("CostumeTaffyClassic");

		Analytics.CharacterGenderSelectCompleteEvent(GameDefinitions.Cheaters.TAMMY.ToString());
		Analytics.TutorialStepCompleteEvent("character_selected");

		UpdateCharacterIcon.Dispatch();
		Close();
	}
	#endregion
	
	private void OnModalSelectHeroPopupStarted()
	{
		if (_animator == null)
		{
			_animator = gameObject.GetComponent<Animator>();
		}

		Analytics.CharacterGenderSelectStartEvent();
		Analytics.TutorialStepCompleteEvent("character_select_popup_open");

		_animator.SetTrigger("AnimationIn");
	}
	
	private void OnModalSelectHeroPopupAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView>().Close();
	}
	
	/// <summary>
	/// Starts the out animation; the modal view itself closes only when the anim-out-finished
	/// signal arrives.
	/// </summary>
	public	void Close()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);
		_animator.SetTrigger("AnimationOut");
		mapStateModel.SetSelectHeroPopupShown ();
	}
}
