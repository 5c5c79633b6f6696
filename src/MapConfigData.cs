/*
 * Holds one map's configuration row from the "map_config" table: an id, the ordered level names
 * that door ranges index into, unlock mappings, and lists of image names for each win, lose and
 * quit outcome.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TabTale;
using UnityEngine;

public class MapConfigData : IConfigData
{
    public string id;
    
    /// <summary>
    /// Ordered across all doors; LevelLoader reads from position (door index - 1) * LevelsPerMap
    /// onward, so each door's block must be complete here or indexing throws.
    /// </summary>
    public List<String> levelNames = new List<string>();

    public Dictionary<string, string> unlocks = new Dictionary<string, string>();

    public Dictionary<string, string> unlockDoorPoints = new Dictionary<string, string>();

    public List<string> threeStarWinsImageNames = new List<string>();

    public List<string> lessThanThreeStarWinsImageNames = new List<string>();

    public List<string> loseOnAllPatronsLeftImageNames = new List<string>();

    public List<string> loseOnObjectiveFailedImageNames = new List<string>();

    public List<string> loseOnTimeOutImageNames = new List<string>();

    public List<string> loseOnBustedImageNames = new List<string>();

    public List<string> quitImageNames = new List<string>();

    public string GetTableName()
    {
        return "map_config";
    }

    public string GetId()
    {
        return id;
    }

    /// <summary>
    /// Builds new lists and dictionaries for every collection, so adding or removing entries on the
    /// copy leaves this instance unchanged; the strings are shared, which has no effect because
    /// strings are immutable.
    /// </summary>
    public IConfigData Clone()
    {
        var newConfig = new MapConfigData();
        newConfig.id = id;
        newConfig.levelNames = new List<string>(this.levelNames);
        newConfig.unlocks = new Dictionary<string, string>(this.unlocks);
        newConfig.unlockDoorPoints = new Dictionary<string, string>(this.unlockDoorPoints);
        newConfig.threeStarWinsImageNames = new List<string>(this.threeStarWinsImageNames);
        newConfig.lessThanThreeStarWinsImageNames = new List<string>(this.lessThanThreeStarWinsImageNames);
        newConfig.loseOnAllPatronsLeftImageNames = new List<string>(this.loseOnAllPatronsLeftImageNames);
        newConfig.loseOnObjectiveFailedImageNames = new List<string>(this.loseOnObjectiveFailedImageNames);
        newConfig.loseOnTimeOutImageNames = new List<string>(this.loseOnTimeOutImageNames);
        newConfig.loseOnBustedImageNames = new List<string>(this.loseOnBustedImageNames);
        newConfig.quitImageNames = new List<string>(this.quitImageNames);

        return newConfig;
    }

    public bool IsBlob()
    {
        return true;
    }

    public string ToLogString()
    {
        string s = "MapConfigData: id:" + this.id;
        return s;
    }
}
