using System;

/// <summary>
/// Counts play sessions between interstitials: one may show after "interstitialSessionInterval"
/// sessions (default 3), from level "interstitialMinLevel" (default 0) and at least
/// "interstitialMinSeconds" (default 0) after the last one, never with no-ads bought.
/// </summary>
public class InterstitialChecker
{
	public const string SessionsKey = "InterstitialChecker.PlaySessions";
	public const string LastShownKey = "InterstitialChecker.LastShown";

	[Inject] public TabTale.SettingsStateModel settingsStateModel { get; set; }
	[Inject] public TabTale.ProgressStateModel progressStateModel { get; set; }
	[Inject] public TabTale.GeneralParameterConfigModel generalParameterConfigModel { get; set; }

	public int PlaySessionCount { get { return TabTale.TTPlayerPrefs.GetValue(SessionsKey, 0); } }

	public void IncreasePlaySessionCount() { TabTale.TTPlayerPrefs.SetValue(SessionsKey, PlaySessionCount + 1); }

	/// <summary>Starts counting anew, as after an interstitial.</summary>
	public void ResetPlaySessionCount()
	{
		TabTale.TTPlayerPrefs.SetValue(SessionsKey, 0);
		TabTale.TTPlayerPrefs.SetValue(LastShownKey, DateTime.UtcNow);
	}

	public bool ShouldDisplayInterstitial()
	{
		if (settingsStateModel.IsNoAds()) return false;
		if (progressStateModel.GetMaxLevel() < generalParameterConfigModel.GetInt("interstitialMinLevel", 0)) return false;
		if (PlaySessionCount < generalParameterConfigModel.GetInt("interstitialSessionInterval", 3)) return false;
		if (TabTale.TTPlayerPrefs.HasKey(LastShownKey))
		{
			var since = DateTime.UtcNow - TabTale.TTPlayerPrefs.GetValue(LastShownKey, DateTime.MinValue);
			if (since.TotalSeconds < generalParameterConfigModel.GetFloat("interstitialMinSeconds", 0f)) return false;
		}
		return true;
	}
}
