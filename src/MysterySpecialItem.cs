/*
 * Fills one UI entry with an icon, a description and an amount. Each is set by its own call, which
 * writes the matching Image or Text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class MysterySpecialItem : MonoBehaviour
{
    public Image iconImage;
    public Text discText;
    public Text amountText;

    public Sprite hardCurrencyImage;
    public Sprite softCurrencyImage;
    public Sprite tokenImage;

    /// <summary>
    /// Picks the sprite by exact name. Any other name leaves the current sprite unchanged.
    /// </summary>
    public void SetImageIcon (string imageName)
    {
        if(imageName == "hardCurrencyImage")
            iconImage.sprite = hardCurrencyImage;

        if (imageName == "softCurrencyImage")
            iconImage.sprite = softCurrencyImage;

        if (imageName == "tokenImage")
            iconImage.sprite = tokenImage;


    }

    public void SetAmountPrice(string text)
    {
        amountText.text = text;
    }

    public void SetDescriptionText(string text)
    {
        discText.text = text;
    }

}
