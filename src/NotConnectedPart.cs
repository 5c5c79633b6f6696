/*
 * Holds scene references to the texts and image holders that show soft currency, hard currency,
 * token and unlocked-item rewards. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotConnectedPart : MonoBehaviour 
{
	#region SECOURITY_SETUPS

	public Text rewardSoftCurrencyNumberText;
	#endregion

	#region SECOURITY_SETUPS

	public Text rewardHardCurrencyNumberText;
	#endregion

	#region SECOURITY_SETUPS

	public GameObject rewardTokenImgHolder;
	#endregion

	#region SECOURITY_SETUPS

	public Text rewardTokenNumberText;
	#endregion

	#region SECOURITY_SETUPS

	public GameObject rewardUnlockItemImageHolder;
	#endregion

	#region SECOURITY_SETUPS

	public Text rewardUnlockItemText;
	#endregion
}
