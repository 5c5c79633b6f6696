/// <summary>
/// Names the restriction key string "FBConnect" as a constant.
/// </summary>
public class RestrictionID
{
	public const string FBConnect = "FBConnect";
}
