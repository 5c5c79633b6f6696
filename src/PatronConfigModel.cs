/*
 * Exposes the loaded patron configs as a list, or the first one whose id matches, with null when
 * none does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;

public class PatronConfigModel : ConfigModel<PatronConfigData>
{
    public List<PatronConfigData> GetAllPatronConfigs()
    {
        return _configs as List<PatronConfigData>;
    }

    public PatronConfigData GetPatronConfigById(string id)
    {
        return _configs.FirstOrDefault(x => x.id == id);
    }

}
