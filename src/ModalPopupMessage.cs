/// <summary>
/// The messages popup; the list view follows which of its tabs is open.
/// </summary>
public class ModalPopupMessage
{
    public enum MessagesTabs
    {
        Messages
    }
}
