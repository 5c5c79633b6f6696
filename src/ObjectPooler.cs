using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pre-creates pooledAmount inactive copies of pooledObject in Start, or on the first request if
/// that comes earlier. Callers borrow an inactive
/// one and return it by deactivating it.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler current;
    public GameObject pooledObject;
    public int pooledAmount = 20;
    public bool willGrow = false;
    public string poolType;
    List<GameObject> pooledObjects;

    /// <summary>
    /// Awake runs before any Start, so other scripts can reach current from their Start. With
    /// several poolers in a scene, current holds whichever ran Awake last.
    /// </summary>
    void Awake(){
        current = this;
    }
    // Use this for initialization
    void Start()
    {
        if (pooledObjects != null) return;
        pooledObjects = new List<GameObject>();

        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject obj = Instantiate(pooledObject);

            obj.SetActive(false);
            pooledObjects.Add(obj);
        }
    }

    /// <summary>
    /// An object counts as free only while inactive in the hierarchy. The caller must activate it,
    /// or the next call hands out the same object again.
    /// </summary>
    public GameObject GetPooledObject()
    {
        if (pooledObjects == null) Start();
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (!pooledObjects[i].activeInHierarchy)
            {
                return pooledObjects[i];
            }
        }

        if (willGrow)
        {
            GameObject obj = Instantiate(pooledObject);
            pooledObjects.Add(obj);
            return obj;
        }
        // Returns null when every object is in use and willGrow is false.
        return null;
    }
}
