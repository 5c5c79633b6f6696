/*
 * Moves this object sideways by ParallaxSpeed times the per-frame x movement of Target, starting
 * only after a frame where Target held still, so the first jump from zero is ignored.
 */
using UnityEngine;

public class ParallaxController : MonoBehaviour 
{
    public float ParallaxSpeed;
    public Transform Target;

    private float _deltaX;
    private float _lastPositionX;

    private bool _init;

    void LateUpdate () 
    {
        _deltaX = Target.position.x - _lastPositionX;
        _lastPositionX = Target.position.x;

        if (_deltaX == 0)
            _init = true;

        if(!_init)
            return;

        transform.position += Vector3.right * (_deltaX*ParallaxSpeed);
    }
}
