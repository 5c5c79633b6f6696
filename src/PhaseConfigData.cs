/*
 * Holds one phase config row: visual style, difficulty, reward, final phase and in-between ids,
 * prefab path, lock and unlock images and texts, unlock level and visibility. Unlike the other
 * config data classes alongside it, it reports false from IsBlob and returns an empty string from
 * ToLogString. Clone copies each field, giving inBetweens a new list.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

public class PhaseConfigData : IConfigData
{
    public string id;
    public string visualStyleId;
    public int difficulty;
    public int reward;
    public string finalPhase;
    public List<string> inBetweens = new List<string>();
    public string prefabPath;
    public string unlockImage;
    public string lockImage;
    public string unlockDescription;
    public string lockDescription;
    public string unlockAfterLevel;
    public bool visible;
    public string yearbooknamelocked;
    public string yearbooknameunlocked;

    public string GetId()
    {
        return id;
    }

    public string GetTableName()
    {
        return "phase_config";
    }

    public bool IsBlob()
    {
        return false;
    }

    public string ToLogString()
    {
        return string.Empty;
    }

    public IConfigData Clone()
    {
        var newData = new PhaseConfigData();
        newData.id = id;
        newData.visualStyleId = visualStyleId;
        newData.difficulty = difficulty;
        newData.reward = reward;
        newData.finalPhase = finalPhase;
        // The copy gets a new list with the same strings, so adding to or removing from it leaves
        // this object's list unchanged; strings cannot be changed in place, so sharing the
        // elements does not link the two objects.
        newData.inBetweens = new List<string>();
        foreach (var inBetween in inBetweens)
        {
            newData.inBetweens.Add(inBetween);
        }
        newData.prefabPath = prefabPath;
        newData.unlockImage = unlockImage;
        newData.lockImage = lockImage;
        newData.unlockDescription = unlockDescription;
        newData.lockDescription = lockDescription;
        newData.unlockAfterLevel = unlockAfterLevel;
        newData.visible = visible;
        newData.yearbooknamelocked = yearbooknamelocked;
        newData.yearbooknameunlocked = yearbooknameunlocked;
        return newData;
    }
}
