// Stand-in for the touch-gesture library's DragInfo, the data of a finished gesture.
using UnityEngine;

/// <summary>
/// A finished drag; only how far it moved is read.
/// </summary>
public class DragInfo
{
    public Vector2 delta;

    public DragInfo(Vector2 delta)
    {
        this.delta = delta;
    }
}
