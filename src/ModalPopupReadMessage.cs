/*
 * Runs the read-message modal. Its start signal plays "AnimationIn". The close button plays
 * "AnimationOut" and a tap sound, and the out-animation-finished signal closes the hosting
 * AppModalView.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using UnityEngine.Purchasing;

public class ModalPopupReadMessage : GameView
{
	[Inject]
	public ReadMessagePopupAnimationOutFinished readMessagePopupAnimationOutFinished { get; set; }
	[Inject]
	public ReadMessagePopupModalStarted readMessagePopupModalStarted { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }

    Animator animator;

    protected override void Awake ()
    {
        base.Awake ();
		readMessagePopupModalStarted.AddListener(OnReadMessagePopupModalStarted);
    }
    /// <summary>
    /// The out-finished listener is added here and removed in OnDestroy together with the start
    /// listener added in Awake.
    /// </summary>
    protected override void Start ()
    {
		readMessagePopupAnimationOutFinished.AddListener(OnReadMessagePopupAnimationOutFinished);
    }

	/// <summary>
	/// Both listener hooks are overridden with empty bodies, because this view subscribes in Awake
	/// and Start instead.
	/// </summary>
	protected override void AddListeners ()
	{
	}

	protected override void RemoveListeners ()
	{
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		readMessagePopupAnimationOutFinished.RemoveListener(OnReadMessagePopupAnimationOutFinished);
		readMessagePopupModalStarted.RemoveListener(OnReadMessagePopupModalStarted);
	}

	public void OnClickHandlerClose()
    {
        // Relies on the animator cached by the start handler, which stays null if the start signal
        // has not fired.
        animator.SetTrigger("AnimationOut");
			
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
    }
	
	private void OnReadMessagePopupModalStarted()
	{
		if (animator == null)
		{
			animator = base.gameObject.GetComponent<Animator>();
		}
		
		animator.SetTrigger("AnimationIn");
	}
	
	private void OnReadMessagePopupAnimationOutFinished()
	{
		base.gameObject.GetComponent<AppModalView>().Close();
	}
}
