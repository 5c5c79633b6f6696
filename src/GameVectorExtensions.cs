/*
 * Turns a vector's y into a z-only offset: (2,3,7) gives (0,0,15).
 */
using UnityEngine;

public static class GameVectorExtensions
{
    public static Vector3 GameZOffset(this Vector3 v)
    {
        return new Vector3(
            0,
            0,
            v.y * 5f
        );
    }
}
