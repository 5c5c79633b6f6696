using System;
using UnityEngine;

/// <summary>
/// One station of the corridor (listed left to right in CorridorController.StationsPositions).
/// Its transform marks where the camera stops and carries the collider a tap on the door hits.
/// The station's two sliding door leaves open sideways and close again; the corridor waits for
/// these moves before it moves the camera or enables swiping again.
/// </summary>
public class StationController : MonoBehaviour
{
    /// <summary>
    /// The door leaves, placed closed in the prefab. The left one slides along its parent's -x, the
    /// right one along +x. A station without leaves opens and closes at once.
    /// </summary>
    public Transform LeftDoor;
    public Transform RightDoor;

    /// <summary>
    /// How far each leaf slides from its closed position, in its parent's units.
    /// </summary>
    public float OpenDistance = 1.5f;

    /// <summary>
    /// Seconds an opening or closing move lasts.
    /// </summary>
    public float Duration = 0.5f;

    private Vector3 _leftClosed;
    private Vector3 _rightClosed;
    private GoTween _leftTween;
    private GoTween _rightTween;
    private int _movingLeaves;
    private Action _onMoveFinished;

    private bool _closedPositionsKnown;

    /// <summary>
    /// The leaves' closed places are read before their first move, while they still stand as the
    /// prefab placed them.
    /// </summary>
    private void RememberClosedPositions()
    {
        if (_closedPositionsKnown)
        {
            return;
        }

        if (LeftDoor != null) _leftClosed = LeftDoor.localPosition;
        if (RightDoor != null) _rightClosed = RightDoor.localPosition;
        _closedPositionsKnown = true;
    }

    /// <summary>
    /// Slides the leaves open; onOpened (may be null) runs once both have arrived.
    /// </summary>
    public void OpenDoors(Action onOpened)
    {
        MoveDoors(true, onOpened);
    }

    /// <summary>
    /// Slides the leaves shut; onClosed (may be null) runs once both have arrived.
    /// </summary>
    public void CloseDoors(Action onClosed)
    {
        MoveDoors(false, onClosed);
    }

    /// <summary>
    /// A new move replaces a move still running: that move's callback is dropped and the leaves go
    /// on from where they are.
    /// </summary>
    private void MoveDoors(bool open, Action onFinished)
    {
        StopMoves();
        RememberClosedPositions();

        _onMoveFinished = onFinished;

        Vector3 slide = Vector3.right * OpenDistance;

        if (LeftDoor != null)
        {
            _leftTween = MoveLeaf(LeftDoor, open ? _leftClosed - slide : _leftClosed);
        }

        if (RightDoor != null)
        {
            _rightTween = MoveLeaf(RightDoor, open ? _rightClosed + slide : _rightClosed);
        }

        if (_movingLeaves == 0)
        {
            FinishMove();
        }
    }

    private GoTween MoveLeaf(Transform leaf, Vector3 localTarget)
    {
        _movingLeaves++;
        GoTweenConfig config = new GoTweenConfig().vector3Prop("localPosition", localTarget).setEaseType(GoEaseType.QuadInOut);
        GoTween tween = Go.to(leaf, Duration, config);
        tween.setOnCompleteHandler(t =>
        {
            _movingLeaves--;
            if (_movingLeaves == 0)
            {
                FinishMove();
            }
        });
        return tween;
    }

    private void FinishMove()
    {
        _leftTween = null;
        _rightTween = null;

        Action callback = _onMoveFinished;
        _onMoveFinished = null;
        if (callback != null)
        {
            callback();
        }
    }

    private void StopMoves()
    {
        if (_leftTween != null) _leftTween.destroy();
        if (_rightTween != null) _rightTween.destroy();
        _leftTween = null;
        _rightTween = null;
        _movingLeaves = 0;
        _onMoveFinished = null;
    }

    void OnDestroy()
    {
        StopMoves();
    }
}
