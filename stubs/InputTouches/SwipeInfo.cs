// Stand-in for the touch-gesture library's SwipeInfo, the data of a finished gesture.
using UnityEngine;

/// <summary>
/// A finished swipe; only its direction is read.
/// </summary>
public class SwipeInfo
{
    public Vector2 direction;

    public SwipeInfo(Vector2 direction)
    {
        this.direction = direction;
    }
}
