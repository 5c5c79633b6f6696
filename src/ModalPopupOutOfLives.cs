/*
 * Opening alone shows nothing: the in-animation plays only when the start signal arrives. Both
 * signal handlers are attached in AddListeners and detached in RemoveListeners next to the base
 * class's listeners. Each handler fetches the Animator or AppModalView component from this object
 * when it runs.
 */
using TabTale;
using UnityEngine;

/// <summary>
/// Out-of-lives popup. Its close button and the back button play the out-animation, and the popup
/// closes when the out-animation-finished signal arrives.
/// </summary>
public class ModalPopupOutOfLives : BaseModalView, IBackButtonListener
{
    [Inject]
    public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }

    [Inject]
    public OutOfLivesPopupAnimationOutFinished outOfLivesPopupAnimationOutFinished { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    protected override void AddListeners()
    {
        base.AddListeners();
        outOfLivesPopupModalStarted.AddListener(OnOutOfLivesPopupModalStarted);
        outOfLivesPopupAnimationOutFinished.AddListener(OnOutOfLivesPopupAnimationOutFinished);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        outOfLivesPopupModalStarted.RemoveListener(OnOutOfLivesPopupModalStarted);
        outOfLivesPopupAnimationOutFinished.RemoveListener(OnOutOfLivesPopupAnimationOutFinished);
    }

    public void OnClickHandlerClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
        // Closing takes two steps: this only starts the out-animation, and the popup stays open
        // until the finished signal reaches the handler below.
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }

    public override bool HandleBackButtonPress()
    {
        // The back button behaves exactly like the close button, sound included.
        OnClickHandlerClose();
        return true;
    }

    void OnOutOfLivesPopupModalStarted()
    {
        GetComponent<Animator>().SetTrigger("AnimationIn");
    }

    void OnOutOfLivesPopupAnimationOutFinished()
    {
        GetComponent<AppModalView>().Close();
    }
}
