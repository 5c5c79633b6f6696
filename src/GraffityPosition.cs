/*
 * A slot that a graffiti can occupy; in Awake it finds the SpriteMask on itself or a parent, and
 * after a graffiti is placed it refreshes that mask and its sprites.
 */
using UnityEngine;

public class GraffityPosition : MonoBehaviour
{
    public bool Occupied;

    private SpriteMask _spriteMask;

    public GraffitiController GraffitiController;

    public void Awake()
    {
        _spriteMask = GetComponentInParent<SpriteMask>();

        if (_spriteMask == null)
        {
            Debug.Log("SpriteMask is null!");
        }
    }


    public void UpdateMask()
    {
        if (_spriteMask != null)
        {
            _spriteMask.updateMask();
            _spriteMask.updateSprites();
        }
    }
}
