/*
 * Exposes the loaded phase configs as a list, or the first one whose id matches, with null when
 * none does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;

public class PhaseConfigModel : ConfigModel<PhaseConfigData>
{
    public List<PhaseConfigData> GetAllPhaseConfigs()
    {
        return _configs as List<PhaseConfigData>;
    }

    public PhaseConfigData GetPhaseConfigById(string id)
    {
        return _configs.FirstOrDefault(x => x.id == id);
    }
}
