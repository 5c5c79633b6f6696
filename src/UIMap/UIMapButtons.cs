/*
 * Map HUD button names; their string forms key the unlocked-button records.
 */
namespace UIMap
{
    public enum UIMapButtons
    {
        SHOP = 0,
        YEARBOOK,       
        MESSAGES,
        CHARACTER_SELECTION,
        HOME_GO_TO_CORRIDOR,
    }
}
