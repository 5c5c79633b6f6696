/*
 * A ScriptableObject config that lists graffiti prefab names with their Resources paths.
 * Initialize copies the list into a name-to-path dictionary, and Get and GetRandom read that
 * dictionary to load prefabs on demand. Initialize must run before either lookup, because the
 * dictionary is created there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RSG;
using UnityEngine;
using UnityEngine.Assertions;

[CreateAssetMenu(menuName = "Configs/Graffiti")]
public class GraffitiStorage : ScriptableObject
{
    [System.Serializable]
    public class PrefabData
    {
        public string Name;
        public string Path;
    }

    public List<PrefabData> PrefabsData;

    private Dictionary<string, string> _prefabPathMap;


    public string PathToPrefabIDFile = string.Empty;

    public string FileName = "GraffitiID";

    public string DirectoryMarker = "[Graffiti]";

    public IPromise Initialize()
    {
        Debug.Log("Graffiti Storage [Initialize]");

        var promise = new Promise();

        _prefabPathMap = new Dictionary<string, string>();
       
        for(int i=0; i<PrefabsData.Count; i++)
        {
            // Dictionary.Add throws on a repeated Name, so the names in PrefabsData must be
            // unique.
            _prefabPathMap.Add(PrefabsData[i].Name, PrefabsData[i].Path);
        }

        promise.Resolve();

        return promise;
    }

    public GameObject GetRandom()
    {
        // The int overload of Random.Range excludes its maximum, giving an index from 0 to
        // Count-1; an empty map leaves no element for ElementAt to return.
        int randomIndex = Random.Range(0, _prefabPathMap.Count);
        var path = _prefabPathMap.ElementAt(randomIndex).Value;
        var go = Resources.Load(path) as GameObject;
        return go;
    }

    public GameObject Get(string objectName)
    {
        GameObject go = null;
        if (_prefabPathMap.ContainsKey(objectName))
        {
            // The as-cast yields null if the path loads nothing or loads something other than a
            // GameObject; an unknown name logs an error and also returns null.
            go = Resources.Load(_prefabPathMap[objectName]) as GameObject;
        }
        else
        {
            Debug.LogError("Doesn't exist " + objectName + " in _prefabPathMap dictonary in GraffitiStorage!");
        }
        return go;
    }

    public void Focus(GameObject selection)
    {
        if (selection == null)
            return;
    }

    void GenerateIDFile(List<GraffitiStorage.PrefabData> prefabsData)
    {
    }
}
