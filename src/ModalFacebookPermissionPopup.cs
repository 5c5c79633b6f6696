/*
 * Popup that asks the player to connect a social network. Signal listeners are added in OnEnable
 * and removed in OnDisable, so they are live only while the popup is enabled. A start signal plays
 * the "AnimationIn" trigger. The decline button, the back button or a successful login play
 * "AnimationOut". The out-finished signal then sets popUpDisplayed in PlayerPrefs and closes the
 * AppModalView on the same object.
 */
using UnityEngine;
using TabTale;

public class ModalFacebookPermissionPopup : BaseModalView, IBackButtonListener
{
	[Inject]
	public ISocialNetworkService iSocialNetworkService { get; set; }

	[Inject]
	public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

	[Inject]
	public ModalFacebookPermissionPopupStarted modalFacebookPermissionPopupStarted { get; set; }

	[Inject]
	public ModalFacebookPermissionPopupInFinished modalFacebookPermissionPopupInFinished { get; set; }

	[Inject]
	public ModalFacebookPermissionPopupOutFinished modalFacebookPermissionPopupOutFinished { get; set; }

	private Animator dialogAnimation;


	protected override void Awake()
	{
		base.Awake();
	}
		
	protected override void Start()
	{
		base.Start();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		socialLoginCompletedSignal.AddListener(OnLogin);
		modalFacebookPermissionPopupStarted.AddListener(OnModalPopupStart);
		modalFacebookPermissionPopupInFinished.AddListener(OnModalPopupAnimatinIN);
		modalFacebookPermissionPopupOutFinished.AddListener(OnModalPopupAnimatinOUT);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		socialLoginCompletedSignal.RemoveListener(OnLogin);
		modalFacebookPermissionPopupStarted.RemoveListener(OnModalPopupStart);
		modalFacebookPermissionPopupInFinished.RemoveListener(OnModalPopupAnimatinIN);
		modalFacebookPermissionPopupOutFinished.RemoveListener(OnModalPopupAnimatinOUT);
	}
	
	public void OnConnectBtnClicked()
	{
		iSocialNetworkService.Login();
	}

	public void OnNOBtnClicked()
	{
		PlayAnimationOUT();
	}

	void OnModalPopupStart()
	{
		PlayAnimationIN();
	}

	void OnModalPopupAnimatinIN()
	{
	}

	void OnModalPopupAnimatinOUT()
	{		
		PlayerPrefs.SetInt("popUpDisplayed", 1);
		gameObject.GetComponent<AppModalView>().Close();
	}

	void PlayAnimationIN()
	{		
		// The Animator is fetched on first use, since either trigger may be the first call to need
		// it.
		if (dialogAnimation == null)
		{
			dialogAnimation = gameObject.GetComponent<Animator>();
		}
		dialogAnimation.SetTrigger("AnimationIn");
	}

	void PlayAnimationOUT()
	{
		if (dialogAnimation == null)
		{
			dialogAnimation = gameObject.GetComponent<Animator>();
		}
		dialogAnimation.SetTrigger("AnimationOut");
	}

	void Update()
	{

	}

	/// <summary>
	/// Only a successful login closes the popup; a failed one leaves it open.
	/// </summary>
	void OnLogin(bool a, string m)
	{
		if (a)
		{
			PlayAnimationOUT();
		}
	}

	public void OnModalOpenComplete()
	{

	}

	public void OnModalCloseComplete()
	{
	}

	public bool HandleBackButtonPress()
	{
		PlayAnimationOUT();
		// Always reports the back press as handled after starting the close animation.
		return true;
	}
}
