/*
 * Fills thumbnail slots with sprites for distinct image names, in first-seen order. Thumbs needs
 * at least as many entries as there are distinct names, or the index throws.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

using System.Collections.Generic;

public class PackIconsController : TabTale.GameView
{
	public Image[] Thumbs;
	public List<string> _images = new List<string>(); 
	HashSet<string> _hash = new HashSet<string>();
	
	[Inject]
	public SpriteStorage SpriteStorage 
	{
		get;set;
	}
	
	public void SetThumb (string image)
	{
		Debug.Log ("Pack Icons Controller " + image);
		// Repeated names are skipped. For example, "a", "b", "a" fills only slots 0 and 1.
		if (!_hash.Contains (image) || _hash.Count == 0) {
			_hash.Add (image);
			_images.Add (image);
			Thumbs [_images.Count - 1].sprite = SpriteStorage.Get (image);
		}
	}
}
