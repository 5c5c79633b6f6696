using strange.extensions.command.impl;
using UnityEngine;

namespace TabTale
{
	/// <summary>
	/// Opens a mystery box: uses one owned box, gives one reward drawn from the box's reward config
	/// (its itemTypeKey, else its id), then dispatches MysteryBoxOpenedSignal with what it gave.
	/// </summary>
	public class OpenMysteryBoxCommand : Command
	{
		[Inject] public ItemConfigData box { get; set; }
		[Inject] public InventoryStateModel inventoryStateModel { get; set; }
		[Inject] public RewardService rewardService { get; set; }
		[Inject] public MysteryBoxOpenedSignal mysteryBoxOpenedSignal { get; set; }

		public override void Execute()
		{
			if (box == null) return;
			string configId = !string.IsNullOrEmpty(box.itemTypeKey) ? box.itemTypeKey : box.id;
			var reward = rewardService.PickRandomReward(configId);
			if (reward == null)
			{
				Debug.LogError("OpenMysteryBoxCommand: reward config " + configId + " of box " + box.id + " has no reward items");
				return;
			}
			if (inventoryStateModel.HasItem(box.id)) inventoryStateModel.DecreaseQuantity(box.id, 1);
			rewardService.CollectRewardItem(reward);
			mysteryBoxOpenedSignal.Dispatch(new MysteryBoxData { rewardItemId = reward.id, rewards = reward.rewards.Clone() });
		}
	}
}
