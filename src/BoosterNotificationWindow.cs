/*
 * Shows a settable message; closing goes through the GUI's booster-notification hide.
 */
using UnityEngine.UI;

public class BoosterNotificationWindow : BaseWindow
{
	public Text MessageText;

	public void SetMessage(string message)
	{
		MessageText.text = message;
	}

	public void OnClose()
	{
		base.Gui.HideBoosterNotification();
	}
}
