/*
 * Looks up outfit configs by id and defines OutfitEffect, a serializable entry with an effect
 * type, a powerup type, a description and a value, held in OutfitConfigData's effects list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;

public class OutfitConfigModel : ConfigModel<OutfitConfigData>
{
    public List<OutfitConfigData> GetAllOutfitConfigs()
    {
        // The as cast yields null if the underlying collection is not a List of this type;
        // otherwise it returns that same list, not a copy.
        return _configs as List<OutfitConfigData>;
    }

    public OutfitConfigData GetOutfitConfigById(string id)
    {
        // With duplicate ids the earliest entry wins; no match gives null.
        return _configs.FirstOrDefault(x => x.id == id);
    }
}

[Serializable]
public class OutfitEffect
{
    public enum Effect
    {
        NONE,
        POWER_DURTION,
        GAME_TIME,
        HUNGER_TIME,
        GOLD_MODIFIER,
        REVIVE
    }

    public Effect type;
    public PowerupConfigData.Type power;
    public string description = "effect";
    public float value;

    public OutfitEffect Clone()
    {
        // All four fields are value types or strings, so the copy is independent of the original.
        OutfitEffect newEffect = new OutfitEffect();
        newEffect.type = type;
        newEffect.power = power;
        newEffect.description = description;
        newEffect.value = value;
        return newEffect;
    }
}
