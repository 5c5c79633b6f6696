/*
 * A booster notification that the started signal shows or hides, and it listens only while
 * enabled. Showing picks the icon from the selected cheater, recentres the object and fires the
 * AnimationOut trigger. Hiding dispatches the out-finished signal at once. AnimaOutFinish fades
 * the icon alpha to zero over 0.8 seconds and dispatches the same signal.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using UnityEngine.EventSystems;

public class ModalBoosterNotification : BaseModalView
{
	#region Delegates

	private delegate void Updater();

	#endregion

    #region Members

	public Sprite iconTom;
	public Sprite iconToffy;
	public Image iconImage;

	private Updater updater;

	private Animator anim;

	private float fadeOutSpeed = 1f;

    #endregion

	#region Dependencies

	[Inject]
	public BoosterNotificationAnimStarted boosterNotificationAnimStarted{get;set;}

	[Inject]
	public BoosterNotificationAnimOutFinished boosterNotificationAnimOutFinished{get;set;}

	[Inject]
	public PrelevelBoosterAnimationOutFinished prelevelBoosterAnimationOutFinished { get; set; }

	#endregion

	#region Unity / Base View methods

	protected override void Start ()
	{
		base.Start();

		// The updater only ever holds the empty Idel method, so Update does no work.
		updater += Idel;

		if (this.anim == null)
		{
			this.anim = this.GetComponent<Animator>();
		}
	}
	


	protected override void OnEnable ()
	{
		base.OnEnable();
		
		boosterNotificationAnimStarted.AddListener (OnStartNotificatio);
	}
	
    protected override void OnDisable ()
	{
		base.OnDisable();
		
		boosterNotificationAnimStarted.RemoveListener (OnStartNotificatio);
	}


	#endregion
	
	void Update ()
	{
		updater();
	}

	public void AnimaOutFinish ()
	{
		AlphaOut();
	}

	void OnStartNotificatio (bool show)
	{
		// Passing false deactivates the object, and OnDisable then removes this listener. A later
		// show signal will not reach it until something enables the object again.
		gameObject.SetActive(show);

		if (show)
		{
			if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY)
				iconImage.sprite = this.iconTom;
			else
				iconImage.sprite = this.iconToffy;

			gameObject.transform.localPosition = Vector3.zero;
			
			StartAnim();
		}
		else
		{
			this.boosterNotificationAnimOutFinished.Dispatch();
		}
	}


	void Idel ()
	{
	}

	void StartAnim ()
	{
		this.anim.SetTrigger ("AnimationOut");
	}

	void AlphaOut ()
	{
		this.iconImage.CrossFadeAlpha (0, 0.8f, false);

		this.boosterNotificationAnimOutFinished.Dispatch();
		
	}
}
