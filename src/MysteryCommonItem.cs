/*
 * Shows a reward entry whose icon is looked up by sprite name; Start stores this instance in the
 * static commonItem, so the last one started wins.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MysteryCommonItem : MonoBehaviour {

	public static MysteryCommonItem commonItem;

	public  Image iconImage;
	public  Text discText;
	public  Text amountText;

	public List<Sprite> spriteListRewards;
	public Sprite tempS;

	void Start () 
	{
				commonItem = this;
	}

	public void SetImageIcon(string imageName )
	{

		iconImage.sprite =  FindSpriteByName (spriteListRewards, imageName);
		

	}


	/// <summary>
	/// Returns the first sprite whose name matches, or tempS when none does or the list is empty.
	/// </summary>
	Sprite FindSpriteByName(List<Sprite> spriteList, string name)
	{

		foreach (Sprite sprite in spriteList) 
		{
			if (sprite.name == name) 
			{
				return sprite;
			}
			
		}
		return tempS;
	}


}
