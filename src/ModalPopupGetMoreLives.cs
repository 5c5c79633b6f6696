/*
 * The popup stays unseen until its start signal arrives, which plays the in-animation. Both signal
 * handlers are hooked in AddListeners and unhooked in RemoveListeners, alongside the base class's
 * own listeners. The Animator and AppModalView are looked up on this object each time they are
 * used, not cached.
 */
using TabTale;
using UnityEngine;

/// <summary>
/// More-lives popup. Its close button and the back button play the out-animation, and the popup
/// closes when the out-animation-finished signal arrives.
/// </summary>
public class ModalPopupGetMoreLives : BaseModalView, IBackButtonListener
{
    [Inject]
    public GetMoreLivesPopupModalStarted getMoreLivesPopupModalStarted { get; set; }

    [Inject]
    public GetMoreLivesPopupAnimationOutFinished getMoreLivesPopupAnimationOutFinished { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    protected override void AddListeners()
    {
        base.AddListeners();
        getMoreLivesPopupModalStarted.AddListener(OnGetMoreLivesPopupModalStarted);
        getMoreLivesPopupAnimationOutFinished.AddListener(OnGetMoreLivesPopupAnimationOutFinished);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        getMoreLivesPopupModalStarted.RemoveListener(OnGetMoreLivesPopupModalStarted);
        getMoreLivesPopupAnimationOutFinished.RemoveListener(OnGetMoreLivesPopupAnimationOutFinished);
    }

    public void OnClickHandlerClose()
    {
        // The close sound plays at the tap, before the out-animation runs, not when the popup
        // finally closes.
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }

    public override bool HandleBackButtonPress()
    {
        OnClickHandlerClose();
        // Returning true reports the back press as handled by this popup.
        return true;
    }

    void OnGetMoreLivesPopupModalStarted()
    {
        GetComponent<Animator>().SetTrigger("AnimationIn");
    }

    void OnGetMoreLivesPopupAnimationOutFinished()
    {
        GetComponent<AppModalView>().Close();
    }
}
