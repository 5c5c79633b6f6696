/*
 * Base component for a seat-bound pickup holding its type, seat, blink flag and lifetime; pooled
 * pickups override Kill.
 */
using TabTale;
using UnityEngine;

public class Pickup : GameView
{
    public string pickupType;

    public Seat seat;

    public bool isBlinking = false;

    public float stayDuration = 2f;

    protected override void Start()
    {
        base.Start();
    }

    public virtual void Kill()
    {
        Debug.LogError("PICK KILL");
    }
}
