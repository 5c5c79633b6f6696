/*
 * Holds the balloon's text component plus a vertical offset of 120 and a minimum height of 210.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialBaloon : MonoBehaviour 
{
	#region SECOURITY_SETUPS

	public Text baloonText;

	#endregion

	private float verticalOffset = 120;
	private float minHeight = 210;

	public void CalculateAndSetHeight()
	{
	}
}
