// Stand-in for the IT_Gesture touch-gesture library: the gesture events the scripts listen to and their info
// types. The engine stand-in has no touch input to detect gestures from, so the events fire only through the
// library's dispatch methods (ShortTap, SwipeEnd, DraggingEnd), which the real detectors call.
using System;
using UnityEngine;

public class SwipeInfo
{
    public Vector2 direction;
    public SwipeInfo(Vector2 direction) { this.direction = direction; }
}

public class DragInfo
{
    public Vector2 delta;
    public DragInfo(Vector2 delta) { this.delta = delta; }
}

public static class IT_Gesture
{
    public static event Action<Vector2> onShortTapE;
    public static event Action<SwipeInfo> onSwipeEndE;
    public static event Action<DragInfo> onDraggingEndE;

    public static void ShortTap(Vector2 pos) => onShortTapE?.Invoke(pos);
    public static void SwipeEnd(SwipeInfo swipe) => onSwipeEndE?.Invoke(swipe);
    public static void DraggingEnd(DragInfo dragInfo) => onDraggingEndE?.Invoke(dragInfo);
}
