/*
 * Fills a rare reward entry; the icon comes from one of three fixed names, and an unknown name
 * leaves the current sprite unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class MysteryRareItem : MonoBehaviour {

	public Image iconImage;
	public Text discText;
	public Text amountText;

	public Sprite hardCurrencyImage;
	public Sprite softCurrencyImage;
	public Sprite tokenImage;

	public  void SetImageIcon (string imageName)
	{		
		if (imageName == "hardCurrencyImage") 
		{
			iconImage.sprite = hardCurrencyImage;
		}

		if (imageName == "softCurrencyImage") 
		{
			iconImage.sprite = softCurrencyImage;
		}


		if (imageName == "tokenImage") 
			{
				iconImage.sprite = tokenImage;
			}
	}
	
	public  void SetAmountPrice(string text)
	{
		// Prefixes "x", so "5" shows as "x5".
		amountText.text = "x"+text;
	}

	public  void SetDescriptionText(string text)
	{
		discText.text = text;
	}
}
