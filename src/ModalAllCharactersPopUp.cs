/*
 * A modal whose Animator is driven by signals and clicks. The year-book started signal fires the
 * AnimationIn trigger, and the close button plays a sound and fires AnimationOut. The year-book
 * out-finished signal reaches CloseMoadal, which does nothing. Both listeners are removed in
 * OnDestroy.
 */
using UnityEngine;
using TabTale;

public class ModalAllCharactersPopUp : BaseModalView
{
   
  
    
	#region members
	[Inject]
	public SpriteStorage SpriteStorage {get;set;}
	[Inject]
	public ItemServices itemServices {get;set;}
	[Inject]
	public SoundManager soundManager{get;set;}

	[Inject]
	public MapStateModel mapStateModel { get; set; }
	[Inject]
	public PatronConfigModel patronConfigModel { get; set; }
	[Inject]
	public WatcherConfigModel watcherConfigModel { get; set; }
	[Inject]
	public PhaseConfigModel PhaseConfigModel { get; set; }

	[Inject]
	public ModalYearBookStarted modalYearBookStarted { get; set; }
	[Inject]
	public ModalYearBookOutFinished modalYearBookOutFinished { get; set; }



    [Inject]
    public DeltaDNAEventsService analytics { get; set; }


    private Animator _anim;
	private Camera _mainCamera;
    #endregion


	#region Unity & BaseView methods

	protected override void Awake ()
	{
		base.Awake ();

		// The listener is attached in Awake, which Unity runs before Start, so a started signal
		// sent between the two is still heard.
		this.modalYearBookStarted.AddListener(this.OnPopUpStarted);

		
	}

	// Use this for initialization
	protected override void Start () 
	{
		base.Start ();


		this.modalYearBookOutFinished.AddListener(this.CloseMoadal);
		
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();

		
		this.modalYearBookStarted.RemoveListener(this.OnPopUpStarted);
		this.modalYearBookOutFinished.RemoveListener(this.CloseMoadal);
	}
	





	private void OnPopUpStarted()
	{
		// The Animator is fetched here on the first start. OnClickClose uses this cached _anim, so
		// the popup must have started before it is closed.
		if (_anim == null)
		{
			_anim = this.GetComponent<Animator>();
		}

		_anim.SetTrigger("AnimationIn");
	}

	private void CloseMoadal()
	{		
	}

	#endregion

	#region on buttons pressed !!!!!
	
	
	/// <summary>
	/// handler for close button
	/// same as cancel , to be safe ;)
	/// </summary>
	public void OnClickClose()
	{
		this.soundManager.PlaySound(CustomSoundMapping.Map.MenuClose);
		DevDebug.LogDralara("+++ OnClickClose RemoveChildrenFromPanel( listOfItemsObj )");
		_anim.SetTrigger("AnimationOut");
	

	}
	#endregion

}
