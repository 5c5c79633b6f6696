/*
 * Builds a tab of shop item rows under the tab's vertical layout group. For each item group it
 * picks a prefab, from a "UI_PREFAB" asset on the item's config or else from the tab's Id. It then
 * instantiates that prefab and initializes its ItemController. The created controllers are kept in
 * a list that Refresh, OnFocusRefresh and IsRVAvailable walk, so these act only on rows Initialize
 * has built. Show and Hide just toggle the game object.
 */
using System;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class TabController : GameView 
{
	public string Id;
	
	[Inject] public GameStorage Storage { get; set; }

    [Inject]
    public IItemManager ItemManager { get; set; }

    private Transform _content;
	protected ItemGroupConfigData ItemGroup;
    private CoinItemController _analyticCoinItemController;

    private List<ItemController> _items = new List<ItemController>();
    
    public void Show()
    {
		this.gameObject.SetActive(true);
    }

    public void Hide()
    {
		this.gameObject.SetActive(false);
    }

    public virtual void Initialize(List<ItemGroupConfigData> itemGroup, Action<ItemGroupConfigData> onPurchaseAction = null)
    {
        // Passing true includes inactive children, and the first VerticalLayoutGroup found becomes
        // the parent of every row.
        _content = gameObject.GetComponentInChildren<VerticalLayoutGroup>(true).transform;

        for (int i = 0; i < itemGroup.Count; i++)
        {
            string uiPrefab = string.Empty;
            
            var item = ItemManager.GetItemConfigData(itemGroup[i]);

            // The loop does not break, so if several assets have the id "UI_PREFAB", the last one
            // wins.
            for (int j = 0; j < item.assets.Count; j++)
            {
                if(item.assets[j].id == "UI_PREFAB")
                {
                    Debug.Log("We have a UI_PREFAB -> " + item.assets[j].value);
                    uiPrefab = item.assets[j].value;

                }
            }
                
            // An empty uiPrefab falls back to the Id-based choice; a null prefab silently skips
            // the group.
            GameObject prefabObj = uiPrefab == string.Empty ? GetPrefab(itemGroup[i]) : Storage.Get(uiPrefab);
            
			if (prefabObj != null)
			{
                GameObject go = GameObject.Instantiate<GameObject> (prefabObj);

				if (go != null) 
				{
					// Passing false keeps the prefab's local layout values instead of its world
					// position.
					go.transform.SetParent (_content, false);
					ItemController itemController = go.GetComponent<ItemController> ();
                    itemController.Initialize (itemGroup[i], ItemManager.GetItemConfigData(itemGroup[i]), onPurchaseAction);
                    _items.Add (itemController);
				}
			}
        }
    }

    public virtual void Refresh()
    {
		for (int i = 0; i < _items.Count; i++) 
		{
			_items[i].OnRefresh();	
		}
    }

    /// <summary>
    /// Only an exact CoinItemController type matches, not a subclass; the first match is cached and
    /// its result returned, and 0 means no such row exists.
    /// </summary>
    public int IsRVAvailable()
    {
        for (int i = 0; i < _items.Count; i++)
        {

            if(_items[i].GetType() == typeof(CoinItemController))
            {
                _analyticCoinItemController = (CoinItemController)_items[i];
                return _analyticCoinItemController.IsRVItemAvailable();
            }

        }

        return 0;
            
    }


    public virtual void OnFocusRefresh()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].OnFocusRefresh();	
        }
    }

    virtual protected void Populate(List<ItemGroupConfigData> groupData)
	{

	}

	protected virtual GameObject GetPrefab(ItemGroupConfigData itemgroup)
	{
        Debug.Log ("ItemGroup: " + itemgroup.id);
		GameObject prefab = null;

        // Any other Id leaves prefab null, so those groups get no row.
        switch (Id)
        {
            case "Upgrades":
                    prefab = Storage.Get ("UI_Item_Upgrade");
			break;
		case "Special":
                // Full packs are checked before thumbnail packs, so a full pack never uses the
                // semi-pack prefab.
                if (ItemManager.IsGroupAPack (itemgroup)) {
                    if (ItemManager.IsGroupAFullPack (itemgroup)) {
                        prefab = Storage.Get ("UI_Item_Special_Full_Pack");
                    } else if (ItemManager.IsPackWithThumbnails (itemgroup)) {
                        prefab = Storage.Get ("UI_Item_Special_Semi_Pack");
                    } else {
                        prefab = Storage.Get ("UI_Item_Special_Simple_Pack");
                    }
                } else {
                    prefab = Storage.Get ("UI_Item_Special_Single");		
                }
                break;
            case "Coins":
                    prefab = Storage.Get ("UI_Item_Coins");			
                break;
			
        }

        return prefab;
    }
}
