// Stand-in for the maker's SDK settings: the one settings asset of the SDK, read through Instance.
// This build is a release build, so its debug flag is off.
namespace TabTale
{
	public class GsdkSettingsData
	{
		public static readonly GsdkSettingsData Instance = new GsdkSettingsData();

		public bool IsDebugEnabled { get; private set; }
	}
}
