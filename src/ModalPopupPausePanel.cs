using TabTale;

/// <summary>
/// The level's pause popup. Resume closes it and counts the level back in with the big countdown;
/// quit charges a life, reports the quit and goes back to the map.
/// </summary>
public class ModalPopupPausePanel : BaseModalView, IBackButtonListener
{
	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	[Inject]
	public GoToMap goToMap { get; set; }

	[Inject]
	public BigCountdownModalStarted bigCountdownModalStarted { get; set; }

	public void OnClickHandlerResume()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		GetComponent<AppModalView>().Close();
		// The level stays paused until the countdown ends and unpauses it.
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/BigCountdown", IModalMaskType.Masked), true, false);
		bigCountdownModalStarted.Dispatch((int)ModalBigCountdown.OpenedFrom.PAUSE);
	}

	public void OnClickHandlerQuit()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		// A life and the analytics are charged before leaving, as quitting counts as a lost level.
		Game.game.ReduceEnergy();
		Game.game.ReportQuitToAnalytics();
		Game.game.ReportPowerupToAnalytics("ABANDONED");
		GetComponent<AppModalView>().Close();
		goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.QUIT);
	}

	/// <summary>
	/// The back button resumes, as the resume button does.
	/// </summary>
	public override bool HandleBackButtonPress()
	{
		OnClickHandlerResume();
		return true;
	}
}
