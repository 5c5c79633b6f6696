/*
 * A chain link that only logs groups whose category equals ItemGroupID.REWARD_VIDEO and hands
 * every other group to its successor, or drops it if none is set.
 */
using TabTale;
using UnityEngine;

public class RewardVideoPurchaseHandler  : IPurchaseHandler
{
	public IPurchaseHandler Successor { get; set; }
	
	public void HandleRequest(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log(GetType());
		
		if (itemGroupConfigData.category == ItemGroupID.REWARD_VIDEO)
		{
			Debug.Log("Handle request: " + itemGroupConfigData.id);
		}
		else 
		{
			if(Successor != null)
				Successor.HandleRequest(itemGroupConfigData);
		}
	}

	public void SetSuccessor(IPurchaseHandler successor)
	{
		Successor = successor;
	}
}
