/*
 * Holds one powerup config row with its Type, an item group id, and two float lists named
 * durations and weights, and reports its table name and id to the config system.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

public class PowerupConfigData : IConfigData
{
    public enum Type
    {
        NONE,
        INVISIBILITY,
        ODIE,
        POOKIE,
        TIMEFREEZE,
        LASAGNA,
        TOM
    }

    public string id;
    public Type type;
    public string itemGroupId = string.Empty;
    public List<float> durations = new List<float>();
    public List<float> weights = new List<float>();

    public string GetTableName()
    {
        return "powerup_config";
    }

    public string GetId()
    {
        return id;
    }

    public string ToLogString()
    {
        return this.ToString();
    }

    public bool IsBlob()
    {
        return true;
    }
    
    public IConfigData Clone()
    {
        var newData = new PowerupConfigData();
        newData.id = id;
        newData.type = type;
        newData.itemGroupId = itemGroupId;
        // Copying a list of floats copies the values themselves, so the clone's lists are fully
        // independent of these.
        newData.durations = new List<float>(durations);
        newData.weights = new List<float>(weights);
        return newData;
    }
}
