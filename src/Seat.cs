/*
 * Plain inspector-set data for one seat, grouping its occupant, its placement transforms, an
 * optional pickup and a hero placement choice; it has no behaviour of its own.
 */
using TabTale;
using System.Collections.Generic;
using UnityEngine;

public class Seat : MonoBehaviour {

    public Patron patron;

    public Transform visual;
    
    public List<Transform> hotSpots;

    public Transform standupSpot;
    public Transform sittingSpot;

    public bool hasPickup;
    public Pickup pickup;

    public enum HeroPosition {
        NORMAL,
        BEHIND
    }
    public HeroPosition heroPositionOnSafeZone;
}
