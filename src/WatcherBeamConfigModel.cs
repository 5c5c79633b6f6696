/*
 * Exposes the loaded watcher beam configs as a list, or the first one whose id matches, with null
 * when none does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;

public class WatcherBeamConfigModel : ConfigModel<WatcherBeamConfigData>
{
    public List<WatcherBeamConfigData> GetAllWatcherBeamConfigs()
    {
        return _configs as List<WatcherBeamConfigData>;
    }

    public WatcherBeamConfigData GetWatcherBeamConfigById(string id)
    {
        return _configs.FirstOrDefault(x => x.id == id);
    }
}
