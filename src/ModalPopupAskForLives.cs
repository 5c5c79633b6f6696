/*
 * Drives the ask-for-lives modal from open to close. On the started signal, the embedded
 * AskForLivesView checks login and shows its leaderboard, and the Animator's in-trigger fires. The
 * close button or the back button plays the close sound, fires the out-trigger and syncs data. The
 * out-finished signal then closes the AppModalView.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using strange.extensions.injector;
using TabTale;

public class ModalPopupAskForLives : BaseModalView, IBackButtonListener
{   
    [Inject]
    public AskForLivesPopupAnimationOutFinished askForLivesPopupAnimationOutFinished { get; set; }
    
    [Inject]
    public AskForLivesPopupModalStarted askForLivesPopupModalStarted { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public ISyncService syncService {get; set;}

    Animator animator;

    public AskForLivesView askForLivesView;

    protected override void AddListeners ()
    {
        base.AddListeners ();
        this.askForLivesPopupModalStarted.AddListener (OnAskForLivesPopupModalStarted);
        this.askForLivesPopupAnimationOutFinished.AddListener (OnAskForLivesPopupAnimationOutFinished);
    }
    
    protected override void RemoveListeners ()
    {
        base.RemoveListeners ();
        this.askForLivesPopupAnimationOutFinished.RemoveListener (OnAskForLivesPopupAnimationOutFinished);
        this.askForLivesPopupModalStarted.RemoveListener(OnAskForLivesPopupModalStarted);
    }
    
    protected override void OnDestroy ()
    {
        base.OnDestroy ();
        this.askForLivesPopupAnimationOutFinished.RemoveListener (OnAskForLivesPopupAnimationOutFinished);
        this.askForLivesPopupModalStarted.RemoveListener(OnAskForLivesPopupModalStarted);
    }

    public void SubscribeToBackButtonEvent()
    {
    }
    
    public void UnSubscribeFromBackButtonEvent()
    {
    }
    
    /// <summary>
    /// Back presses use the same close path as the close button, with the sound and the sync
    /// included.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        CloseAskForLives ();
        return true;
    }
    
    public void OnClickHandlerClose()
    {
        CloseAskForLives();
    }
    
    public void CloseAskForLives ()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
        // The animator is cached only by the started handler, so closing relies on that signal
        // having come first.
        animator.SetTrigger("AnimationOut");
        // Sync is requested when closing begins, not when the out-animation finishes.
        syncService.SyncData();
    }
    
    private void OnAskForLivesPopupModalStarted()
    {
        askForLivesView.CheckLoginAndShowleaderboard();

        // Looked up once and cached for later showings.
        if (animator == null)
        {
			animator = gameObject.GetComponent<Animator> ();
		}
        animator.SetTrigger("AnimationIn");
    }

    void  OnAskForLivesPopupAnimationOutFinished()
    {
        gameObject.GetComponent<AppModalView> ().Close ();
    }   
}
