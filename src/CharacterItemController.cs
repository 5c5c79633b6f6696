/*
 * Scroll-list entry for one character: it takes its id and sprite from an ItemConfigData, reports
 * clicks to the owner's callback with itself as the argument, and shows a marker while selected.
 */
using strange.extensions.injector.api;
using System;
using TabTale;
using ToolKit.Controllers.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class CharacterItemController : GameView
{
	public string Id;

	public ItemConfigData ItemConfigData;

	public Image Image;

	public Image Marker;

	public Image Shadow;

	private Action<CharacterItemController> _onClickAction;

    [Inject]
    public SpriteStorage SpriteStorage { get; set; } 

	public void Initialize(Action<CharacterItemController> onClickAction, ItemConfigData data)
	{
		ItemConfigData = data;
		Id = data.id;
		var properties = data.properties;
		for (int i = 0; i < properties.Count; i++)
		{
			// Only the imageScroll property sets the sprite; if it appears more than once the last
			// one wins, and with no Image assigned it is ignored.
			if (properties[i].id == "imageScroll" && Image != null)
			{
				Image.sprite = SpriteStorage.Get(properties[i].value);
			}
		}
		_onClickAction = onClickAction;
	}

	public void OnCharacterButtonClicked()
	{
		if (_onClickAction != null)
		{
			_onClickAction(this);
		}
	}

	public void SetSelected()
	{
		Marker.gameObject.SetActive(true);
	}

	public void SetUnselected()
	{
		Marker.gameObject.SetActive(false);
	}

}
