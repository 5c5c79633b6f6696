/*
 * A chain link that claims only groups whose category is exactly "Single use" and just logs them;
 * other groups go to the successor, if one is set.
 */
using TabTale;
using UnityEngine;

public class SingleUsePurchaseHandler : IPurchaseHandler
{
	public IPurchaseHandler Successor { get; set; }
	
	public void HandleRequest(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log(GetType());
		if (itemGroupConfigData.category == "Single use")
		{
			Debug.Log("Handler: " + itemGroupConfigData.id);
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
