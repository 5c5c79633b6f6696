/*
 * Window that puts a given message into its NotificationMessage text field.
 */
using UnityEngine.UI;
using TabTale;

public class NotificationWindow : BaseWindow
{
    public Text NotificationMessage;

    public void SetMessage(string message)
    {
        NotificationMessage.text = message;
    }
}
