/*
 * Shows the energy-restored notice. Its in animation is triggered by a start signal subscribed in
 * Awake, and the animator is fetched on first use. Every dismissal path calls the same handler,
 * which closes the modal at once with no out animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Common;
using strange.extensions.signal.impl;
using TabTale;

/// <summary>
/// Popup telling the player that energy was restored. Close, back press and focus changes all
/// close it at once; the end of its out animation closes it as well.
/// </summary>
public class ModalPopupEnergyRestored : BaseModalView, IBackButtonListener
{	
	[Inject]
	public EnergyRestoredPopupAnimationOutFinished energyRestoredPopupAnimationOutFinished { get; set; }
	[Inject]
	public EnergyRestoredPopupModalStarted energyRestoredPopupModalStarted { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }

	private Animator       animator;

	protected override void Awake()
	{
		base.Awake();
		energyRestoredPopupModalStarted.AddListener(OnNotificationPopupModalStarted);
	}

	protected override void Start()
	{
		energyRestoredPopupAnimationOutFinished.AddListener(OnNotificationPopupAnimationOutFinished);
	}

	/// <summary>
	/// Empty overrides keep the base class from adding or removing listeners. This popup manages
	/// its own two signals in Awake, Start and OnDestroy.
	/// </summary>
	protected override void AddListeners() {}
	protected override void RemoveListeners() {}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		energyRestoredPopupAnimationOutFinished.RemoveListener(OnNotificationPopupAnimationOutFinished);
		energyRestoredPopupModalStarted.RemoveListener(OnNotificationPopupModalStarted);
	}

	public void OnClickHandlerClose()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
		// The close button plays its sound and closes immediately, without triggering an out
		// animation.
		OnNotificationPopupAnimationOutFinished();
	}

	void OnNotificationPopupModalStarted()
	{
		if (animator == null)
		{
			animator = gameObject.GetComponent<Animator>();
		}
		animator.SetTrigger("AnimationIn");
	}

	void OnNotificationPopupAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView>().Close();
	}

	public void SubscribeToBackButtonEvent() 
	{
	}

	public void UnSubscribeFromBackButtonEvent() 
	{
	}

	public bool HandleBackButtonPress() 
	{
		OnNotificationPopupAnimationOutFinished();
		return true;
	}	

	/// <summary>
	/// Unity calls this on both gaining and losing focus, so either change closes the popup.
	/// </summary>
	private void OnApplicationFocus(bool inFocus) 
	{
		OnNotificationPopupAnimationOutFinished();
	}
}
