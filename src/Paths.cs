/*
 * Holds one folder path under Assets, ending in a slash so file names can be appended directly.
 */
using UnityEngine;

public class Paths : MonoBehaviour
{   
    public const string IDs = "Assets/_Game/Scripts/_IDs/";
}
