/*
 * Handles the character choice. Each button plays the tap sound, records the chosen character in
 * GameDefinitions and marks the other character's classic costume as unused. It then grants the
 * chosen character's own costume if it is missing, puts that costume in use and hides the
 * selection panel.
 */
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartingSelectScreen : GameView
{
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    public GameObject selectScreen;

    public void OnClickHandlerTom()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;

        inventoryStateModel.SetItemUnUsed("CostumeTaffyClassic");

        // The guard grants the costume only when it is not already owned, so repeated taps do not
        // raise its quantity.
        if (!inventoryStateModel.HasItem("CostumeClassicTom"))
        {
            inventoryStateModel.IncreaseQuantity("CostumeClassicTom", 1);
        }
        
        inventoryStateModel.SetItemInUse("CostumeClassicTom");

        selectScreen.SetActive(false);
    }

    public void OnClickHandlerTammy()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TAMMY;

        inventoryStateModel.SetItemUnUsed("CostumeClassicTom");

        if (!inventoryStateModel.HasItem("CostumeTaffyClassic"))
        {
            inventoryStateModel.IncreaseQuantity("CostumeTaffyClassic", 1);
        }

        inventoryStateModel.SetItemInUse("CostumeTaffyClassic");

        selectScreen.SetActive(false);
    }
}
