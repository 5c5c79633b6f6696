/*
 * Exposes the loaded watcher configs as a list, or the first one whose id matches, with null when
 * none does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;

public class WatcherConfigModel : ConfigModel<WatcherConfigData>
{
    public List<WatcherConfigData> GetAllWatcherConfigs()
    {
        return _configs as List<WatcherConfigData>;
    }

    public WatcherConfigData GetWatcherConfigById(string id)
    {
        return _configs.FirstOrDefault(x => x.id == id);
    }
}
