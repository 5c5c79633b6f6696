/*
 * A three-second countdown modal. The started signal puts Count into the updater delegate that
 * Update calls each frame. Count subtracts unscaled time, so a timeScale of zero does not stop it,
 * and it shows the digit object that matches the rounded time left. At zero it dispatches
 * levelTogglePause with false and closes its AppModalView. The back button sets the time left to
 * zero, so the next frame runs that end step.
 */
using UnityEngine;
using System;
using TabTale;

public class ModalBigCountdown : BaseModalView , IBackButtonListener
{
	#region Nested Class / Enum

	public enum OpenedFrom
	{
		PAUSE		    = 0,
		REVIVE			= 1,
	}

	#endregion

	#region Delegates

	private delegate void Updater();

	#endregion

	#region Members
    
	public GameObject countdownOne;
	public GameObject countdownTwo;
	public GameObject countdownThree;

	private Updater updater;

	private float  timerf = 3f;
	private float  timerfLeft = 3f;
	private int  timer = 3;

    #endregion

    #region Dependencies

    [Inject]
	public BigCountdownModalStarted bigCountdownModalStarted {get;set;}

	[Inject]
	public LevelTogglePause levelTogglePause{get;set;}

    #endregion

    #region Unity / Base View Methods

    protected override void Awake ()
	{
		base.Awake ();

		updater += Empty;

        bigCountdownModalStarted.AddListener(OnBigCountdownModalStarted);
	}

	// Use this for initialization
	void Start () 
	{
	}

	public void OnDestroy()
	{
		bigCountdownModalStarted.RemoveListener(OnBigCountdownModalStarted);
	}

	// IBackButtonListener implementation
	
	
	public void SubscribeToBackButtonEvent()
	{}
	
    public void UnSubscribeFromBackButtonEvent()
	{}
	
	public bool HandleBackButtonPress()
	{
		timerfLeft = 0;
		return true;
	}

    #endregion
	
	void Empty()
	{
	}

	void Update ()
	{
		updater ();
	}

	void Count()
	{
		timerfLeft -= Time.unscaledDeltaTime;

		// The value is rounded, not truncated. With 2.6 seconds left timer is 3, and with 2.4
		// seconds left it is 2.
		timer = Mathf.RoundToInt (timerfLeft);

		if (timerfLeft <= 0) {
			updater -= Count;
			// The time is reset to three seconds so the next start counts the full time again.
			timerfLeft = timerf;
			timer = (int)timerf;

			countdownOne.SetActive (false);

			levelTogglePause.Dispatch(false);

			this.gameObject.GetComponent<AppModalView> ().Close ();
		} else {
			countdownOne.SetActive( timer == 1);
			countdownTwo.SetActive( timer == 2);
			countdownThree.SetActive( timer == 3);
		}
	}

    void OnBigCountdownModalStarted(int openedFrom)
    {
        // Removing before adding keeps a single Count in the delegate even if the signal arrives
        // twice.
        updater -= Count;
        updater += Count;
    }
}
