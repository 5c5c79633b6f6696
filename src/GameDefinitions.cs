/*
 * Holds game-wide static definitions: tutorial level indices, game modes, popup prefab paths, the
 * selected cheater, costume category names, grade labels and tutorial step texts. Every member is
 * public and static, so any code can read or reassign them at runtime. The tutorial text table is
 * built once, when the class is first used.
 */
using System.Collections.Generic;

public class GameDefinitions
{
	/// <summary>
	/// Map level indices at which particular tutorial flows apply. They are mutable statics rather
	/// than constants, so callers may change them.
	/// </summary>
	public static int MapShopTutorialLevelIndex = 4;
	public static int MapCharSelTutorialLevelIndex = 7;
	public static int MapGoToCorridorTutorialLevelIndex = 101010;
	public static int MapShowSelectHeroPopupIndex = 555555;

	public enum GameModes
    {
        BASIC,
        ANGER_MANAGEMENT,
        FIRST_TO_FINISH,
        NOWHERE_TO_RUN,
        BELLY_RUMBLE,
        ANGER_X_CLIENTS,
        EVENT_MODE,
        COMPLETE_X_GRAFFITI,
    }
    /// <summary>
    /// Objective text per game mode. It starts empty and nothing here adds entries, so indexer
    /// lookups throw KeyNotFoundException until it is filled.
    /// </summary>
    public static Dictionary<GameModes, string> objectives = new Dictionary<GameModes, string>();
    /// <summary>
    /// Prefab paths of the modal popups for the map scene, kept as plain strings, so moving or
    /// renaming a prefab means editing its entry here.
    /// </summary>
    public static string[] modalityPopupsForPoolMap =  {   "Prefabs/Popup/Map/PreLevelPopup","Prefabs/Popup/Map/SettingsPopup",
                                                           "Prefabs/Popup/Map/Shop","Prefabs/Popup/Map/CharacterSelectionPopup",
                                                           "Prefabs/Popup/Map/RateUsPopUp","Prefabs/Popup/Map/DailyRewardPopUp","Prefabs/Popup/Map/PromptPopup", 
                                                           "Prefabs/Facebook/ModalFacebookPermissionPopup","Prefabs/Popup/Map/CreditsPanel","Prefabs/Popup/Map/AllCharactersPopUp",
                                                           "Prefabs/Popup/UnlockDoor","Prefabs/Popup/Map/SelectHeroPopup"
	};
	
	/// <summary>
	/// The same kind of list, for popups used during a level.
	/// </summary>
	public static string[] modalityPopupsForPoolLevel =  {   "Prefabs/Popup/Level/PausePanel","Prefabs/Popup/Level/ReviveScreen",
                                                           "Prefabs/Popup/Level/EndScreen","Prefabs/Popup/Level/BigCountdown",
                                                           "Prefabs/Popup/Level/PrelevelBooster"
	};
	
	public static bool sharedImageHolderLoaded = false;

	
	/// <summary>
	/// Explicit values 0 to 2 keep each member's numeric form stable if members are reordered.
	/// selectedCheater starts at NONE.
	/// </summary>
	public enum Cheaters
	{
		NONE = 0,
		TOM = 1,
		TAMMY = 2,
	}
	
	public static Cheaters selectedCheater = Cheaters.NONE;

	/// <summary>
	/// The item categories of each hero's costumes.
	/// </summary>
	public static class Categories
	{
		/// <summary>
		/// GeneralServices compares item categories with the literal strings TomCostumes and
		/// TaffyCostumes rather than with these constants, so a rename here must be repeated there.
		/// </summary>
		public const string TomCostumes = "TomCostumes";
		public const string TaffyCostumes = "TaffyCostumes";
	}
	
	/// <summary>
	/// Grade labels by index: index 0 holds C and index 3 holds A+.
	/// </summary>
	public static string[] votes = { "C", "B", "A", "A+" };

	/// <summary>
	/// Hint text for each tutorial step, where \n splits a hint over lines. Because this is a
	/// collection initializer on a static field, a duplicate key would throw during type
	/// initialization and break every access to GameDefinitions. A step with no entry throws on
	/// indexer lookup.
	/// </summary>
	public static Dictionary<TutorialLevel.TutorialStep, string> tutorialLevelSteps = new Dictionary<TutorialLevel.TutorialStep, string>() 
	{
		{TutorialLevel.TutorialStep.MAIN_STEP_1, "Tap to spray!"}, 
		{TutorialLevel.TutorialStep.MAIN_STEP_2, "Tap here! Cop won't see you!"},   
		{TutorialLevel.TutorialStep.MAIN_STEP_3, "Complete your graffiti!"},  
		{TutorialLevel.TutorialStep.MAIN_STEP_4, "Complete your graffiti!"},  
		{TutorialLevel.TutorialStep.TIMER_STEP_1, "Spray quickly before\nbattery runs out!"},  
		{TutorialLevel.TutorialStep.BEAM_1, "Watch out for Jon, he'll see you cheating!"}, 
		{TutorialLevel.TutorialStep.BEAM_2, "Don't let 'em catch you!"}, 
		{TutorialLevel.TutorialStep.BEAM_3, "You’re safe here."}, 
		{TutorialLevel.TutorialStep.BEAM_4, "He caught you! Told you so!"},  
		{TutorialLevel.TutorialStep.ANGER_STEP_1, "Alarm alerts the cops.\nWatch out!"},  
		{TutorialLevel.TutorialStep.ANGER_STEP_2, "I told you! Jon is now very angry!"}, 
		{TutorialLevel.TutorialStep.ANGER_STEP_3, "See... red beam, go to your seat, You'll be safe!"},  
		{TutorialLevel.TutorialStep.INTRODUCING_POWERUP_STEP_1, "Tap here to grab POWER-UP"}, 
		{TutorialLevel.TutorialStep.INTRODUCING_POWERUP_STEP_2, "Your Ghost suit is waning! Be careful!"},
		{TutorialLevel.TutorialStep.SUMMON_TOM_STEP_1, "Tap here to\ndistract the cop!"}, 

		{TutorialLevel.TutorialStep.SUMMON_TOM_STEP_2, "Spray while I distract him!"}, 
		{TutorialLevel.TutorialStep.NO_FOOD_STEP_1, "This icon means that the students gave you all their food!"}, 
		{TutorialLevel.TutorialStep.STOP_LEAVING_STEP_1, "This client’s LEAVING, tap to STOP him!"},   
		{TutorialLevel.TutorialStep.STOP_LEAVING_STEP_2, "This client has left, don't let it happen next time!"}, 
		{TutorialLevel.TutorialStep.POWERUP_ODIE_STEP_1, "Call Odie to distract Jon!"},  
		{TutorialLevel.TutorialStep.HUNGER_STEP_1, "This a RUSH level\ndon't stop spraying!"}, 
		{TutorialLevel.TutorialStep.HEARTS_1, "You now have 9 lives. Use them wisely!"},

		{TutorialLevel.TutorialStep.UNSEQUENCED_STEP_WARNING, "Watch out for Jon, he'll see you cheating!"},
		{TutorialLevel.TutorialStep.UNSEQUENCED_STEP_RED_BEAM, "If you were on your seat, you wouldn't be caught!"},
		{TutorialLevel.TutorialStep.UNSEQUENCED_STEP_TAKE_NEW_POWERUP_INVISIBILITY, "Here is another one! Take it!"},
		{TutorialLevel.TutorialStep.UNSEQUENCED_STEP_HERO_SAVED_BY_POWERUP_INVISIBILITY, "See?! He is looking at you but he can't see you!"},
        { TutorialLevel.TutorialStep.UNSEQUENCED_STEP_NO_FOOD, "Student gave you all the food." },
		{TutorialLevel.TutorialStep.UNSEQUENCED_STEP_LEAVING, "Watch out, another client's leaving!"},

		{TutorialLevel.TutorialStep.REMINDER_TIME_BELOW_TUT_LIMIT, "Watch the time!"},
		{TutorialLevel.TutorialStep.REMINDER_LEVEL_FAILED_DUE_TIME_OUT, "Woah, be careful!\nYou should think about the time!"},

		{TutorialLevel.TutorialStep.SAFE_SPOT_1, "There is your safe spot.\nGo there to be safe\nfrom the cops."},
    };
}
