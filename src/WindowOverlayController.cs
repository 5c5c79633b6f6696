/*
 * Overlay panel with a message: Initialize hides the panel, Activate sets the text and shows the
 * panel, Deactivate hides it, and SetText changes only the text.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;


public class WindowOverlayController : GameView
{
    public GameObject Panel;
    public Text OverlayMessage;

    public void Initialize()
    {
        Panel.SetActive(false);
    }

    public void SetText(string text)
    {
        OverlayMessage.text = text;
    }

    public void Activate(string text)
    {
        OverlayMessage.text = text;
        Panel.SetActive(true);
    }

    public void Deactivate()
    {
        Panel.SetActive(false);
    }
}
