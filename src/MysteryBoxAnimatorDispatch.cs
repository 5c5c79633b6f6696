/*
 * Turns calls to its three public methods into dispatches of injected signals; the reward modal
 * listens for box-opened and in-animation sound signals.
 */
using UnityEngine;
using TabTale;

public class MysteryBoxAnimatorDispatch : GameView
{

	[Inject]
	public MysteryBoxIsOpenFinished mysteryBoxIsOpenFinished { get; set; }

	[Inject]
	public UnlocGiftBoxAnimOpenFinished unlocGiftBoxAnimOpenFinished { get; set; }
	
	[Inject]
	public PlaySoundInAnimation playSoundInAnimation { get; set; }

	public void OpenBoxFinish ()
	{
		mysteryBoxIsOpenFinished.Dispatch ();
	}


	public void UnlockGiftBoxAnimFinish(){

		unlocGiftBoxAnimOpenFinished.Dispatch();
	}

	public void PlayFXSoundInAnimation ()
	{
		playSoundInAnimation.Dispatch();
	}
}
