/*
 * Shows the Mark object on a locked character entry when the player's soft currency exceeds the
 * item's soft cost. It reads itemData and groupID from the ItemCharacter on the same object and
 * rechecks on enable and whenever CurrencyStateChanged fires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ItemCharacterAvailability : GameView
{
	public GameObject Mark;

	private ItemConfigData _itemConfigData;

	[Inject]
	public CurrencyStateChanged CurrencyStateChanged {get; set;}
	[Inject]
	public CurrencyStateModel CurrencyStateModel {get; set;}
	[Inject]
	public InventoryStateModel InventoryStateModel {get; set;}

	protected override void AddListeners ()
	{
		base.AddListeners ();

		CurrencyStateChanged.AddListener (OnCurrencyStateChage);
	}

	protected override void RemoveListeners ()
	{
		base.RemoveListeners ();
	
		CurrencyStateChanged.RemoveListener (OnCurrencyStateChage);
	}

	private void OnCurrencyStateChage ()
	{
		CheckAvailability ();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// itemData is cached once; if it is still null here, the check waits for a later currency
		// change.
		if (_itemConfigData == null) {
			_itemConfigData = GetComponent<ItemCharacter> ().itemData;
		}
		if (_itemConfigData != null) {
			CheckAvailability ();
		}
	}

	public void SetupMark () {
		// Moves Mark under the first Image found in its sibling CharacterImageHolder, the holder
		// itself included.
		Transform characterIconHolder = Mark.transform.parent.FindChild("CharacterImageHolder");
		if (characterIconHolder != null) {
			Image image = characterIconHolder.GetComponentInChildren<Image> ();
			if (image != null) {
				Mark.transform.parent = image.transform;
			}
		}
	}

	public void CheckAvailability ()
	{
		if (_itemConfigData == null) {
			_itemConfigData = GetComponent<ItemCharacter> ().itemData;
		}
		string groupID = GetComponent<ItemCharacter> ().groupID;

		// Entries with an empty groupID are never checked.
		if (!String.IsNullOrEmpty (groupID)) {
			//if character is locked
			if (!InventoryStateModel.HasItem (_itemConfigData.id)) {
				foreach (GameElementData data in _itemConfigData.costs) {
					if (data.key == Enum.GetName (typeof(Currency), Currency.SOFT)) {
						if (data.value != 0) {
							int cost = data.value;
							int money = CurrencyStateModel.GetCurrency (Currency.SOFT).value;
			
							// The comparison is strict: a cost of 100 with 100 coins hides the
							// mark, and with 101 coins shows it. Cost entries of 0 are skipped,
							// and with several soft entries the last one decides.
							if (cost < money) {
								if (Mark != null) {
									Mark.SetActive (true);
								}
							} else if (Mark != null) {
								Mark.SetActive (false);
							}
						}
					}
				}
			} else {
				if (Mark != null) {
					Mark.SetActive (false);
				}
			}
		}
	}
}
