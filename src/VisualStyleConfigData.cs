/*
 * Holds one visual style: maps from obstacle, touch position, patron, watcher and decoration keys
 * to lists of choice strings, plus a background, principa and safe zone choice lists and an idle
 * hero animation name. Clone rebuilds every dictionary and list, so original and copy share no
 * collection, only the unchangeable strings.
 */
using TabTale;
using UnityEngine;
using System.Collections.Generic;

public class VisualStyleConfigData : IConfigData
{
    public string id;

    /// <summary>
    /// The initial capacity of 50 only preallocates space and does not limit the number of entries.
    /// </summary>
    public Dictionary<string, List<string>> obstaclesToChoices = new Dictionary<string, List<string>>(50);
    public Dictionary<string, List<string>> touchPositionsToChoices = new Dictionary<string, List<string>>(50);
    public string background = string.Empty;
    public List<string> principaChoices = new List<string>();
    public Dictionary<string, List<string>> patronToChoices = new Dictionary<string, List<string>>(50);

    public Dictionary<string, List<string>> watcherToChoices = new Dictionary<string, List<string>>(50);
    public List<string> safeZoneChoices = new List<string>();

    public Dictionary<string, List<string>> decorationToChoices = new Dictionary<string, List<string>>(50);

    public string idleHeroAnimation = string.Empty;

    public string GetTableName()
    {
        return "visual_style_config";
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
        var newData = new VisualStyleConfigData();
        newData.id = id;
        // The copy's dictionaries are created without the capacity of 50, which affects only
        // preallocation. Each value list is copied, so a change to one object's choices never
        // shows in the other.
        newData.obstaclesToChoices = new Dictionary<string, List<string>>();
        foreach (KeyValuePair<string, List<string>> item in obstaclesToChoices)
        {
            newData.obstaclesToChoices[item.Key] = new List<string>(item.Value);
        }
        
        newData.touchPositionsToChoices = new Dictionary<string, List<string>>();
        foreach (KeyValuePair<string, List<string>> item in touchPositionsToChoices)
        {
            newData.touchPositionsToChoices[item.Key] = new List<string>(item.Value);
        }
        
        newData.background = background;
        newData.idleHeroAnimation = idleHeroAnimation;
        newData.principaChoices = new List<string>(principaChoices);
        newData.patronToChoices = new Dictionary<string, List<string>>();
        foreach (KeyValuePair<string, List<string>> item in patronToChoices)
        {
            newData.patronToChoices[item.Key] = new List<string>(item.Value);
        }
        
        newData.watcherToChoices = new Dictionary<string, List<string>>();
        foreach (KeyValuePair<string, List<string>> item in watcherToChoices)
        {
            newData.watcherToChoices[item.Key] = new List<string>(item.Value);
        }
        
        newData.safeZoneChoices = new List<string>(safeZoneChoices);
        
        newData.decorationToChoices = new Dictionary<string, List<string>>();
        foreach (KeyValuePair<string, List<string>> item in decorationToChoices)
        {
            newData.decorationToChoices[item.Key] = new List<string>(item.Value);
        }
        
        return newData;
    }
}
