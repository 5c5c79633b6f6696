/*
 * Fills two labels with the current level id and layout, but only in debug builds with debug
 * enabled.
 */
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShowCurrentLevelUI : GameView
{
    public Text CurrentLevelText;
    public Text CurrentLayoutText;

    protected override void Start()
    {
        if (Debug.isDebugBuild && GsdkSettingsData.Instance.IsDebugEnabled)
        {
            gameObject.SetActive(true);
            CurrentLevelText.text = "Level: " + Game.game.level.id;
            CurrentLayoutText.text = "Layout: " + Game.game.level.layout;
        }
        else
        {
            // Any other case deactivates the object at start, leaving both labels unfilled.
            gameObject.SetActive(false);
        }
    }
}
