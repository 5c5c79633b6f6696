/*
 * Registers with the back-button service for the lifetime of this view and answers every back
 * press by dispatching the quit-app modal signal.
 */
using UnityEngine;
using TabTale;

public class CorridorNativeBackHandler : GameView, IBackButtonListener
{

    private bool _isUsed;

	[Inject] 
	public IBackButtonService backButtonService {get;set;}

    [Inject]
    public QuitAppModalOpen quitAppModalOpen { get; set; }

	[Inject] 
	public QuitAppModalStarted quitAppModalStarted {get;set;}

    protected override void Start ()
	{
        base.Start();	

		// The listener is added after base.Start and removed in OnDestroy, so the injected service
		// must be available by Start.
		this.backButtonService.AddListener (this);			
	}

	protected override void OnDestroy ()
	{
        base.OnDestroy ();
		this.backButtonService.RemoveListener (this);						
	}

	public void SubscribeToBackButtonEvent ()
	{
	}

	public void UnSubscribeFromBackButtonEvent ()
	{

	}

    /// <summary>
    /// Returning true marks the press as consumed, so other listeners do not act on it.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        _isUsed = true;
        
        this.quitAppModalOpen.Dispatch();
        return true;
    }
}
