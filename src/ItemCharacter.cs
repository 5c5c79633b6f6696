/*
 * Entry in a character list. Both click handlers play the menu tap sound and dispatch
 * CharacterSelectionShowBig with the entry's itemData and groupID, so the two are identical in
 * effect.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ItemCharacter : GameView
{
    public GameObject silhouetteHolder;
    public Button charachterButton;
    public GameObject imageHolder;
    public Image spotLight;
    public Image checkmark;

    /// <summary>
    /// groupID and itemData are hidden from the Inspector and are not set in this class.
    /// </summary>
    [HideInInspector]
	public string groupID;
    [HideInInspector]
    public ItemConfigData itemData;

    [Inject]
    public CharacterSelectionShowBig characterSelectionShowBig { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }

	protected override void Awake(){
        base.Awake();
    }

    public void OnClickHandlerCharacterSelect()
    {
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        characterSelectionShowBig.Dispatch(itemData, groupID);
    }

    public void OnClickHandlerDanceSelect()
    {
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap,SoundLayer.Main);

        characterSelectionShowBig.Dispatch(itemData,groupID);
    }
}
