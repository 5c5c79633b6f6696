/// <summary>
/// Defines string constants for character display fields (a name, three images, a description, and
/// two numbered effects, each with text, description and value), plus a pack thumbnail and one
/// message identifier.
/// </summary>
public class DatabaseID {
    public const string UI_CHARACTER_IMAGE_SCROLL = "imageScroll";
    public const string UI_CHARACTER_NAME = "title";
    public const string UI_CHARACTER_IMAGE = "imageBig";
    public const string UI_CHARACTER_DESCRIPTION = "description";
    public const string UI_CHARACTER_EFFECT_1_TEXT = "effect_1_txt";
    public const string UI_CHARACTER_EFFECT_1_DESCRIPTION = "effect_1_desc";
    public const string UI_CHARACTER_EFFECT_1_VALUE = "effect_1_int";
    public const string UI_CHARACTER_EFFECT_2_TEXT = "effect_2_txt";
    public const string UI_CHARACTER_EFFECT_2_DESCRIPTION = "effect_2_desc";
    public const string UI_CHARACTER_EFFECT_2_VALUE = "effect_2_int";
    public const string UI_PACK_ITEM_THUMB = "packImage";
    /// <summary>
    /// Unlike the field constants above, this value repeats the constant's own name exactly.
    /// </summary>
    public const string GAME_ALREADY_STARTED = "GAME_ALREADY_STARTED";
}                                              
