using UnityEngine;

/// <summary>
/// A background or foreground layer of the corridor. The corridor camera only travels along x;
/// UpdateParallax (called by CorridorController after the camera has moved this frame) shifts the
/// layer by a share of the camera's travel, so layers with different factors slide past at
/// different speeds.
/// </summary>
public class ParallaxLayer : MonoBehaviour
{
    /// <summary>
    /// The camera the layer follows; the main camera if left empty.
    /// </summary>
    public Transform Target;

    /// <summary>
    /// Share of the camera's x travel the layer follows: 0 keeps it fixed in the world like the
    /// stations, 1 glues it to the camera (infinitely far away), between 0 and 1 is a far layer
    /// and a negative value a near layer that passes faster than the stations.
    /// </summary>
    public float ParallaxFactor = 0.5f;

    private bool _hasReference;
    private float _layerStartX;
    private float _targetStartX;

    /// <summary>
    /// The reference is taken in Awake, before the corridor's Start moves the camera to the last
    /// station, so the layer is placed as authored for the camera's authored position.
    /// </summary>
    void Awake()
    {
        TakeReference();
    }

    private void TakeReference()
    {
        if (Target == null && Camera.main != null)
        {
            Target = Camera.main.transform;
        }

        if (Target == null)
        {
            return;
        }

        _layerStartX = transform.position.x;
        _targetStartX = Target.position.x;
        _hasReference = true;
    }

    public void UpdateParallax()
    {
        if (!_hasReference || Target == null)
        {
            _hasReference = false;
            TakeReference();
            if (!_hasReference)
            {
                return;
            }
        }

        Vector3 position = transform.position;
        position.x = _layerStartX + (Target.position.x - _targetStartX) * ParallaxFactor;
        transform.position = position;
    }
}
