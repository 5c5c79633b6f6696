using TabTale;
using UnityEngine;

/// <summary>
/// The messages popup; the list view follows which of its tabs is open. On its start signal it shows
/// the Messages tab; its close button and the back button play the out-animation, and the popup closes
/// when the out-animation-finished signal arrives.
/// </summary>
public class ModalPopupMessage : BaseModalView, IBackButtonListener
{
    public enum MessagesTabs
    {
        Messages
    }

    public MessagesListView messagesListView;

    [Inject]
    public MessagesPopupModalStarted messagesPopupModalStarted { get; set; }

    [Inject]
    public MessagesPopupAnimationOutFinished messagesPopupAnimationOutFinished { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    protected override void AddListeners()
    {
        base.AddListeners();
        messagesPopupModalStarted.AddListener(OnMessagesPopupModalStarted);
        messagesPopupAnimationOutFinished.AddListener(OnMessagesPopupAnimationOutFinished);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        messagesPopupModalStarted.RemoveListener(OnMessagesPopupModalStarted);
        messagesPopupAnimationOutFinished.RemoveListener(OnMessagesPopupAnimationOutFinished);
    }

    public void OnClickHandlerClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }

    public override bool HandleBackButtonPress()
    {
        OnClickHandlerClose();
        return true;
    }

    void OnMessagesPopupModalStarted()
    {
        GetComponent<Animator>().SetTrigger("AnimationIn");
        messagesListView.ShowMessages();
        messagesListView.CheckSendButton(MessagesTabs.Messages);
    }

    void OnMessagesPopupAnimationOutFinished()
    {
        GetComponent<AppModalView>().Close();
    }
}
