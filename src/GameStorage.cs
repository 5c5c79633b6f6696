/*
 * Keeps a table from prefab names to resource paths and loads prefabs by name with Resources.Load.
 * Initialize must run before Get, because Initialize builds that table from the inspector list
 * PrefabsData.
 */
using UnityEngine;
using System.Collections.Generic;
using RSG;
using Vexe.Runtime.Types;

[CreateAssetMenu(menuName = "Vexe/GameStorage")]
public class GameStorage : BaseScriptableObject 
{
	#region INSPECTABLE PROPERTIES
	public List<PrefabData> PrefabsData;
	[Show]
	private Dictionary<string, string> _prefabPathMap;




	// NOT USED AS OF NOW
	public string PathToPrefabIDFile = string.Empty; //Can be set inside unity GameStorage configuration instance
	[System.Serializable]
	public class PrefabData
	{
		public string Name;
		public string Path;
	}
	
	public string FileName = "PrefabID";
	public string DirectoryMarker = "[Storage]";
	#endregion
	
	#region INTERFACE METHODS
	public IPromise Initialize()
	{
		Debug.Log("Game Storage [Initialize]");
		Promise promise = new Promise();
		_prefabPathMap = new Dictionary<string, string>();
		for(int i = 0; i < PrefabsData.Count; i++)
		{
			// Names must be unique: Dictionary.Add throws ArgumentException on a repeated Name.
			_prefabPathMap.Add(PrefabsData[i].Name, PrefabsData[i].Path);
		}
		promise.Resolve();
		return promise;
	}

	public GameObject Get(string objectName)
	{
		Debug.Log(objectName);
		// An unknown name throws KeyNotFoundException. A path with no resource, or a resource that
		// is not a GameObject, gives null through the "as" cast.
		GameObject obj = Resources.Load(_prefabPathMap[objectName]) as GameObject;
		return obj;
	}
	
	public void Focus(GameObject selection)
	{
		if(selection == null) return;
	}
	#endregion

	#region METHODS
	// LEGACY NOT USED
	private void GenerateIDFile(List<PrefabData> prefabsData)
	{
	}
	#endregion
}
