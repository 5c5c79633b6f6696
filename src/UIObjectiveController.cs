/*
 * Write-only properties forwarding a sprite and a string to the objective's Image and Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIObjectiveController : MonoBehaviour
{
	public Image ObjectiveImage;

	public Text ObjectiveText;

	public Sprite SetImage
	{
		set
		{
			ObjectiveImage.sprite = value;
		}
	}

	public string SetText
	{
		set
		{
			ObjectiveText.text = value;
		}
	}
}
