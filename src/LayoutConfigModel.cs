/*
 * Looks up the loaded layout configs: all of them, or the first with a matching id, else null.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;

public class LayoutConfigModel : ConfigModel<LayoutConfigData>
{
	public List<LayoutConfigData> GetAllLayoutConfigs()
	{
		return _configs as List<LayoutConfigData>;
	}

	public LayoutConfigData GetLayoutConfigById(string id)
	{
		return _configs.FirstOrDefault(x => x.id == id);
	}
}
