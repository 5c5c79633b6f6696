/*
 * Shows an age prompt only while either of its two PlayerPrefs keys is missing; an answer stores
 * whether social features are allowed and marks the prompt answered. The OK handler reads the
 * scroll control's value and treats it as a number of years. It records a birth year and runs the
 * social service when that number is 13 or more. Skipping records an age of 12 and disallows
 * social features.
 */
using TabTale;
using UnityEngine;

public class ModalUnderAgeScreenPopup : GameView
{
	[Inject]
	public OnEmptyAgeGateModalClose OnEmptyAgeGateModalClose { get; set; }
	
	[Inject]
	public FakeEmptyAgeGateModalClosedSignal FakeEmptyAgeGateModalClosedSignal { get; set; }
	
	[Inject]
	public BackButtonService BackButtonService { get; set; }
	

	
	
	private void Awake()
	{
		if (!PlayerPrefs.HasKey("isAgePromptAnswered") || !PlayerPrefs.HasKey("isSocialNetworkAllowed"))
		{
			Debug.Log("+++ UnderAgeScreenPopup shown");
			this.gameObject.SetActive(true);
			LevelLoader.Loader.analytics.ParentalGateStartEvent();
		}
		else
		{
			Debug.Log("+++ UnderAgeScreenPopup isAgePromptAnswered already answered");
			this.gameObject.SetActive(false);
		}
	}
	
	private void Start()
	{
		LevelLoader.Loader.analytics.TutorialStepCompleteEvent("age_gate_impression");
	}
	
	private bool IsPlayerOldEnough(int numOfYears)
	{
		bool retVal = false;
		// For example, 13 returns true and 12 returns false; either way the birth year is set to
		// the current local year minus the given years.
		if(numOfYears >=13)
		{
			retVal = true;
		}
		
		LevelLoader.Loader.audience.SetBirthYear(LevelLoader.Loader.serverTime.GetLocalTime().Year - numOfYears);

		return retVal;
	}
	
	public void OnClickAgeOkButton()
	{
		int selectedYear = ModalUnderAgeScrollControl._control.SelectedYear();
		
		//Prevent the executiom of this method if prompt isn't completed
		if (selectedYear == 0){
			return;
		}
		
		if (IsPlayerOldEnough(selectedYear))
		{
			UnityEngine.PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
			LevelLoader.Loader.RunSocialService();
		}else
		{
			UnityEngine.PlayerPrefs.SetInt("isSocialNetworkAllowed", 0);
		}
		
		// Set after the social flag, so both keys exist and Awake hides the popup on later
		// launches.
		UnityEngine.PlayerPrefs.SetInt("isAgePromptAnswered", 1);

		LevelLoader.Loader.analytics.ParentalGateCompleteEvent(selectedYear);
		LevelLoader.Loader.analytics.TutorialStepCompleteEvent("age_gate_completed");
		
		this.gameObject.SetActive(false);
		
		Debug.Log("Selected Year: " + selectedYear);
	}
	
	public void OnClickHandlerSkip()
	{
		Debug.Log("OnClickHandlerSkip");

		UnityEngine.PlayerPrefs.SetInt("isSocialNetworkAllowed", 0);		
		UnityEngine.PlayerPrefs.SetInt("isAgePromptAnswered", 1);

		LevelLoader.Loader.audience.SetBirthYear(LevelLoader.Loader.serverTime.GetLocalTime().Year - 12);

		LevelLoader.Loader.analytics.TutorialStepCompleteEvent("age_gate_completed");
		
		this.gameObject.SetActive(false);
	}	
}
