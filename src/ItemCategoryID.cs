/// <summary>
/// String constants naming item categories. CORRIDOR, TUTORIAL_MYSTERY_BOX and TUTORIAL_UPGRADE
/// hold values that differ from their constant names, so compare against the values.
/// </summary>
public class ItemCategoryID
{
	public const string FREE = "Free";
	public const string POWERUP = "Powerup";
	public const string SINGLE_USE = "Single Use";
	public const string BOOST = "Boost";
	public const string STORE = "Store";
	public const string CORRIDOR = "CorridorDoors";
	public const string REWARD_VIDEO = "Reward Video";
	public const string TUTORIAL_SHOP = "Tutorial Shop";
	public const string TUTORIAL_MYSTERY_BOX = "MysteryBoxTutorial";
	public const string TUTORIAL_UPGRADE = "UpgradeTutorial";
}
