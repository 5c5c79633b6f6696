/*
 * Lays item objects out in a horizontal row under Root, spaced DistanceBetweenItems apart, and
 * while shown it works out every frame which item is nearest Center in world x. That item is
 * scaled up and marked selected, and every other item is scaled down and marked unselected. When
 * the user is not dragging and no focus tween is running, Root eases toward the position that
 * centres that item. Tapping an item goes through OnItemSelected, which tweens Root to that item
 * with Go instead. Update reads _distance for every entry in Items, and that array is sized when
 * Initialize runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GeosGoKitExtension;
using TabTale;

public class ContentScrollController : GameView
{
	public string Id;
	/// <summary>
	/// Item i sits at local x = i * DistanceBetweenItems, and Root is moved to x = -i *
	/// DistanceBetweenItems to bring it under Center.
	/// </summary>
	public int DistanceBetweenItems = 500;
	[Range(1f, 10f)]
	public float SelectedCharacterSize = 1.8f;
	[Range(1f, 10f)]
	public float NextToSelectedCharacterSize = 1.4f;
	public RectTransform ScrollPanel;
	public RectTransform Root;
	public RectTransform Center;
	public List<GameObject> Items = new List<GameObject> ();
	public List<CharacterItemController> ItemControllers = new List<CharacterItemController> ();

	private int _currentItem;

	/// <summary>
	/// Index last reported to the selection callback; it stays -1 until the first active Update.
	/// </summary>
	private int _currentItemIndex = -1;

	private float[] _distance;
	private bool _dragging = false;
	private int _minItemIndex = -1;
	private bool _active = false;

	private System.Action<CharacterItemController> OnItemSelectedAction;

	public int CurrentItem
	{
		set { _currentItem = value; }
		get { return _currentItem; }
	}

	public GoEaseType FocusEasing = GoEaseType.BounceOut;
	[Range(0.1f, 2)] public float FocusDuration = 0.5f;
	/// <summary>
	/// True while a focus tween is running; it stops Update's easing and any new focus until the
	/// tween completes.
	/// </summary>
	private bool _inFocus = false;


	public void Initialize (string id, System.Action<CharacterItemController> onItemSelected = null)
	{
		name = "Content Scroll Controller [" + id + "]";
		// The array length is Items.Count at this moment, and Update writes one distance per item
		// into it.
		_distance = new float[Items.Count];
		OnItemSelectedAction = onItemSelected;
	}

	public void AddContent (GameObject prefab, ItemConfigData data)
	{
		prefab.transform.parent = Root;
		prefab.transform.localScale = Vector3.one;
		// With the default spacing of 500, the third item added (Items.Count is 2) lands at local
		// x = 1000; y and z are copied from the prefab's world position.
		prefab.transform.localPosition = new Vector3 (Items.Count * DistanceBetweenItems, prefab.transform.position.y, prefab.transform.position.z);
		CharacterItemController ctrl = prefab.GetComponent<CharacterItemController> ();
		if (ctrl != null)
		{
			// Taps on the item come back to OnItemSelected through this callback.
			ctrl.Initialize (OnItemSelected, data);
		}
		Items.Add (prefab);
		ItemControllers.Add (prefab.GetComponent<CharacterItemController> ());
	}

	public void Show ()
	{
		gameObject.SetActive (true);
		_active = true;
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
		_active = false;
	}

	void Update ()
	{
		if (!_active)
		{
			return;
		}
		for (int i = 0; i < Items.Count; i++)
		{
			// Distances are measured in world space, so they follow Root as it moves.
			_distance[i] = Mathf.Abs (Center.transform.position.x - Items[i].transform.position.x);
		}

		float minDistance = Mathf.Min (_distance);

		for (int i = 0; i < Items.Count; i++)
		{
			// Any item within 0.001 of the minimum counts as nearest; if two tie, both are scaled
			// up, and the later index ends up in _minItemIndex.
			float currentDistance = Math.Abs (minDistance - _distance[i]);
			if (currentDistance < 0.001f)
			{
				_minItemIndex = i;
				Items[_minItemIndex].transform.localScale = new Vector3 (SelectedCharacterSize, SelectedCharacterSize, SelectedCharacterSize);
				ItemControllers[_minItemIndex].SetSelected ();
			}
			else
			{
				ItemControllers[i].SetUnselected ();
				Items[i].transform.localScale = new Vector3 (NextToSelectedCharacterSize, NextToSelectedCharacterSize, NextToSelectedCharacterSize);
			}
		}
		// Easing runs only when neither a finger drag nor a Go tween is moving Root.
		if (!_dragging && !_inFocus)
		{
			LerpToItem (_minItemIndex);
		}

		// The callback fires only when the nearest item changes, and the first frame always fires
		// because the index starts at -1. It is skipped when no callback was given.
		if (_currentItemIndex != _minItemIndex)
		{
			_currentItemIndex = _minItemIndex;
			if (OnItemSelectedAction != null)
				OnItemSelectedAction(ItemControllers[_currentItemIndex]);
		}
	}

	private void LerpToItem (int index)
	{
		// For index 2 with spacing 500 the target is x = -1000.
		int newX = index * -DistanceBetweenItems;
		// With t = deltaTime * 10, which is about 0.17 at 60 fps, each frame closes roughly a
		// sixth of the remaining gap, so Root approaches the target gradually.
		float x = Mathf.Lerp (Root.anchoredPosition.x, newX, Time.deltaTime * 10f);
		var newPos = new Vector2 (x, Root.anchoredPosition.y);
		Root.anchoredPosition = newPos;
	}

	public void StartDrag ()
	{
		_dragging = true;
	}

	public void EndDrag ()
	{
		_dragging = false;
	}

	public void OnItemSelected (CharacterItemController character)
	{
		for (int i = 0; i < Items.Count; i++)
		{
			// Items are matched by GameObject identity against the tapped controller's object.
			if (Items[i] == character.gameObject)
			{
				LerpToItem (i);
				FocusSelectedItem (i);
				// The callback fires here as well as in Update, so a tap that also changes the
				// nearest item reports it twice.
				if (OnItemSelectedAction != null)
					OnItemSelectedAction(ItemControllers[i]);
			}
		}
	}

	private void FocusSelectedItem (int index)
	{
		// Selections made while a tween is running are ignored for focusing.
		if (_inFocus)
		{
			return;
		}
		GameObject item = Items[index];
		if (item != null)
		{
		    _inFocus = true;
			int newX = index * -DistanceBetweenItems;
			var newPos = new Vector2 (newX, Root.anchoredPosition.y);
			// Tweens Root to the centring position over FocusDuration with FocusEasing; the
			// completion handler clears _inFocus.
			Go.to(Root, FocusDuration, new GoTweenConfig().anchoredPosition(newPos).setEaseType(FocusEasing)).setOnCompleteHandler((t)=>
			{
				_inFocus = false;
			});
		}
	}

    public void FocusOnCurrentSelection(ItemConfigData itemConfig)
    {
        for (int i = 0; i < ItemControllers.Count; i++)
		{
			// Controllers are matched by Id, and each match is selected as if it had been tapped.
			if (itemConfig.id == ItemControllers[i].Id)
			{
				OnItemSelected(ItemControllers[i]);
			}
		}
    }

    public CharacterItemController GetCurrentCharacterItemController()
    {
        // Before the first active Update there is no reported index, so the first controller is
        // returned.
        if (_currentItemIndex != -1)
        {
            return ItemControllers[_currentItemIndex];
        }
        return ItemControllers[0];
    }
}
