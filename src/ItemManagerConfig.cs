/*
 * An asset created from the Configs menu that loads item and item-group configs from a local
 * GameDB and splits them by category. LoadItemConfigs creates and initialises the database on
 * first use, loads flat item records into upgrade, special and coin lists, then loads group
 * records into id-keyed dictionaries for power-ups and costumes. The public string lists are not
 * filled by the shown code, and Save only logs.
 */
using UnityEngine;
using TabTale;
using Vexe.Runtime.Types;
using System.Collections.Generic;
using System.Linq;

[CreateAssetMenu(menuName = "Configs/Item Config")]
public class ItemManagerConfig : BaseScriptableObject
{
    /// <summary>
    /// Created and initialised by the first LoadItemConfigs call, then reused by later calls.
    /// </summary>
    private GameDB _gameDb;

    public List<string> Upgrades = new List<string>();

    public List<string> Specials = new List<string>();

    public List<string> Coins = new List<string>();

    public List<string> Costumes = new List<string>();

    public List<string> UnlockedByDefault = new List<string>();

    [Show, Display(Seq.Filter | Seq.LineNumbers), Whitespace(Left = 5f), PerItem("Whitespace")]
    private List<ItemGroupConfigData> _itemConfigGroupData = new List<ItemGroupConfigData>();

    [Show, Display(Seq.Filter | Seq.LineNumbers), Whitespace(Left = 5f), PerItem("Whitespace")]
    private List<ItemConfigData> _itemConfigData = new List<ItemConfigData>();

    [Show, Display(Seq.Filter | Seq.LineNumbers), Whitespace(Left = 5f), PerItem("Whitespace")]
    private List<ItemConfigData> _upgrades = new List<ItemConfigData>();

    [Show, Display(Seq.Filter | Seq.LineNumbers), Whitespace(Left = 5f), PerItem("Whitespace")]
    private List<ItemConfigData> _specials = new List<ItemConfigData>();

    [Show, Display(Seq.Filter | Seq.LineNumbers), Whitespace(Left = 5f), PerItem("Whitespace")]
    private List<ItemConfigData> _coins = new List<ItemConfigData>();

    [Show, Display(Seq.Filter | Seq.LineNumbers), Whitespace(Left = 5f)]
    private Dictionary<string, ItemGroupConfigData> _ct4 = new Dictionary<string, ItemGroupConfigData>();

    [Show, Display(Seq.Filter | Seq.LineNumbers), Whitespace(Left = 5f)]
    private Dictionary<string, ItemGroupConfigData> _costumes = new Dictionary<string, ItemGroupConfigData>();

    [Show]
    public void LoadItemConfigs()
    {
        Debug.Log("Load Item Configs");

        if (_gameDb == null)
        {
            _gameDb = new GameDB();
            _gameDb.InitLocalDB();
        }

        // The as-cast yields null when LoadConfig returns anything other than a
        // List<ItemConfigData>; the checks below then skip filtering, so the previous lists are
        // kept.
        _itemConfigData = _gameDb.LoadConfig<ItemConfigData>() as List<ItemConfigData>;

        if (_itemConfigData != null)
        {
            // Item records match categories exactly, whereas group records below match by
            // substring.
            _upgrades = _itemConfigData.Where(item => item.category == "Powerup").ToList();
        }

        if (_itemConfigData != null)
        {
            _specials = _itemConfigData.Where(item => item.category == "Boost").ToList();
        }

        if (_itemConfigData != null)
        {
            _coins = _itemConfigData.Where(item => item.category == "Store" || item.category == "Store_Reward_Video").ToList();
        }

        _itemConfigGroupData = _gameDb.LoadConfig<ItemGroupConfigData>() as List<ItemGroupConfigData>;

        if (_itemConfigGroupData != null)
        {
            // Any category containing "Powerup" qualifies; ToDictionary throws ArgumentException
            // if two matching groups share an id, and a null category throws
            // NullReferenceException.
            _ct4 = _itemConfigGroupData.Where(itemGroup => itemGroup.category.Contains("Powerup")).ToDictionary(item => item.id, item => item);
        }

        if (_itemConfigGroupData != null)
        {
            // A group is included when its category contains either costume name, and it is keyed
            // by id like the power-up groups.
            _costumes = _itemConfigGroupData.Where(itemGroup => itemGroup.category.Contains("TomCostumes") || itemGroup.category.Contains("TaffyCostumes")).ToDictionary(item => item.id, item => item);
        }
    }

    [Show]
    public void Save()
    {
        // Only logs; nothing is written to the database.
        Debug.Log("Save DB");
    }
}
