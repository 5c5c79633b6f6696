/*
 * One link in a purchase chain that only logs groups in category "Free", buying nothing, and hands
 * every other group to the successor when one is set.
 */
using UnityEngine;
using TabTale;


public class FreeItemPurchaseHandler : IPurchaseHandler
{
	public IPurchaseHandler Successor { get; set; }

	public void HandleRequest(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log (GetType());

		if (itemGroupConfigData.category == "Free") 
		{
			Debug.Log ("Handle FreeItemPurchaseHandler");
		}
		else if (Successor != null)
		{
			Successor.HandleRequest (itemGroupConfigData);
		}
	}

	public void SetSuccessor(IPurchaseHandler successor)
	{
		Successor = successor;
	}
}
