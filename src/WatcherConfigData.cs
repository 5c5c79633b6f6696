/*
 * Defines a watcher config with a visual name, the weighted beam lists normalBeams and alertBeams,
 * and asset and property lists. WeightedItem pairs an item id with a float weight and can clone
 * itself. WatcherConfigData.Clone uses that to copy both beam lists entry by entry.
 */
using System;
using TabTale;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WeightedItem
{
    public string itemId = string.Empty;
    public float weight;

    public WeightedItem Clone()
    {
        var newWeightedItem = new WeightedItem();
        newWeightedItem.itemId = itemId;
        newWeightedItem.weight = weight;
        return newWeightedItem;
    }
}

public class WatcherConfigData : IConfigData
{
    public string id;

    public string visualName = string.Empty;

    public List<WeightedItem> normalBeams = new List<WeightedItem>();
    public List<WeightedItem> alertBeams = new List<WeightedItem>();
    public List<AssetData> assets = new List<AssetData>();

    public List<GenericPropertyData> properties = new List<GenericPropertyData>();

    public string GetTableName()
    {
        return "watcher_config";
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
        var newData = new WatcherConfigData();
        newData.id = id;
        newData.visualName = visualName;
        
        // The copy's lists start empty from the field initializers, so each cloned entry is
        // appended to a fresh list and no WeightedItem is shared.
        foreach(var normalBeam in normalBeams)
        {
            newData.normalBeams.Add(normalBeam.Clone());
        }

        foreach(var alertBeam in alertBeams)
        {
            newData.alertBeams.Add(alertBeam.Clone());
        }
        
        // Assets
        newData.assets = new List<AssetData>(assets.Clone());

        // Properties
        newData.properties = new List<GenericPropertyData>(properties.Clone());

        // Assets and properties above are new lists built from the Clone results of the originals.
        return newData;
    }
}
