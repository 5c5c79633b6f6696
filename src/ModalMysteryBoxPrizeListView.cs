/*
 * Fills a mystery box prize list modal with three panels of rewards and drives its open and close
 * animations. When the started signal fires with a box config ID, the rewards for that box are
 * fetched and split into rare, special and common ID lists. The jackpot amount text is set along
 * the way. Each list is then laid out in its panel by cloning a template row, and the
 * "AnimationIn" trigger is set. The close button and the back button set "AnimationOut", and the
 * out-finished signal closes the modal, with both signal listeners attached only while the object
 * is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Linq;

public class ModalMysteryBoxPrizeListView : BaseModalView, IBackButtonListener
{
    [Inject]
    public RewardService rewardService { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public CollectibleConfigModel collectibleConfigModel { get; set; }

    private Animator animator;

    public GameObject jackPot;
    public GameObject rarePanel;
    public GameObject specialPanel;
    public GameObject commonPanel;

    [Inject]
    public ModalMysteryBoxPrizeListStarted modalMysteryBoxPrizeListStarted{get;set;}

    [Inject]
    public ModalMysteryBoxPrizeListInFinished modalMysteryBoxPrizeListInFinished{get;set;}

    [Inject]
    public ModalMysteryBoxPrizeListOutFinished modalMysteryBoxPrizeListOutFinished{get;set;}

    /// <summary>
    /// Holds the reward entries returned for the current box ID and is replaced on each start.
    /// </summary>
    List<RewardItemConfigData> listAllRewarsInBox = new  List<RewardItemConfigData>();

    /// <summary>
    /// IDs per rarity, filled by GetAndSortRewards and read by AddItemsInPanel; rare and special
    /// IDs come from item rewards, common IDs from collectible (State) rewards.
    /// </summary>
    List<string> listOfRareItems = new List<string>();
    List<string> listOfSpecialItems = new List<string>();
    List<string> listOfCommonItems = new List<string>();

    public Text jackPotPrize;

    /// <summary>
    /// Overwritten by every start signal; the initial value matches the handler's default argument.
    /// </summary>
    string MysteryBoxConfigID = "MysteryBoxNormal";

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Listeners are added here and removed in OnDisable, so a disabled modal reacts to neither
    /// signal and repeated enable cycles do not stack duplicate handlers.
    /// </summary>
    protected override void OnEnable() {
        base.OnEnable();
        this.modalMysteryBoxPrizeListStarted.AddListener(this.OnMysteryBoxPrizeStarted);
        this.modalMysteryBoxPrizeListOutFinished.AddListener(this.OnAnimationOutMysteryBoxPrizw);
    }

    protected override void OnDisable() {
        base.OnDisable();
        this.modalMysteryBoxPrizeListStarted.RemoveListener(this.OnMysteryBoxPrizeStarted);
        this.modalMysteryBoxPrizeListOutFinished.RemoveListener(this.OnAnimationOutMysteryBoxPrizw);
    }

    /// <summary>
    /// Sorting runs before the panels are filled because AddItemsInPanel reads the three lists that
    /// GetAndSortRewards rebuilds. The animator is fetched on the first start and reused by
    /// BackAnimation afterwards.
    /// </summary>
    private void OnMysteryBoxPrizeStarted(string configID = "MysteryBoxNormal") {

        MysteryBoxConfigID = configID;

        GetAndSortRewards();

        if (animator == null)
        {
            animator = (Animator)this.gameObject.GetComponent ("Animator"); 
        }

        AddItemsInPanel(rarePanel, listOfRareItems);
        AddItemsInPanel(specialPanel, listOfSpecialItems);
        AddItemsInPanel(commonPanel, listOfCommonItems);
        animator.SetTrigger ("AnimationIn");
    }
   
    private void GetAndSortRewards()
    {

        listAllRewarsInBox.Clear();
        // The returned list replaces the field, so the Clear above only empties the previous list
        // object.
        listAllRewarsInBox = rewardService.RewardsList(MysteryBoxConfigID);

        listOfRareItems.Clear();
        listOfSpecialItems.Clear();
        listOfCommonItems.Clear();

        // A reward entry can hold several elements, and it is the entry ID r.id, not the element
        // key, that gets classified and stored. An entry with two matching item elements is
        // therefore added twice.
        foreach(RewardItemConfigData r in listAllRewarsInBox)
        {
            foreach(GameElementData g in r.rewards)
            {
                if(g.type == GameElementType.Item)
                {

                    // An item element whose key contains "Jackpot" only updates the jackpot text
                    // and is never listed. "N00" prints the quantity with group separators and no
                    // decimals, so 25000 becomes "25,000 COINS!" under an English culture.
                    if(g.key.Contains ("Jackpot"))
                    {
                        jackPotPrize.text = itemConfigModel.GetQuantity(g.key).ToString("N00") + " COINS!";
                    }
                    else
                    {
                        List<GenericPropertyData> props = itemConfigModel.GetProperties(r.id);

                        foreach(GenericPropertyData dat in props)
                        {
                            // bool.Parse accepts only "true" or "false", ignoring case, and throws
                            // FormatException for anything else. An entry without this property is
                            // never listed.
                            if(dat.id == "visibleInPrizeList" )
                            {
                                if(bool.Parse(dat.value))
                                {
                                    foreach(GenericPropertyData dataQ in props)
                                    {
                                        if(dataQ.id == "rarity")
                                        {

                                            // Enum.Parse is case sensitive here, so rarity values
                                            // must match PrizeType names exactly, and an unknown
                                            // name throws ArgumentException. Items tagged COMMON
                                            // or NONE are dropped on this path.
                                            if((PrizeType)System.Enum.Parse(typeof(PrizeType), dataQ.value) == PrizeType.RARE)
                                                listOfRareItems.Add(r.id);

                                            if((PrizeType)System.Enum.Parse(typeof(PrizeType), dataQ.value) == PrizeType.SPECIAL)
                                                listOfSpecialItems.Add(r.id);

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Collectible rewards are looked up in the collectible config, and only their
                // COMMON rarity is kept; RARE or SPECIAL collectibles appear in no panel.
                if(g.type == GameElementType.State)
                {
                    List<GenericPropertyData> props = collectibleConfigModel.GetProperies(r.id);

                    foreach(GenericPropertyData dat in props)
                    {
                        if(dat.id == "visibleInPrizeList" )
                        {
                            if(bool.Parse(dat.value))
                            {
                                foreach(GenericPropertyData dataQ in props)
                                {
                                    if(dataQ.id == "rarity")
                                    {
                                        if((PrizeType)System.Enum.Parse(typeof(PrizeType), dataQ.value) == PrizeType.COMMON)
                                            listOfCommonItems.Add(r.id);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Member names must match the "rarity" property strings in config, since those strings are
    /// parsed by name.
    /// </summary>
    public enum PrizeType
    {
        NONE,
        RARE,
        SPECIAL,
        COMMON
    }

    private void OnAnimationInMysteryBoxPrize(){

    }

    /// <summary>
    /// Runs on the out-finished signal and is the only place the modal is closed; the close and
    /// back actions just start the out animation.
    /// </summary>
    private void OnAnimationOutMysteryBoxPrizw(){
        this.gameObject.GetComponent<AppModalView>().Close();
    }


    // METHODS TO SET THE ITEMS IN THE LIST
    private void AddItemsInPanel(GameObject root, List<string> listOfItems)
    {
        // All three panels must share this child layout. FindChild returns null for a missing
        // path, and reading .gameObject on that null throws.
        GameObject list = root.transform.FindChild("ScrollView/ViewPort/ListOfItems").gameObject;
        // Clones from the previous opening are removed first, so rows do not accumulate across
        // openings.
        RemoveChildrenFromPanel(list);

        GameObject prefabInHierarcProForScal = root.transform.FindChild("ScrollView/ViewPort/ListOfItems/item").gameObject;
        // The template row stays in the hierarchy and is hidden when the list is empty, so an
        // empty rarity shows no rows.
        prefabInHierarcProForScal.SetActive(listOfItems.Count > 0);

        ScrollRect scroll = root.transform.FindChild("ScrollView").gameObject.GetComponent<ScrollRect>();

        // The scroll position is reset to the left edge so each opening starts at the first item.
        scroll.horizontalNormalizedPosition = 0f;

        for (int i = 0; i < listOfItems.Count; i++)
        {
            // Entry 0 fills the template itself; with an empty list the template is hidden.
            if(i > 0)
            {
                // Each clone copies the template's current scale and world position and is named
                // item1, item2 and so on, which lets RemoveChildrenFromPanel tell clones from the
                // template. For example, three rare IDs fill the template with ID 0 and create
                // item1 and item2 for IDs 1 and 2.
                GameObject item = (GameObject)GameObject.Instantiate(prefabInHierarcProForScal);
                item.name = "item" + (i);
                item.transform.parent = list.transform;
                item.transform.localScale = prefabInHierarcProForScal.transform.localScale;
                item.transform.position = prefabInHierarcProForScal.transform.position;
                SetItem(root, item, listOfItems[i]);
            }

            else
                SetItem(root, prefabInHierarcProForScal, listOfItems[i]);

        }
    }

     private void SetItem(GameObject itemRoot, GameObject thisItem, string itemID)
     {
        // The panel's GameObject name selects which row component is filled; a root with any other
        // name leaves the row untouched.
        if(itemRoot.name == "RARE_PANEL")
        {
            MysteryRareItem rareItemComponent;
            rareItemComponent = thisItem.GetComponent<MysteryRareItem>();

            rareItemComponent.SetImageIcon(itemConfigModel.GetAsset(itemID, "rarityImage").value);
            rareItemComponent.SetAmountPrice(itemConfigModel.GetQuantity(itemID).ToString());

            List<GenericPropertyData> props = itemConfigModel.GetProperties(itemID);
            // Every "description" property is applied in turn, so if there are several, the last
            // one wins.
            foreach(GenericPropertyData dataQ in props)
            {
                if(dataQ.id == "description")
                {
                    rareItemComponent.SetDescriptionText(dataQ.value);
                }
            }
        }

        if(itemRoot.name == "SPECIAL_PANEL")
        {
            MysterySpecialItem specialItemComponent; 
            specialItemComponent = thisItem.GetComponent<MysterySpecialItem>();

            specialItemComponent.SetImageIcon(itemConfigModel.GetAsset(itemID, "rarityImage").value);
            specialItemComponent.SetAmountPrice(itemConfigModel.GetQuantity(itemID).ToString());

            List<GenericPropertyData> props = itemConfigModel.GetProperties(itemID);
            foreach(GenericPropertyData dataQ in props)
            {
                if(dataQ.id == "description")
                {
                    specialItemComponent.SetDescriptionText(dataQ.value);
                }
            }
        }

        if(itemRoot.name == "COMMON_PANEL")
        {
            MysteryCommonItem commonItemComponent; 
            commonItemComponent = thisItem.GetComponent<MysteryCommonItem>();

            // Common rows get only an icon, taken from the collectible's "rarityImage" asset; no
            // amount or description is set.
            List<AssetData> propsList = collectibleConfigModel.GetAssets(itemID);

            foreach(AssetData data in propsList)
            {
                if(data.id == "rarityImage")
                    commonItemComponent.SetImageIcon(data.value);
            }
        }
     }

    private void RemoveChildrenFromPanel(GameObject root) 
    {
        // GameObject.Destroy is deferred to the end of the frame, so childCount and the indices
        // stay stable in this loop. Every child except the one named "item" is visited and
        // removed.
        for(int i = 0; i < root.transform.childCount; i++)
        {
            if(!(root.transform.GetChild(i).gameObject.name).Equals("item"))
                GameObject.Destroy(root.transform.GetChild(i).gameObject);
        }
    }

    // CLOSE BUTTON
    private void BackAnimation(){
        // The modal closes only after this animation reports its end through the out-finished
        // signal.
        animator.SetTrigger ("AnimationOut");
    }

    public void OnCloseButtomCliced()
    {
        BackAnimation();
    }

    //BACKBUTTON PLATAFORM METHODS

    public void SubscribeToBackButtonEvent()
    {

    }

    public void UnSubscribeFromBackButtonEvent()
    {

    }

    /// <summary>
    /// Each back press starts the same out animation as the close button and reports the press as
    /// handled.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        BackAnimation();
        return true;
    }
}
