/*
 * Looks up powerup configs: GetAllPatronConfigs returns the list, and GetPatronConfigById returns
 * the first id match or null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;

public class PowerupConfigModel : ConfigModel<PowerupConfigData>
{
    public List<PowerupConfigData> GetAllPatronConfigs()
    {
        return _configs as List<PowerupConfigData>;
    }

    public PowerupConfigData GetPatronConfigById(string id)
    {
        return _configs.FirstOrDefault(x => x.id == id);
    }
}
