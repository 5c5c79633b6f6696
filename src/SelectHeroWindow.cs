/*
 * A character selection popup. It blocks other clicks from init until it loses focus. Picking Tom
 * or Tammy sets the global selection and marks the other's classic costume unused. The chosen
 * classic costume is granted if missing and marked in use. The choice is then reported to
 * analytics and the popup is closed.
 */
using UnityEngine;
using TabTale;

public class SelectHeroWindow : BaseWindow
{
	#region Injected
	[Inject]
	public InventoryStateModel InventoryStateModel { get; set; }

	[Inject]
	public SoundManager SoundManager { get; set; }

	[Inject]
	public MapStateModel MapStateModel { get; set; }

	[Inject]
	public ModalSelectHeroPopupAnimationOutFinished ModalSelectHeroPopupAnimationOutFinished { get; set; }

	[Inject]
	public DeltaDNAEventsService Analytics { get; set; }
	#endregion

	public override void OnInit()
	{
		base.OnInit();
		Gui.ActivateClickPrevention();
	}

	public override void OnFocused()
	{
		base.OnFocused();

		Analytics.CharacterGenderSelectStartEvent();
	}

	public override void OnUnfocused()
	{
		base.OnUnfocused();
		Gui.DactivateClickPrevention();
	}
	
	public void OnClickHandlerTom()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;

		InventoryStateModel.SetItemUnUsed("CostumeTaffyClassic");

		// The costume is granted only once, so repeated selections don't raise its quantity above
		// one.
		if (!InventoryStateModel.HasItem("CostumeClassicTom"))
		{
			InventoryStateModel.IncreaseQuantity("CostumeClassicTom", 1);
		}

		InventoryStateModel.SetItemInUse("CostumeClassicTom");

		Analytics.CharacterGenderSelectCompleteEvent(GameDefinitions.Cheaters.TOM.ToString());

		Close();
	}
	
	public void OnClickHandlerTammy()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TAMMY;
		
		InventoryStateModel.SetItemUnUsed("CostumeClassicTom");
		
		if(!InventoryStateModel.HasItem("CostumeTaffyClassic"))
		{
			InventoryStateModel.IncreaseQuantity("CostumeTaffyClassic", 1);
		}
		
		InventoryStateModel.SetItemInUse("CostumeTaffyClassic");

		Analytics.CharacterGenderSelectCompleteEvent(GameDefinitions.Cheaters.TAMMY.ToString());

		Close();
	}

	public void Close()
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
		// Hides the popup by the fixed id "SelectHero" rather than this window's Id.
		Gui.HidePopup("SelectHero");
	}
}
