/// <summary>
/// Defines prefab name constants in loose groups: UI_Item_ entries, CT5_ entries (a bell, graffiti,
/// a power-up, heroes, outfits, a cleaner and a seat), unprefixed hero names, and two other UI and
/// state entries. Each value is the constant's name written in the value's own letter case. Nothing
/// here checks that a value matches an existing asset.
/// </summary>
public class PrefabID {
    /// <summary>
    /// The constant names are upper-cased, but the values keep mixed case, so UI_ITEM_COINDOUBLER
    /// holds UI_Item_CoinDoubler. A string comparison against these values has to use the exact
    /// casing.
    /// </summary>
    public const string TOGGLE_INPUT = "Toggle_Input";
    public const string UI_ITEM_CATALOG = "UI_Item_Catalog";
    public const string UI_ITEM_CHARACTER = "UI_Item_Character";
    public const string UI_ITEM_COINDOUBLER = "UI_Item_CoinDoubler";
    public const string UI_ITEM_COINS = "UI_Item_Coins";
    public const string UI_ITEM_FBFRIEND = "UI_Item_FBFriend";
    public const string UI_ITEM_GOAL = "UI_Item_Goal";
    public const string UI_ITEM_REMOVEADS = "UI_Item_RemoveAds";
    public const string UI_ITEM_REWARD_VIDEO = "UI_Item_Reward_Video";
    public const string UI_ITEM_REWARD_VIDEO_UPGRADE = "UI_Item_Reward_Video_Upgrade";
    public const string UI_ITEM_SPECIAL_FULL_PACK = "UI_Item_Special_Full_Pack";
    public const string UI_ITEM_SPECIAL_SEMI_PACK = "UI_Item_Special_Semi_Pack";
    public const string UI_ITEM_SPECIAL_SIMPLE_PACK = "UI_Item_Special_Simple_Pack";
    public const string UI_ITEM_SPECIAL_SINGLE = "UI_Item_Special_Single";
    public const string UI_ITEM_UPGRADE = "UI_Item_Upgrade";
    public const string W = "W";
    public const string CT5_BELL = "CT5_Bell";
    public const string CT5_CLIENT_DEFAULT_GRAFFITI_INVISIBLECLIENT = "CT5_client_default_graffiti_InvisibleClient";
    public const string CT5_DISTRACTION_POWER_UP = "CT5_distraction_power_up";
    public const string CT5_FINAL_GRAFFITI_TEST_1 = "CT5_final_graffiti_Test_1";
    /// <summary>
    /// The CT5_HERO_ pair and the later unprefixed HERO_ pair differ only by the CT5_ prefix, so
    /// they are four distinct values.
    /// </summary>
    public const string CT5_HERO_FEMALE = "CT5_Hero_Female";
    public const string CT5_HERO_MALE = "CT5_Hero_Male";
    /// <summary>
    /// The outfits form two parallel lists of nine styles each, female then male, in the same
    /// alphabetical order from colorful to uncle_sam. A style added to only one list has no
    /// counterpart in the other.
    /// </summary>
    public const string CT5_OUTFIT_FEMALE_COLORFUL = "CT5_outfit_female_colorful";
    public const string CT5_OUTFIT_FEMALE_DURABLE = "CT5_outfit_female_durable";
    public const string CT5_OUTFIT_FEMALE_ELVIS = "CT5_outfit_female_elvis";
    public const string CT5_OUTFIT_FEMALE_FAST = "CT5_outfit_female_fast";
    public const string CT5_OUTFIT_FEMALE_JEDI = "CT5_outfit_female_jedi";
    public const string CT5_OUTFIT_FEMALE_NINJA = "CT5_outfit_female_ninja";
    public const string CT5_OUTFIT_FEMALE_PAINTER = "CT5_outfit_female_painter";
    public const string CT5_OUTFIT_FEMALE_PILOT = "CT5_outfit_female_pilot";
    public const string CT5_OUTFIT_FEMALE_UNCLE_SAM = "CT5_outfit_female_uncle_sam";
    public const string CT5_OUTFIT_MALE_COLORFUL = "CT5_outfit_male_colorful";
    public const string CT5_OUTFIT_MALE_DURABLE = "CT5_outfit_male_durable";
    public const string CT5_OUTFIT_MALE_ELVIS = "CT5_outfit_male_elvis";
    public const string CT5_OUTFIT_MALE_FAST = "CT5_outfit_male_fast";
    public const string CT5_OUTFIT_MALE_JEDI = "CT5_outfit_male_jedi";
    public const string CT5_OUTFIT_MALE_NINJA = "CT5_outfit_male_ninja";
    public const string CT5_OUTFIT_MALE_PAINTER = "CT5_outfit_male_painter";
    public const string CT5_OUTFIT_MALE_PILOT = "CT5_outfit_male_pilot";
    public const string CT5_OUTFIT_MALE_UNCLE_SAM = "CT5_outfit_male_uncle_sam";
    public const string CT5_PREFAB_CLEANER = "CT5_prefab_cleaner";
    public const string CT5_UNIVERSAL_SAFEZONESEAT_MALE = "CT5_universal_SafeZoneSeat_male";
    public const string HERO_FEMALE = "Hero_Female";
    public const string HERO_MALE = "Hero_Male";
    /// <summary>
    /// These last two entries fall outside the UI_Item_ and CT5_ groups above.
    /// </summary>
    public const string PATRON_EMOTICON_STATE = "Patron_Emoticon_State";
    public const string UI_LEVEL_OBJECTIVE = "UI_Level_Objective";
}
