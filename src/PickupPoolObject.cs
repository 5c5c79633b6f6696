/*
 * Pooled pickup that expires stayDuration seconds after it is enabled, clearing its seat links and
 * deactivating itself for reuse.
 */
using UnityEngine;
using TabTale;

public class PickupPoolObject : Pickup
{
    void OnEnable()
    {
        base.OnEnable();
        // Scheduled by method name, so renaming Destroy breaks the expiry.
        Invoke("Destroy", stayDuration);
    }

    private void Destroy()
    {
        seat.hasPickup = false;
        seat.pickup = null;
        seat = null;
        this.gameObject.SetActive(false);
    }

    public override void Kill()
    {
        // Cancels the scheduled expiry before expiring now.
        CancelInvoke("Destroy");
        Destroy();
    }

    void OnDisable()
    {
        base.OnDisable();
        // Cancelling on disable keeps a stale expiry from reaching the object after it is reused.
        CancelInvoke("Destroy");
    }
}
