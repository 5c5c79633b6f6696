/*
 * Shows a reward notification popup. The modal-started signal plays its in animation, the close
 * handler plays the out animation with a close sound, and the out-animation-finished signal closes
 * the modal.
 */
using UnityEngine;
using TabTale;

public class ModalPopupRewardNotification : GameView
{
	[Inject]
	public RewardNotificationPopupAnimationOutFinished rewardNotificationPopupAnimationOutFinished { get; set; }
	[Inject]
	public RewardNotificationPopupModalStarted rewardNotificationPopupModalStarted { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }

	Animator animator;

	protected override void Awake()
	{
		base.Awake();
		// Subscribed in Awake so a start signal that arrives before Start still plays the in
		// animation.
		rewardNotificationPopupModalStarted.AddListener(OnRewardNotificationPopupModalStarted);
	}

	protected override void Start() {
		rewardNotificationPopupAnimationOutFinished.AddListener(OnRewardNotificationPopupAnimationOutFinished);
	}

	/// <summary>
	/// Left empty because the subscriptions are made in Awake and Start and removed in OnDestroy.
	/// </summary>
	protected override void AddListeners() {
	}

	protected override void RemoveListeners() {
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		rewardNotificationPopupAnimationOutFinished.RemoveListener(OnRewardNotificationPopupAnimationOutFinished);
		rewardNotificationPopupModalStarted.RemoveListener(OnRewardNotificationPopupModalStarted);
	}

	public void OnClickHandlerClose() {
		animator.SetTrigger("AnimationOut");
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
	}
		
	void OnRewardNotificationPopupModalStarted()
	{
		// The animator is looked up on first start and cached.
		if (animator == null)
			animator = gameObject.GetComponent<Animator>();
		
		animator.SetTrigger("AnimationIn");
	}

	void OnRewardNotificationPopupAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView>().Close();
	}
}
