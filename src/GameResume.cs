/*
 * Restarts the game when the app regains focus after staying away longer than Seconds, except on
 * scenes whose name contains TapToPlay. Both focus loss and focus regain stamp _unfocusedTime, so
 * the measured gap is the time spent unfocused.
 */
using UnityEngine;
using TabTale;
using UnityEngine.SceneManagement;

public class GameResume : GameView
{
	private System.DateTime _unfocusedTime;
	public float Seconds = 3600f;
	
	[Inject]
	public MatchStateModel MatchStateModel { get; set; }

	protected override void Awake ()
	{
		base.Awake ();
		_unfocusedTime = System.DateTime.Now; // to avoid the first pause when starting
	}
	
	void OnApplicationFocus (bool hasFocus)
	{
		if (hasFocus) {
			double seconds = (System.DateTime.Now - _unfocusedTime).TotalSeconds;
			Debug.Log ("Time to wait: " + Seconds + " Time passed: " + seconds);
			
			// Example: with Seconds at 3600, an app unfocused for 4000 seconds restarts, while one
			// back after 3599 seconds does not.
			if (seconds > Seconds) {
				if (!SceneManager.GetActiveScene ().name.Contains ("TapToPlay")) {
					Restart ();
				}
			}
			_unfocusedTime = System.DateTime.Now;
		} else {
			_unfocusedTime = System.DateTime.Now;
		}
	}
	
	void Restart ()
	{
		// Only a playing or paused match is ended, marked Ready, before the Restart scene loads.
		if (MatchStateModel.MatchStatus == TabTale.MatchStatus.Playing || MatchStateModel.MatchStatus == TabTale.MatchStatus.Pause)
			MatchStateModel.EndMatch (TabTale.MatchStatus.Ready);
		UnityEngine.SceneManagement.SceneManager.LoadScene ("Restart");
		
		ModalPopupPausePanel pausePanel = GameObject.FindObjectOfType<ModalPopupPausePanel> ();
		if (pausePanel != null) {
			AppModalView appModalView = pausePanel.GetComponent<AppModalView> ();
			if (appModalView != null) {
				appModalView.Close ();
			}
		}
	}
}
