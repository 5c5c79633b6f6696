/*
 * Names an item and places it with a local position, a local rotation and an id that defaults to
 * -1. Clone copies all four fields into a new object, the vector and quaternion by value since
 * they are Unity structs.
 */
using System;
using UnityEngine;
using TabTale;

public class LocatorDescription {
    public string			itemName = String.Empty;
    public Vector3			localPosition = Vector3.zero;
    public Quaternion		localRotation = Quaternion.identity;
    public int id = -1;


    public LocatorDescription()
    {
    }

    public LocatorDescription Clone()
    {
        LocatorDescription obj = new LocatorDescription();
        
        obj.itemName = itemName;
        obj.localPosition = localPosition;
        obj.localRotation = localRotation;
        obj.id = id;
        
        return obj;
    }

}
