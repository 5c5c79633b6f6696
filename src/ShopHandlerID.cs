/// <summary>
/// Category strings whose values match the names ShopManager uses to pick its injected purchase
/// handlers, such as "Powerup" and "CorridorDoors".
/// </summary>
public class ShopHandlerID
{
	public const string POWERUP = "Powerup";
	public const string BOOST = "Boost";
	public const string COINS = "Coins";
	public const string DOOR = "CorridorDoors";
	public const string FREE = "Free";
	public const string REWARD_VIDEO = "RewardVideo";
	public const string REWARD = "Reward";
	public const string SINGLE_USE = "SingleUse";
	public const string SPECIAL = "Special";
}
