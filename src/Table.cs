/*
 * Describes a table's layout. Awake stores the half-size of the first child renderer's bounds, and
 * GetHighestMarker picks the z-offset marker with the greatest world y. A trigger callback logs
 * the name of each collider staying inside the table's trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class Table : MonoBehaviour
{
    // ++ doplnki, PlayCafe
    public List<Transform> zOffsetMarkers = new List<Transform>();
    public float coneOffsetZ = -1;
    // -- doplnki, PlayCafe

    public Transform upperBoundLocator;
    public Transform lowerBoundLocator;

    public Transform leftBoundLocator;
    public Transform rightBoundLocator;

    public Transform visual;
    public Transform safeZonePosHolder;
    public Transform shadow;

    public float HorizontalBound;
    public float VerticalBound;

    public bool IsVehicle;



    void Awake()
    {
        Renderer r = gameObject.GetComponentInChildren<Renderer>();
        // Extents are half of the world-space bounds, so a renderer 2 units wide gives 1;
        // GetComponentInChildren also checks this object, and with no renderer found the next line
        // throws.
        HorizontalBound = r.bounds.extents.x;
        VerticalBound = r.bounds.extents.y;
    }

    public Transform GetHighestMarker()
    {
        Transform highestMarker = null;
        // Starting at negative infinity lets any finite y win, and an empty list returns null;
        // because the test is strict, the earlier marker is kept when heights are equal.
        float totalHeight = float.NegativeInfinity;
        foreach (Transform refPos in zOffsetMarkers)
        {
            if (refPos.position.y > totalHeight)
            {
                highestMarker = refPos;
                totalHeight = refPos.position.y;
            }
        }
        return highestMarker;
    }

    void OnTriggerStay(Collider other)
    {
        // OnTriggerStay runs on every physics step for each collider inside the trigger, so this
        // line logs repeatedly.
        DevDebug.LogDralara("+++ " + other.gameObject.name);
    }
}
