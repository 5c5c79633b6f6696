/*
 * Registers with the back-button service while alive, and hides the age gate when back is pressed.
 */
using UnityEngine;
using TabTale;


public class TapToPlayNativeBackHandler : GameView , IBackButtonListener 
{
	public GameObject AgeGateGameObject;
	
	[Inject]
	public IBackButtonService backButtonService{get;set;}
	
	protected override void  Start ()
	{
		base.Start();
		backButtonService.AddListener(this);
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		backButtonService.RemoveListener(this);
	}
	
	public void SubscribeToBackButtonEvent ()
	{
	
	}
	
	public void UnSubscribeFromBackButtonEvent ()
	{

	}
	
	/// <summary>
	/// Returning true only when it closed an active age gate tells the service the press was
	/// consumed.
	/// </summary>
	public bool  HandleBackButtonPress ()
	{
		Debug.Log ("Handle back button press " + name);
		
		if (AgeGateGameObject != null && AgeGateGameObject.activeSelf) 
		{
			AgeGateGameObject.SetActive (false);
			return true;
		}


		return false;
	}
}
