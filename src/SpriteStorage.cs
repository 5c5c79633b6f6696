/*
 * Holds a list of sprites and, after Initialize, a map from each sprite's name, with spaces turned
 * into underscores, to the sprite. Lookups by name return null when the name is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RSG;
using Vexe.Runtime.Types;

[CreateAssetMenu(menuName = "Vexe/SpriteStorage")]
public class SpriteStorage : BaseScriptableObject 
{
	#region INSPECTABLE PROPERTIES
	[Show]
	public List<Sprite> SpriteObjects = new List<Sprite>();

	[Show]
	[PerValue]
	[Button("Focus")]
	[Display(Dict.HorizontalPairs)] 
	public Dictionary<string, Sprite> SpritesObjectsMap = new Dictionary<string, Sprite>();

	public Dictionary<string, string> _spritePath = new Dictionary<string, string> ();
	#endregion
	
	#region INTERFACE METHODS
	public IPromise Initialize()
	{
		Debug.Log("Sprite Storage [Initialize]");
		Promise promise = new Promise();
		// For example, a sprite named "Gold Coin" is stored under "Gold_Coin". Two names that
		// collide after the replacement make ToDictionary throw ArgumentException.
		SpritesObjectsMap = SpriteObjects.ToDictionary(sprite => sprite.name.Replace(" ","_"), sprite => sprite);
		promise.Resolve();
		return promise;
	}

	public Sprite GetObject(string objectName)
	{
		return SpritesObjectsMap.ContainsKey(objectName)? SpritesObjectsMap[objectName]: null; 
	}

	public Sprite Get(string objectName)
	{
        return SpritesObjectsMap.ContainsKey(objectName) ? SpritesObjectsMap[objectName] : null;
	}

	public bool IsSprite(Sprite go)
	{
		return (GetIndex(go) != -1);
	}

	/// <summary>
	/// This searches the list, not the map, so it works before Initialize; -1 means the sprite is
	/// not in the list.
	/// </summary>
	public int GetIndex(Sprite prefab)
	{
		return SpriteObjects.IndexOf(prefab);
	}
	
	public void Focus(Sprite selection)
	{
		if(selection == null) return;
	}
	#endregion
}
