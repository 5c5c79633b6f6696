/*
 * Shows one catalog phase entry. Initialize stores the data and calls Refresh, which sets the art,
 * the caption and the padlock from IsLocked. A null sprite from SpriteStorage leaves the previous
 * art in place.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class CatalogItemController : TabTale.GameView
{
	public Image Art;
	public Image Padlock;
	public Text  Level;
	
	PhaseConfigData _data;
		
	public bool IsLocked
	{
		get
		{
			// True once the highest level, floored at 1, reaches unlockAfterLevel. For example,
			// max 3 with "5" gives false, so Refresh shows lockImage, the padlock and "Level 5".
			// int.Parse throws on non-numeric text.
			var maxLevel = System.Math.Max(ProgressStateModel.GetMaxLevel(), 1);
			var unlockAfterLevel = int.Parse(_data.unlockAfterLevel);

			return maxLevel >= unlockAfterLevel;
		}
	}
	
	[Inject]
	public TabTale.ProgressStateModel ProgressStateModel
	{
		get;
		set;
	}
	[Inject]
	public SpriteStorage SpriteStorage
	{
		get;
		set;
	}

	public void Initialize (PhaseConfigData data){
		_data = data;
		Refresh ();
	}

	public void Refresh (){
		var spr = SpriteStorage.Get (!IsLocked ? _data.lockImage : _data.unlockImage);
		if(spr != null) Art.sprite = spr;
		Level.text = IsLocked ? string.Empty : "Level " + _data.unlockAfterLevel;
		Padlock.gameObject.SetActive (!IsLocked);
	}
}
