/*
 * Exposes the loaded level configs as a list, or the first one whose id matches, with null when
 * none does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;

public class LevelConfigModel : ConfigModel<LevelConfigData>
{
    public List<LevelConfigData> GetAllLevelConfigs()
    {
        return _configs as List<LevelConfigData>;
    }

    public LevelConfigData GetLevelConfigById(string id)
    {
        return _configs.FirstOrDefault(x => x.id == id);
    }
}
