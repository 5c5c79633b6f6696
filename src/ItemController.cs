/*
 * Base view for a shop item. It holds the item, its group and the purchase callback, and it finds
 * the purchase button among its children on Awake. Subclasses override Initialize and the refresh
 * and click hooks. By default a click only forwards the group to the callback.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ItemController : GameView
{
	
	protected Action<ItemGroupConfigData> OnPurchaseAction;
	protected ItemConfigData Item;
	protected ItemGroupConfigData ItemGroup;

	/// <summary>
	/// Found in Awake as the first Button in this object or its children. It stays null if none
	/// exists, which the subclasses' null checks allow.
	/// </summary>
	protected Button PurchaseButton;
	protected string NO_INTERNET_CONNECTION = "No internet connection";
	protected string NOT_LOGGED_IN_NOTIFICATION = "Purchase failed";

	[Inject]
	public IBillingService billingService { get; set; }

	[Inject]
	public IItemManager ItemManager
	{
		get;
		set;
	}

	[Inject]
	public MapConfigModel 	 MapConfigModel {get;set;}
	
	[Inject]
	public MapStateModel	 MapStateModel {get;set;}
	
	[Inject]
	public SpriteStorage SpriteStorage { get; set; }
	
	[Inject]
	public InventoryStateModel InventoryStateModel { get; set; }

	[Inject]
	public CurrencyStateModel CurrencyStateModel { get; set; }

	protected override void Awake()
	{
		base.Awake();
		PurchaseButton = GetComponentInChildren<Button>();
	}

	/// <summary>
	/// Stores the config and callback for later clicks and refreshes. The callback may be null, in
	/// which case clicks do nothing.
	/// </summary>
	public virtual void Initialize (ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData, Action<ItemGroupConfigData> onPurchaseAction = null)
	{
		Populate(itemGroupConfigData, itemConfigData);
		Item = itemConfigData;
		ItemGroup = itemGroupConfigData;
		OnPurchaseAction = onPurchaseAction;
	}

	private void Populate(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
	{
		for (int i = 0; i < itemConfigData.properties.Count; i++)
		{
			GenericPropertyData data = itemConfigData.properties[i];
		}
	}

	public virtual void OnFocusRefresh ()
	{
		Debug.Log("OnFocusRefresh: " + name);
	}
	
	public virtual void OnRefresh ()
	{
		Debug.Log("OnRefresh: " + name);
	}
	
	/// <summary>
	/// Passes the group rather than the single item, so the receiver decides which item of the
	/// group to buy.
	/// </summary>
	public virtual void OnPurchaseButtonClicked ()
	{
		Debug.Log("OnPurchaseButtonClicked");
		if (OnPurchaseAction != null)
		{
			OnPurchaseAction(ItemGroup);
		}
	}
}
