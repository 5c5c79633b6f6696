/// <summary>
/// The property ids of a costume item that its description panel shows.
/// </summary>
public static class GameElementKeys
{
    public const string TITLE = "title";
    public const string DESCRIPTION = "description";
    public const string IMAGE_BIG = "imageBig";
    public const string EFFECT_1_INT = "effect1Int";
    public const string EFFECT_1_TXT = "effect1Txt";
    public const string EFFECT_1_DESC = "effect1Desc";
    public const string EFFECT_2_INT = "effect2Int";
    public const string EFFECT_2_TXT = "effect2Txt";
    public const string EFFECT_2_DESC = "effect2Desc";
}
