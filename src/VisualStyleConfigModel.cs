/*
 * Looks up visual styles: GetAllLevelConfigs returns the loaded list, and GetLevelConfigById
 * returns the first id match or null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;

public class VisualStyleConfigModel : ConfigModel<VisualStyleConfigData>
{
    public List<VisualStyleConfigData> GetAllLevelConfigs()
    {
        return _configs as List<VisualStyleConfigData>;
    }

    public VisualStyleConfigData GetLevelConfigById(string id)
    {
        return _configs.FirstOrDefault(x => x.id == id);
    }
}
