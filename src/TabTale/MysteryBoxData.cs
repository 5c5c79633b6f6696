using System.Collections.Generic;

namespace TabTale
{
	/// <summary>
	/// An opened mystery box: the reward item it gave and what that reward holds.
	/// </summary>
	public class MysteryBoxData
	{
		public string rewardItemId = string.Empty;
		public List<GameElementData> rewards = new List<GameElementData>();
	}
}
