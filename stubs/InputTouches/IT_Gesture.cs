// Stand-in for the touch-gesture library's event hub (IT_Gesture): the gesture events the corridor
// listens to. The library raises them from its touch detection, which the engine stand-in has not.
using System;
using UnityEngine;

/// <summary>
/// The touch gestures the corridor listens to.
/// </summary>
public static class IT_Gesture
{
    public static event Action<Vector2> onShortTapE;
    public static event Action<SwipeInfo> onSwipeEndE;
    public static event Action<DragInfo> onDraggingEndE;
}
