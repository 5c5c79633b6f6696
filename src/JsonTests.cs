/*
 * On Start, round-trips a sample object through Unity's JsonUtility. It logs the pretty-printed
 * JSON, then the restored ID, the name and each string.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JsonUtility writes the public fields of this [Serializable] class, with the list written as a
/// JSON array.
/// </summary>
[System.Serializable]
public class ObjectToSerialize
{
	public int ID;
	public string Name;
	public List<string> Strings;
}

public class JsonTests : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		ObjectToSerialize obj = new ObjectToSerialize { ID = 2, Name = "Object", Strings = new List<string> { "1", "2", "3" } };
		string json = JsonUtility.ToJson(obj, true);
		Debug.Log(json);
		ObjectToSerialize restored = JsonUtility.FromJson<ObjectToSerialize>(json);
		Debug.Log(restored.ID);
		Debug.Log(restored.Name);
		// Each restored string is logged on its own line.
		restored.Strings.ForEach(Debug.Log);
	}

	// Update is called once per frame
	void Update()
	{

	}
}
