/// <summary>
/// String constants for three tab identifiers.
/// </summary>
public class TabID
{
	public const string UPGRADES = "Upgrades";
	public const string SPECIAL = "Special";
	public const string COINS = "Coins";
}
