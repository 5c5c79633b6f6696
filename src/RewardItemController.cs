/*
 * Reward-store variant of the item view. It builds the texts and markers from the item properties
 * and shows a fixed price label unless the item is owned. Clicks forward the group to the callback
 * with no checks, and both refresh hooks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItemController : ItemController
{
    public Text Title;
	public Text Description;
	public Text BannerInfo;
	public Text Price;
	public Image MainIcon;
	public GameObject MarkerMostPopular;
	public GameObject MarkerBestValue;
	public GameObject MarkerFree;

	/// <summary>
	/// Item and ItemGroup must be set before SetItemPrice, which reads Item.id. The base Populate
	/// is not called.
	/// </summary>
	public override void Initialize (TabTale.ItemGroupConfigData itemGroupConfigData, TabTale.ItemConfigData itemConfigData, System.Action<TabTale.ItemGroupConfigData> onPurchaseAction = null)
	{
		Item = itemConfigData;
		ItemGroup = itemGroupConfigData;
		SetBasicItemProperties(itemConfigData);
		SetItemPrice(itemGroupConfigData, itemConfigData);
		OnPurchaseAction = onPurchaseAction;
	}
	
	public override void OnPurchaseButtonClicked ()
	{
		if (OnPurchaseAction != null)
		{
			OnPurchaseAction(ItemGroup);
		}
	}

	private void SetItemUpgradeLevel(TabTale.ItemGroupConfigData itemGroupConfigData, TabTale.ItemConfigData itemConfigData)
	{
	}

	/// <summary>
	/// An owned item shows "ACTIVE" and disables the button. Otherwise the label is a fixed "$0.01"
	/// string, not a store lookup.
	/// </summary>
	private void SetItemPrice(TabTale.ItemGroupConfigData itemGroupConfigData, TabTale.ItemConfigData itemConfigData)
	{
		if (InventoryStateModel.HasItem(Item.id))
		{
			if (Price != null)
			{
				Price.text = "ACTIVE";
			}
			if (PurchaseButton != null)
			{
				PurchaseButton.interactable = false;
			}
		}
		else
		{
			if (Price != null)
			{
				Price.text = "$0.01";
			}
			if (PurchaseButton != null)
			{
				PurchaseButton.interactable = true;
			}
		}
	}

	/// <summary>
	/// MarkerFree is not hidden before the loop, so it keeps its prior state unless a "markerFree"
	/// property sets it. Description has no null check here, and bool.Parse throws on values other
	/// than true or false.
	/// </summary>
	private void SetBasicItemProperties(TabTale.ItemConfigData itemConfigData)
	{
		MarkerBestValue.gameObject.SetActive(false);
		MarkerMostPopular.gameObject.SetActive(false);
		
		BannerInfo.transform.parent.gameObject.SetActive(false);
		
		for (int i = 0; i < itemConfigData.properties.Count; i++)
		{
			TabTale.GenericPropertyData data = itemConfigData.properties[i];
			if (data.id == "title")
			{
				Title.text = (data.value);
			}
			if (data.id == "image")
			{
				MainIcon.sprite = SpriteStorage.Get(data.value);
			}
			if (data.id == "description")
			{
				Description.text = (data.value);
			}
			if (data.id == "marker")
			{
				BannerInfo.transform.parent.gameObject.SetActive(true);
				BannerInfo.text = data.value;
			}
			if (data.id == "markerBest")
			{
				MarkerBestValue.gameObject.SetActive(bool.Parse(data.value));
			}
			if (data.id == "markerPopular")
			{
				MarkerMostPopular.gameObject.SetActive(bool.Parse(data.value));
			}
			if (data.id == "markerFree")
			{
				MarkerFree.gameObject.SetActive(bool.Parse(data.value));
			}
		}
	}
	
	/// <summary>
	/// Empty, so the UI reflects only what Initialize set.
	/// </summary>
	public override void OnRefresh ()
	{
		
	}
	
	public override void OnFocusRefresh ()
	{
		
	}
}
