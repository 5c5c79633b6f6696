/*
 * Looks up a loaded map config by id ("Default" when no id is given) and returns null when none
 * matches.
 */
using System.Linq;
using TabTale;

public class MapConfigModel : ConfigModel<MapConfigData>
{
    public MapConfigData GetMapConfigById(string id = "Default")
    {
        var config = _configs.FirstOrDefault(x => x.id == id);

        return config;
    }
}
