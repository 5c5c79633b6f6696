using System;
using UnityEngine;

/// <summary>
/// The touch gestures the corridor listens to. A gesture detector raises them through ShortTap,
/// SwipeEnd and DraggingEnd.
/// </summary>
public static class IT_Gesture
{
    public static event Action<Vector2> onShortTapE;
    public static event Action<SwipeInfo> onSwipeEndE;
    public static event Action<DragInfo> onDraggingEndE;

    public static void ShortTap(Vector2 pos) { if (onShortTapE != null) onShortTapE(pos); }
    public static void SwipeEnd(SwipeInfo swipe) { if (onSwipeEndE != null) onSwipeEndE(swipe); }
    public static void DraggingEnd(DragInfo dragInfo) { if (onDraggingEndE != null) onDraggingEndE(dragInfo); }
}
