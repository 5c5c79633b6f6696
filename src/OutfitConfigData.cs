/*
 * Holds one outfit config row that links an item config id to a list of effects, and reports its
 * table name and id to the config system.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

public class OutfitConfigData : IConfigData
{
    public string id;
    public string itemConfigId = string.Empty;
    public List<OutfitEffect> effects = new List<OutfitEffect>();

    public string GetTableName()
    {
        return "outfit_config";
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
        var newData = new OutfitConfigData();
        newData.id = id;
        newData.itemConfigId = itemConfigId;
        // Each effect is cloned, so the copy's list shares no effect objects with this one.
        foreach (var effec in effects)
        {
            newData.effects.Add(effec.Clone());
        }
        return newData;
    }
}
