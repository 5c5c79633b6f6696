using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using System;
using TabTale.Analytics;



/// <summary>
/// Builds one analytics event per public method and sends it through the injected analytics
/// service. Every method rebuilds the shared eventParams dictionary from empty, so calls must not
/// overlap, and a new event must always start with eventParams.Clear().
/// </summary>
public class DeltaDNAEventsService
{
	[Inject]
	public IAnalyticsService analyticsService {get;set;}
	
	[Inject]
	public TabTale.CurrencyStateModel currencystate { get; set; }

	[Inject]
	public TabTale.ProgressStateModel progressState { get; set; }

	[Inject]
	public TabTale.LevelStateModel levelStateModel { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public TabTale.MapStateModel mapStateModel { get; set; }

    [Inject]
    public TabTale.EnergySystemService energySystemService { get; set; }

    [Inject]
    public TabTale.InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public TabTale.GeneralParameterConfigModel generalParametersConfigModel{ get; set; }

    /// <summary>
    /// Shared by every event method. Each method clears it first, so no key from an earlier event
    /// reaches the next one. The same instance goes to LogEvent on every call.
    /// </summary>
    private IDictionary<string, object> eventParams = new Dictionary<string, object>();

    private Dictionary<string, object> rewardParams = new Dictionary<string, object>();
    /// <summary>
    /// Reused across reward calls. RewardCollectedEvent clears it before filling it, so an event
    /// with no items or currencies sends an empty rewardProducts object.
    /// </summary>
    private Dictionary<string, object> rewardProductsParams = new Dictionary<string, object>();
    /// <summary>
    /// Holds exactly one element. TransactionEvent puts a new dictionary in slot 0 on each call, so
    /// Add("item", ...) never meets a key left over from the previous call.
    /// </summary>
    private Dictionary<string, object>[] itemsParams = new Dictionary<string, object>[1];
    /// <summary>
    /// Cleared and refilled by every TransactionEvent, so the received-item details always describe
    /// the latest transaction.
    /// </summary>
    private Dictionary<string, object> itemParams = new Dictionary<string, object>();
    private Dictionary<string, object> realCurrencyParams = new Dictionary<string, object>();
    private Dictionary<string, object> virtualCurrencyParams = new Dictionary<string, object>();

	/// <summary>
	/// Reused by TransactionEvent and cleared at the start of each call.
	/// </summary>
	private Dictionary<string, object> productsReceivedParams = new Dictionary<string, object>();
	/// <summary>
	/// Cleared on each TransactionEvent. The realCurrency and virtualCurrencies keys are added only
	/// when their condition holds, so either key or both can be missing.
	/// </summary>
	private Dictionary<string, object> productsSpentParams = new Dictionary<string, object>();

	private Dictionary<string, object>[] itemsParams2 = new Dictionary<string, object>[1];
	private Dictionary<string, object> itemParams2 = new Dictionary<string, object>();
	/// <summary>
	/// Holds the real-money part of productsSpent. It is cleared before use, so values from an
	/// earlier purchase never remain.
	/// </summary>
	private Dictionary<string, object> realCurrencyParams2 = new Dictionary<string, object>();
	
	private Dictionary<string, object> virtualCurrencieInnerDict = new Dictionary<string, object>();

	/// <summary>
	/// Set just before logging in several methods so the debug log and LogEvent use the same event
	/// name. Methods that pass a literal name leave it unchanged.
	/// </summary>
	private string _originalEventName = string.Empty;
	
	/// <summary>
	/// Runs after injection, so analyticsService is already set when Targets is assigned.
	/// </summary>
	[PostConstruct]
	public void Init ()
	{
		Debug.LogWarning ("INIT DDNA");
		// Set before any event is logged, because this runs at construction time.
		analyticsService.Targets = 4;
		// Starts from an empty parameter set, so the first event never carries keys from before
		// initialization.
		eventParams.Clear();
	}

	#region high prio events list
	
    public void GameStartedEvent()
    {
        // Cleared first so no key from an earlier event remains.
        eventParams.Clear();		
        eventParams["androidRegistrationID"] = "testValue";	// Device Registration ID from device
        eventParams["appVersion"] = Application.version;
        eventParams["clientVersion"] = @"" + Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
        // A player without the item reports 0 instead of calling GetItem for an item that is
        // missing.
        eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
        eventParams["dataVersion"] = "testValue";	// Asset version of data
        eventParams["pushNotificationToken"] = "testValue";	// iOS registration token for push notifications
        eventParams["serverVersion"] = "testValue";	// Version of REST request
        eventParams["userLevel"] = 2;// id of the last level the player finished
        eventParams["userLocale"] = "testValue";	// Locale of player
        eventParams["userScore"] = "testValue";	// Highest mission score of player
        eventParams["platform"] = 1985;
        eventParams["userXP"] = 0; //Total Edgard XP
        // The only call here that passes true as the third argument. Every other event passes
        // false.
        analyticsService.LogEvent("gameStarted", eventParams, true);
    }

    public void LevelLoadedEvent(string levelName)
    {    	
		eventParams.Clear();		
        eventParams["appVersion"] = Application.version; //unique version number of gold master build
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["partLoaded"] = levelName; //name of the scene the player left
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
        // A missing LEVEL_SCORE entry is sent as 0. The lookup runs twice, once for the null check
        // and once for the value.
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
        eventParams["userXP"] = 0; //Total Edgard XP
        
        // Logged before sending, so the debug output shows exactly the parameters handed to
        // LogEvent.
        DevDebug.LogDeltaDNA("levelLoaded", eventParams);
		
		analyticsService.LogEvent("levelLoaded", eventParams, false);     
    }
    
    public void LoadingTimeEvent(int loadingTime)
    {
		eventParams.Clear();		
        eventParams["appVersion"] = Application.version; //unique version number of gold master build
        eventParams["clientVersion"] = @"" + Application.version; //unique version number of gold master build
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        // Passed through as given. Nothing here converts or checks the unit.
        eventParams["loadingTime"] = loadingTime; //time loading took in MS
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
        eventParams["userXP"] = 0; //Total Edgard XP

		DevDebug.LogDeltaDNA("loadingTime", eventParams);

		analyticsService.LogEvent("loadingTime", eventParams, false);     
    }    
    
	///////////////////////////////////////LEVEL
    public void MissionStartedEvent(bool isTutorial, string levelObjectivePrimary, int levelObjectiveStarOne,
    	int levelObjectiveStarTwo, int levelObjectiveStarThree, string missionID, string missionName, int initialLevelNumberOfStars) 
    {
		eventParams.Clear();		
        eventParams["appVersion"] = Application.version;
        // Concatenated with an empty string, so the outfit is sent as its string form whatever its
        // type.
        eventParams["characterChosen"] = ""+Game.game.chosenOutfit; //the UID as serialized by the backend
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
        eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
        eventParams["isTutorial"] = isTutorial; //was this mission a tutorial mission
        eventParams["missionID"] = missionID; //identification number for a level
        eventParams["missionName"] = missionName; //identification name for a level
        eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		// The cast to int drops the fraction, so 12.7 seconds left is sent as 12.
		eventParams["levelTimeConstraint"] = (int)(Game.game.levelTimeLeft); // Game time left
		// Stars held before this attempt, unlike levelStarsWon, which the completion event sends.
		eventParams["levelStars"] = initialLevelNumberOfStars; // Game number of stars the user earned in the level before level start
		// Set once and used for both the debug log and the sent event, so the two always match.
		_originalEventName = "missionStarted";
		DevDebug.LogDeltaDNA (_originalEventName, eventParams);
		analyticsService.LogEvent(_originalEventName, eventParams, false);
    }
    
    public void MissionFailedEvent(int coinsCollectedInThisRun, bool isTutorial, string levelObjectivePrimary, string missionID, string missionName, int levelObjectiveStarOne, int levelObjectiveStarTwo, 
    	int levelObjectiveStarThree, string terminationReason, int initialLevelNumberOfStars) 
    {
		eventParams.Clear();		
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
        eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
        // Read from the running game state at the time of the call, so this must be called before
        // those counters are reset for the next attempt.
        eventParams["boosterReceived"] = Game.game.numberBoughtBoosters; //Number of boosters acquired during this mission attempt
        eventParams["boostersUsed"] = Game.game.numberUsedBoosters; //numbers of boosters player used on this mission attempt
        eventParams["characterChosen"] = ""+Game.game.chosenOutfit; //the UID as serialized by the backend
        eventParams["coinsCollected"] = coinsCollectedInThisRun; //Numberof coins collected in this run
        eventParams["isTutorial"] = isTutorial; //was this mission a tutorial mission
        eventParams["missionID"] = missionID; //identification number for a level
        eventParams["missionName"] = missionName; //identification name for a level
		eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		eventParams["terminationReason"] = terminationReason; //The reason of the level's termination: revive, more time, abandon 
		eventParams["levelStars"] = initialLevelNumberOfStars; // Game number of stars the user earned in the level before level start
		// Converted to a string, so a bool value arrives as "True" or "False".
		eventParams["rvRevive"] = Game.game.RVWatchedForRevive.ToString(); // Game Watched RV For Revive
		eventParams["revive"] = Game.game.numberOfRevivesUsed; // Number of gets of revive #
		eventParams["rvAvailableCount"] = LevelLoader.Loader.rvAvailableCountAnalytic;
		// Taken from Game.game.mealsEaten, not from an argument, so it reflects the game state at
		// the time of the call.
		eventParams["objectiveScore"] = Game.game.mealsEaten; // The score for objective
        eventParams["objectiveScoreSecondary"] = Game.game.GetObjectiveScoreSecondary(); //Secondary objective score
        eventParams["interventionOne"] = Game.game.interventionOne; //Intervention purchased for level clear bonus
        eventParams["interventionTwo"] = Game.game.interventionTwo; //Intervention purchased for end-action bonus
        eventParams["interventionThree"] = Game.game.interventionThree; //Intervention purchased for time rewind
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		// Read from the game object at the time of the call.
		eventParams["timeLeft"] = Game.game.remainingTimeUntilEndLevel; // Time left until the end of the level
		
		DevDebug.LogDeltaDNA ("missionFailed", eventParams);	
		
		analyticsService.LogEvent("missionFailed", eventParams, false);   
    }
    
    /// <summary>
    /// Sends "missionCompleted". Like the failed and abandoned events, it reads attempt counters
    /// from Game.game, so it must run before that state is reset.
    /// </summary>
    public void MissionCompletedEvent(int coinsCollectedInThisRun, bool isTutorial,
    	string levelObjectivePrimary, string missionID, string missionName, int levelObjectiveStarOne, int levelObjectiveStarTwo, int levelObjectiveStarThree, int levelStarsWon, int initialLevelNumberOfStars, int remainingTimeUntilEndLevel) 
    {
		eventParams.Clear();				
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
        eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
		eventParams["boosterReceived"] = Game.game.numberBoughtBoosters; //Number of boosters acquired during this mission attempt
        eventParams["boostersUsed"] = Game.game.numberUsedBoosters; //numbers of boosters the player used on this mission attempt
        eventParams["characterChosen"] = ""+Game.game.chosenOutfit; //the UID as serialized by the backend
		eventParams["isTutorial"] = isTutorial; //was this mission a tutorial mission
        eventParams["missionID"] = missionID; //identification number for a level
        eventParams["missionName"] = missionName; //identification name for a level
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value : 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
		eventParams["coinsCollected"] = coinsCollectedInThisRun; //Numberof coins collected in this run
		eventParams["rvRevive"] = Game.game.RVWatchedForRevive.ToString(); // Game Watched RV For Revive
		eventParams["revive"] = Game.game.numberOfRevivesUsed; // Number of gets of revive #
		eventParams["rvAvailableCount"] = LevelLoader.Loader.rvAvailableCountAnalytic;
		// Stars won in this attempt. levelStars below carries the count from before the attempt.
		eventParams["levelStarsWon"] = levelStarsWon; // Game number of stars player earned for this level attempt
		eventParams["levelStars"] = initialLevelNumberOfStars; // Game number of stars the user earned in the level before level start
		// timeLeft is read from Game.game.remainingTimeUntilEndLevel.
		eventParams["timeLeft"] = Game.game.remainingTimeUntilEndLevel; // Time left until the end of the level
		eventParams["objectiveScore"] = Game.game.mealsEaten; // The score for objective
        eventParams["objectiveScoreSecondary"] = Game.game.GetObjectiveScoreSecondary(); //Secondary objective score
        eventParams["interventionOne"] = Game.game.interventionOne; //Intervention purchased for level clear bonus
        eventParams["interventionTwo"] = Game.game.interventionTwo; //Intervention purchased for end-action bonus
        eventParams["interventionThree"] = Game.game.interventionThree; //Intervention purchased for time rewind
				
		_originalEventName = "missionCompleted";
		DevDebug.LogDeltaDNA (_originalEventName, eventParams);
		analyticsService.LogEvent(_originalEventName, eventParams, false);   
    }
    
    /// <summary>
    /// Sends "missionAbandoned". Unlike the failed and completed events, it carries no
    /// coinsCollected or rvRevive values.
    /// </summary>
    public void MissionAbandonedEvent(bool isTutorial, string levelObjectivePrimary, string missionID, string missionName, int levelObjectiveStarOne, int levelObjectiveStarTwo, int levelObjectiveStarThree, string terminationReason, int initialLevelNumberOfStars) 
    {
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
        eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns        
        eventParams["boosterReceived"] = Game.game.numberBoughtBoosters; //Number of boosters acquired during this mission attempt
        eventParams["boostersUsed"] = Game.game.numberUsedBoosters; //numbers of boosters the player used on this mission attempt
        eventParams["characterChosen"] = ""+Game.game.chosenOutfit; //the UID as serialized by the backend
        eventParams["isTutorial"] = isTutorial; //was this mission a tutorial mission
        eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
        eventParams["missionID"] = missionID; //identification number for a level
        eventParams["missionName"] = missionName; //identification name for a level
		eventParams["revive"] = Game.game.numberOfRevivesUsed; // Number of gets of revive #
		eventParams["levelStars"] = initialLevelNumberOfStars; // Game number of stars the user earned in the level before level start
        eventParams["terminationReason"] = terminationReason; //Reason of the level's termination: revive, more time, abandon 
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value : 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		eventParams["timeLeft"] = Game.game.remainingTimeUntilEndLevel; // Time left until the end of the level
		eventParams["objectiveScore"] = Game.game.mealsEaten; // The score for objective
        eventParams["objectiveScoreSecondary"] = Game.game.GetObjectiveScoreSecondary(); //Secondary objective score
        eventParams["interventionOne"] = Game.game.interventionOne; //Intervention purchased for level clear bonus
        eventParams["interventionTwo"] = Game.game.interventionTwo; //Intervention purchased for end-action bonus
        eventParams["interventionThree"] = Game.game.interventionThree; //Intervention purchased for time rewind

		DevDebug.LogDeltaDNA ("missionAbandoned", eventParams);	
		
		analyticsService.LogEvent("missionAbandoned", eventParams, false);   
    }
    
    /// <summary>
    /// Sends "newPlayer". userLevel and userScore are fixed at 1 here and are not read from the
    /// player's state.
    /// </summary>
    public void NewPlayeEvent()
    {
        eventParams.Clear();		
        eventParams["acquisitionChannel"] = "testValue"; //From what channel did the user get acquired?
        eventParams["birthYear"] = 2000; //year of birth
        eventParams["campaign"] = "testValue"; //Campaign tracking code
        eventParams["campaignInstance"] = "testValue"; //Specific instance of the campaign
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
        eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
        eventParams["email"] = "testValue"; //player's email address
        eventParams["gender"] = "testValue"; //player's gender: male, female
        eventParams["ipAddress"] = "testValue"; //ip address
        eventParams["referrer"] = "testValue"; //how did the user find you?
        eventParams["uniqueTracking"] = "testValue";	// The Vungle Reporting API Creative ID
        eventParams["userCountry"] = "testValue";	// Country of origin (derived from IP)
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        // A fixed value, not read from mapStateModel.
        eventParams["userLevel"] = 1; //id of the level the player finished
        eventParams["userScore"] = 1; //Highest mission score of player
        eventParams["userXP"] = 0; //Total Edgard XP
        analyticsService.LogEvent("newPlayer", eventParams, false);
    }
    
    /// <summary>
    /// Sends "clientDevice" with fixed values. Only the balances, appVersion and gldVersion are
    /// read from live state.
    /// </summary>
    public void ClientDeviceEvent()
    {
        eventParams.Clear();		
        eventParams["browserName"] = "testValue"; //Browser used
        eventParams["browserVersion"] = 2000; //Browser version
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
        eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
        eventParams["deviceName"] = "testValue"; //Name of the device the user was playing with upon sessionStart
        eventParams["deviceType"] = "testValue"; //Primary type of device the user was playing with upon sessionStart
        eventParams["hardwareVersion"] = "testValue"; //Hardware version of device
        eventParams["manufacturer"] = "testValue"; //Manufacturer of device
        eventParams["operatingSystem"] = "testValue"; //Operating System
        eventParams["operatingSystemVersion"] = "testValue"; //Version of Operating System
        eventParams["timezoneOffset"] = "testValue"; //Time zone offset from UTC
        eventParams["userLanguage"] = "testValue"; //Language set on device
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["userLevel"] = 1; //id of the level the player finished
        eventParams["userScore"] = 1; //Highest mission score of player
        eventParams["userXP"] = 0; //Total Edgard XP
        analyticsService.LogEvent("clientDevice", eventParams, false);
    }
    
    /// <summary>
    /// Sends "gameEnded" with the current balances and progress.
    /// </summary>
    public void GameEndedEvent()
    { 
		Debug.LogWarning ("END DDNA");
        eventParams.Clear();		
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
        eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
        eventParams["userXP"] = 0; //Total Edgard XP
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        analyticsService.LogEvent("gameEnded", eventParams, false);
    }
    #endregion

    #region medium prio events list
    /// <summary>
    /// Builds a "transaction" event: one received item, an optional real-currency cost and zero or
    /// more virtual-currency costs. virtualCurrencyCosts must not be null, because its Count is
    /// read without a check.
    /// </summary>
    public void TransactionEvent (
		string idItem,
		int reciveItemAmount,
		string reciveItemName,
		string reciveItemType,
		string spentVirtualCurrencyType,
		string whatAreWeBuying,
		string transactionType,
		float spentRealCurrencyAmount,
		string spentRealCurrencyType,
		List<GameElementData> virtualCurrencyCosts,
		string origin
	)
	{
		eventParams.Clear();		
		// The default "0.0.1" is sent when the config has no GLD_Version entry.
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["productID"] = idItem;
		
		//productsReceived - Products file
		productsReceivedParams.Clear();
		// A fresh dictionary in slot 0 keeps the Add below from throwing a duplicate-key exception
		// on the second and later calls.
		itemsParams[0]= new Dictionary<string, object> ();
		// itemParams is a shared field, so its values are overwritten here on every transaction.
		itemParams.Clear();
		itemParams["itemAmount"] = reciveItemAmount;
		itemParams["itemName"] = reciveItemName;
		itemParams["itemType"] = reciveItemType;
		itemsParams[0].Add("item", itemParams);
		
		productsReceivedParams["items"] = itemsParams;
		
		// origin is a top-level key, next to productsReceived, not inside it.
		eventParams["origin"] = origin;
		eventParams["productsReceived"] = productsReceivedParams;
		
		//productsSpent
		productsSpentParams.Clear();
		// A real-currency cost is reported only for a positive amount. A zero or negative amount
		// leaves out the realCurrency key completely.
		if(spentRealCurrencyAmount > 0)
		{	
			realCurrencyParams2.Clear();
			realCurrencyParams2["realCurrencyAmount"] = spentRealCurrencyAmount;
			realCurrencyParams2["realCurrencyType"] = spentRealCurrencyType;
			productsSpentParams["realCurrency"] = realCurrencyParams2;
		}

		// With no virtual-currency costs, the virtualCurrencies key is left out instead of being
		// sent as an empty array.
		if(virtualCurrencyCosts.Count > 0)
		{
			// Sized to the cost list, one wrapper per cost. For example, costs [SOFT:50, GEMS:3]
			// give two entries.
			Dictionary<string, object>[] vCurrencyArray = new Dictionary<string, object>[virtualCurrencyCosts.Count];
			for (int index = 0; index < virtualCurrencyCosts.Count; index++)
			{
				vCurrencyArray[index] = new Dictionary<string, object> ();
				// A new dictionary per cost, so each array entry keeps its own amount and name
				// instead of every entry sharing the last one.
				virtualCurrencyParams = new Dictionary<string, object>();
				virtualCurrencyParams["virtualCurrencyAmount"] = virtualCurrencyCosts[index].value;
				// The key "SOFT" is reported as "COINS". Other keys pass through unchanged, so
				// [SOFT:50, GEMS:3] gives the names "COINS" and "GEMS".
				virtualCurrencyParams["virtualCurrencyName"] = (virtualCurrencyCosts[index].key == "SOFT") ? "COINS" : virtualCurrencyCosts[index].key;
				// Every virtual-currency entry gets the same type, taken from the single
				// spentVirtualCurrencyType argument.
				virtualCurrencyParams["virtualCurrencyType"] = spentVirtualCurrencyType;
				vCurrencyArray[index].Add("virtualCurrency", virtualCurrencyParams);
				// Assigned on every pass, but it always refers to the same array, so after the
				// loop the key holds all entries.
				productsSpentParams["virtualCurrencies"] = vCurrencyArray;
			}
		}
		// Always set, even when nothing was spent, so productsSpent can be an empty object.
		eventParams["productsSpent"] = productsSpentParams;
		
		eventParams["transactionName"] = whatAreWeBuying;
		eventParams["transactionType"] = transactionType;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		DevDebug.LogDeltaDNA("transaction", eventParams);	
		
		analyticsService.LogEvent("transaction", eventParams, false);
	}
   	
	/// <summary>
	/// Sends "shopEntered". flagged and rvAvailable are passed through as integers.
	/// </summary>
	public void ShopEnteredEvent(string shopID, string shopName, string shopType, string storeEnteredSource, int flagged, int rvAvailable)
	{
		eventParams.Clear();
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["shopID"] = shopID;
		eventParams["shopName"] = shopName;
		eventParams["shopType"] = shopType;
		eventParams["storeEnteredSource"] = storeEnteredSource;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		eventParams["flagged"] = flagged;
		eventParams["rvAvailable"] = rvAvailable;
		_originalEventName = "shopEntered";
		DevDebug.LogDeltaDNA(_originalEventName, eventParams);	
		analyticsService.LogEvent(_originalEventName, eventParams, false);
	}

	/// <summary>
	/// Sends "rewardCollected" with nested reward items and virtual currencies. Either array may be
	/// null, and that part is then left out. An empty array sends an empty collection.
	/// </summary>
	public void RewardCollectedEvent(string rewardName, TransactionItemData[] items, VirtualCurrencyData[] virtualCurrencies, bool rewardIsDoubled = false)
	{
		eventParams.Clear();
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		// rewardParams and rewardProductsParams are shared fields, so both are cleared before the
		// new reward is written.
		rewardParams.Clear();
		rewardParams["rewardName"] = rewardName;
		rewardProductsParams.Clear();

		//reward items
		if(items != null)
		{
			//edit item details here
			Dictionary<string, object>[] arrayofitems = new Dictionary<string, object>[items.Length];
			// Index into arrayofitems, which is sized to items.Length, so it stays in range.
			int loopCounter = 0;
			
			foreach(TransactionItemData itemData in items)
			{
				//Items - Products file
				Dictionary<string, object> itemObject = new Dictionary<string, object>();

				//Item - Products file
				Dictionary<string, object> inneritemObject = new Dictionary<string, object>(3);
				// The inner dictionary is new for each item, so these Add calls cannot meet a
				// duplicate key.
				inneritemObject.Add("itemAmount", itemData.itemAmount);
				inneritemObject.Add("itemName", itemData.itemName);
				inneritemObject.Add("itemType", itemData.itemType);
				itemObject.Add("item", inneritemObject);
				
				arrayofitems[loopCounter] = itemObject;
				loopCounter++;
			}
			rewardProductsParams["items"] = arrayofitems;

			UnityEngine.Debug.LogWarning(items.ToString());
		}

		//virtual currencies
		if(virtualCurrencies != null)
		{
			// Unlike items, currencies are collected in a List, so rewardProducts holds an array
			// for items and a list for currencies.
			List<Dictionary<string, object>> VirtualCurrenciesList = new List<Dictionary<string, object>>();

			//edit virtual currency details here
			int loopCounter = 0;

			foreach (VirtualCurrencyData itemData in virtualCurrencies)
			{
				//VirtualCurrency - Products file
				Dictionary<string, object> virtualCurrencyObject = new Dictionary<string, object>();

				//VirtualCurrency - Products file
				Dictionary<string, object> innervCurrencyObject = new Dictionary<string, object>(3);
				innervCurrencyObject.Add("virtualCurrencyAmount", itemData.virtualCurrencyAmount);
				innervCurrencyObject.Add("virtualCurrencyName", itemData.virtualCurrencyName);
				innervCurrencyObject.Add("virtualCurrencyType", itemData.virtualCurrencyType);
				virtualCurrencyObject.Add("virtualCurrency", innervCurrencyObject);
				
				VirtualCurrenciesList.Add(virtualCurrencyObject);
				loopCounter++;
			}
			rewardProductsParams["virtualCurrencies"] = VirtualCurrenciesList;

			UnityEngine.Debug.LogWarning(virtualCurrencies.ToString());
		}


		// The reward object is attached only after both optional parts are filled, so it holds
		// whatever was added above.
		rewardParams["rewardProducts"] = rewardProductsParams;
		eventParams["reward"] = rewardParams;
		// Defaults to false when the caller does not pass the flag.
		eventParams["rvDoubleReward"] = rewardIsDoubled;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP

		// Builds one log line per parameter. Each value is converted with ToString(), so nested
		// dictionaries and arrays print as type names, not contents.
		string printKeyPair = "RewardCollectedEvent:";
		foreach (KeyValuePair<string, object> pair in eventParams) 
		{
			// ToString() is called on every value, so a null value here would throw before the
			// event is sent.
			printKeyPair += string.Format("\n{0} : {1}", pair.Key.ToString(), pair.Value.ToString());
		}
		Debug.Log(printKeyPair);
		
		_originalEventName = "rewardCollected";
		DevDebug.LogDeltaDNA(_originalEventName, eventParams);	
		analyticsService.LogEvent(_originalEventName, eventParams, false);
	}
	
	/// <summary>
	/// Sends "itemActioned". The Debug.LogWarning line prints only the four arguments, not the
	/// balances.
	/// </summary>
	public void ItemActionedEvent(string whichAction, string itemId, string itemName, string itemType)
	{
		eventParams.Clear();
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["action"] = whichAction;
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["itemID"] = itemId;
		eventParams["itemName"] = itemName;
		eventParams["itemType"] = itemType;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		Debug.LogWarning ("itemActioned DDNA params : whichAction = "+whichAction+ " itemId = "+ itemId + " itemName = " + itemName + " itemType = " + itemType);
		
		analyticsService.LogEvent("itemActioned", eventParams, false);
	}
	
	///////////////////////////////////////MISC
	public void RateGameImpressionEvent()
	{
		eventParams.Clear();
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		Debug.LogWarning ("rateGameImpression DDNA ");
		
		analyticsService.LogEvent("rateGameImpression", eventParams, false);
	}


	/// <summary>
	/// Sends "rateGame". rateStatus is passed through as given.
	/// </summary>
	public void RateGameEvent(string rateStatus)
	{
		eventParams.Clear();
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["rateStatus"] = rateStatus;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		Debug.LogWarning ("rateGame DDNA : rateStatus = " + rateStatus);
		
		analyticsService.LogEvent("rateGame", eventParams, false);
	}
		
	/// <summary>
	/// Always reports a CLICK on a BUTTON. Without an explicit shopName, the location is
	/// "TTShop-Store".
	/// </summary>
	public void UIInteractionEvent (string itemName, string shopName = "TTShop-Store")
	{    	
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["UIAction"] = "CLICK";
		eventParams["UILocation"] = shopName;
		eventParams["UIName"] = itemName;
		eventParams["UIType"] = "BUTTON";
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		_originalEventName = "uiInteraction";
		DevDebug.LogDeltaDNA(_originalEventName, eventParams);	
		analyticsService.LogEvent(_originalEventName, eventParams, false); 
	}
	
	/// <summary>
	/// Sends "appsFlyerAttribution" with constant values and gldVersion only. It carries no balance
	/// or progress keys.
	/// </summary>
	public void AppsFlyerAttributionEvent()
	{
		eventParams.Clear();
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["acquisitionChannel"] = "testValue";
		eventParams["afAttrAdgroupID"] = "testValue";
		eventParams["afAttrAdgroupName"] = "testValue";
		eventParams["afAttrAdID"] = "testValue";
		eventParams["afAttrAdsetID"] = "testValue";
		eventParams["afAttrAdsetName"] = "testValue";
		eventParams["afAttrAgency"] = "testValue";
		eventParams["afAttrCampaign"] = "testValue";
		eventParams["afAttrCampaignID"] = "testValue";
		eventParams["afAttrClickID"] = "testValue";
		eventParams["afAttrClickTime"] = "testValue";
		eventParams["afAttrInstallTime"] = "testValue";
		eventParams["afAttrIsFacebook"] = "testValue";
		eventParams["afAttrMediaSource"] = "testValue";
		eventParams["afAttrMessage"] = "testValue";
		eventParams["afAttrSiteID"] = "testValue";
		eventParams["afAttrStatus"] = "testValue";
		eventParams["afAttrSub1"] = "testValue";
		eventParams["afAttrSub2"] = "testValue";
		eventParams["afAttrSub3"] = "testValue";
		eventParams["afAttrSub4"] = "testValue";
		eventParams["afAttrSub5"] = "testValue";
		analyticsService.LogEvent("appsFlyerAttribution", eventParams, false); 
	}
	
	/// <summary>
	/// Sends "skillUpgraded" with the old and new skill levels as given. The two levels are not
	/// compared.
	/// </summary>
	public void SkillUpgradedEvent(int currentSkillLevel, int newSkillLevel, string skillID, string skillName)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
		eventParams["currentSkillLevel"] = currentSkillLevel;
		eventParams["newSkillLevel"] = newSkillLevel;
		eventParams["skillID"] = skillID; //identification number for a skill
		eventParams["skillName"] = skillName; //identification name for a skill
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		_originalEventName = "skillUpgraded";
		DevDebug.LogDeltaDNA(_originalEventName, eventParams);	
		analyticsService.LogEvent(_originalEventName, eventParams, false); 
	}
	
	/// <summary>
	/// Sends "tutorialStepStarted". The completion event uses the same key tutorialStep, so the two
	/// can be matched by step name.
	/// </summary>
	public void TutorialStepStartEvent(string startStep)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
		eventParams["tutorialStep"] = startStep; //identification name for a tutorial step
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		Debug.LogWarning ("tutorialStepStarted DDNA params : startStep = " + startStep);
		
		analyticsService.LogEvent("tutorialStepStarted", eventParams, false); 
	}
	
	public void TutorialStepCompleteEvent(string completeStep)
	{
		eventParams.Clear();
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
		eventParams["tutorialStep"] = completeStep; //identification name for a tutorial step
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		_originalEventName = "tutorialStepCompleted";
		DevDebug.LogDeltaDNA(_originalEventName, eventParams);	
		analyticsService.LogEvent(_originalEventName, eventParams, false); 
	}
	
	/// <summary>
	/// rvOrigin is the place where the video was watched, for example "free".
	/// </summary>
	public void RVWatchedEvent(string locationsWhereVideoWatched)
	{
		eventParams.Clear();
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["rvOrigin"] = locationsWhereVideoWatched;// ex: "free"
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		DevDebug.LogDeltaDNA ("rvWatched", eventParams);	
		
		analyticsService.LogEvent("rvWatched", eventParams, false);
	}
	
	/// <summary>
	/// Sends "powerup". Level values come from the arguments, while spawn and use counts come from
	/// Game.game.
	/// </summary>
	public void PowerupEvent(string levelObjectivePrimary, string missionID, string missionName, 
		int levelObjectiveStarOne,
    	int levelObjectiveStarTwo, int levelObjectiveStarThree, int initialLevelNumberOfStars, string levelStatus, int invisibilityLevel, int lasagnaLevel, int odieLevel,
		int pookieLevel, int timefreezeLevel, int distractionFriendCurrentCount)
	{
		eventParams.Clear();	
		eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player owns
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["invisibilityLevel"] = invisibilityLevel; //level of invisibility powerup
		eventParams["invisibilitySpawn"] = Game.game.invisibilitySpawn; //amount of times added to the character inventory
		eventParams["invisibilityUsed"] = Game.game.invisibilityUsed; //amount of times used
		// The speed keys are filled from the lasagna arguments and fields.
		eventParams["speedLevel"] = lasagnaLevel; //level of speed powerup
		eventParams["speedSpawn"] = Game.game.lasagnaSpawn; //amount of times added to the character inventory
		eventParams["speedUsed"] = Game.game.lasagnaUsed; //amount of times used
		eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
		eventParams["levelStars"] = initialLevelNumberOfStars; //The level stars prior to the current attempt
		eventParams["levelStatus"] = levelStatus; //Whether a level has been fail or completed
		eventParams["missionID"] = missionID; //identification number for a level
		eventParams["missionName"] = missionName; //identification name for a level
		// The distractionChopper keys are filled from the odie arguments and fields.
		eventParams["distractionChopperLevel"] = odieLevel; //level of distraction chopper
		eventParams["distractionChopperSpawn"] = Game.game.odieSpawn; //amount of times added to the character inventory
		eventParams["distractionChopperUsed"] = Game.game.odieUsed; //amount of times used
		// Always sent as level 1, whatever the arguments.
		eventParams["distractionFriendLevel"] = 1; //level of distraction friend
		eventParams["distractionFriendSpawn"] = Game.game.distractionFriendInitialCount; //amount of times added to the character inventory
		// Used count is the starting count minus the count left, so 3 at start with 1 left gives
		// 2. It can be negative if the current count is greater than the initial one.
		eventParams["distractionFriendUsed"] = Game.game.distractionFriendInitialCount - distractionFriendCurrentCount; //amount of times used
		// The goldenSpray keys are filled from the pookie arguments and fields.
		eventParams["goldenSprayLevel"] = pookieLevel; //level of golden spray powerup
		eventParams["goldenSpraySpawn"] = Game.game.pookieSpawn; //amount of times added to the character inventory
		eventParams["goldenSprayUsed"] = Game.game.pookieUsed; //amount of times used
		// The timer keys are filled from the timefreeze arguments and fields.
		eventParams["timerLevel"] = timefreezeLevel; //level of time freeze powerup
		eventParams["timerSpawn"] = Game.game.timefreezeSpawn; //amount of times added to the character inventory
		eventParams["timerUsed"] = Game.game.timefreezeUsed; //amount of times used
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP

		_originalEventName = "powerup";
		DevDebug.LogDeltaDNA (_originalEventName, eventParams);	
		analyticsService.LogEvent(_originalEventName, eventParams, false);
	}
    
    /// <summary>
    /// Sends "levelUp". levelUpName is the finished level's name, taken from nameOfLevelYouFinish.
    /// </summary>
    public void LevelUpEvent(int coinsCollectedInThisRun, bool isTutorial,
    	string nameOfLevelYouFinish, string levelObjectivePrimary, int levelObjectiveStarOne, int levelObjectiveStarTwo, 
    	int levelObjectiveStarThree, int numberStarsWonInThisAttempt) 
    {
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
        eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
        eventParams["boostersUsed"] = Game.game.numberUsedBoosters; //numbers of boosters the player used on this mission attempt
        eventParams["coinsCollected"] = coinsCollectedInThisRun; //Number of coins collected in this run
        eventParams["isTutorial"] = isTutorial; //was this mission a tutorial mission
        eventParams["levelObjective"] = levelObjectivePrimary;
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
        eventParams["levelStarsWon"] = numberStarsWonInThisAttempt; //the number of stars player earned for this level attempt
        eventParams["levelUpName"] = nameOfLevelYouFinish; //identification name for a level
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
        eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		// Only some of the text here comes from arguments. levelObjectiveSecondary,
		// lengthOfPlayerRun and edgardCollectedInThisRun are printed as literal text.
		Debug.LogWarning ("levelUp DDNA params :  coinsCollectedInThisRun: " + coinsCollectedInThisRun + "  levelObjectivePrimary: " + levelObjectivePrimary + "  levelObjectiveSecondary: levelObjectiveSecondary  levelObjectiveStarOne: " + levelObjectiveStarOne + "  levelObjectiveStarTwo: " + levelObjectiveStarTwo + "  levelObjectiveStarThree: " + levelObjectiveStarThree + "  numberStarsWonInThisAttempt: " + numberStarsWonInThisAttempt + "  nameOfLevelYouFinish: " + nameOfLevelYouFinish + "  lengthOfPlayerRun: lengthOfPlayerRun  edgardCollectedInThisRun: edgardCollectedInThisRun");
		
		analyticsService.LogEvent("levelUp", eventParams, false);
    }
    
	/// <summary>
	/// Sends the event named "gateLocked", which differs from the method name.
	/// </summary>
	public void GateReachedButLockedEvent(int gateID)
	{
		eventParams.Clear();	
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["gateID"] = gateID; //identification number for a gate
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		Debug.LogWarning ("gateLocked DDNA params : gateID = " + gateID);
		
		analyticsService.LogEvent("gateLocked", eventParams, false);
	}
	
	/// <summary>
	/// Sends "gateUnlocked" with the gate id as given.
	/// </summary>
	public void GateUnlocekdEvent(int gateID)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["gateID"] = gateID; //identification number for a gate
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		Debug.LogWarning ("gateUnlocked DDNA params : gateID = " + gateID);
		
		analyticsService.LogEvent("gateUnlocked", eventParams, false);
	}

	/// <summary>
	/// Converted to a string, so the service receives "True" or "False", not a bool.
	/// </summary>
	public void FacebookLoginEvent(bool facebookStatusconnected)
	{
		eventParams.Clear();	
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["facebookStatus"] = facebookStatusconnected.ToString();
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		Debug.LogWarning ("facebook DDNA params : facebookStatusconnected = " + facebookStatusconnected);
		
		analyticsService.LogEvent("facebook", eventParams, false);
	}

	/// <summary>
	/// Without an argument, the leaderboard name is "Friends".
	/// </summary>
	public void LeaderboardEvent(string leaderboardName = "Friends")
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["leaderboardName"] = leaderboardName;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("leaderboard", eventParams, false);
	}

	/// <summary>
	/// Sends "achievements". It has no appVersion key, unlike most events.
	/// </summary>
	public void AchievementEvent()
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("achievements", eventParams, false);
	}

	/// <summary>
	/// Sends "initialCharacterSelect". It has no appVersion key, and characterChosen is the
	/// argument, not Game.game.chosenOutfit.
	/// </summary>
	public void InitialCharacterSelectEvent(string whichCharacter)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["characterChosen"] = whichCharacter;
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("initialCharacterSelect", eventParams, false);		
	}
	
	public void CharacterGenderSelectStartEvent()
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("characterSelectStart", eventParams, false);
	}

	public void CharacterGenderSelectCompleteEvent(string whichCharacter)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["characterChosen"] = whichCharacter;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		_originalEventName = "characterSelectComplete";
		DevDebug.LogDeltaDNA (_originalEventName, eventParams);	
		analyticsService.LogEvent(_originalEventName, eventParams, false);
	}

	public void IntroVideoStartEvent()
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("introStart", eventParams, false);
	}
	/// <summary>
	/// skipIntro defaults to false when the caller does not pass it.
	/// </summary>
	public void IntroVideoCompleteEvent(bool skip = false)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["skipIntro"] = skip;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("introComplete", eventParams, false);
	}
	
	public void TapToPlayStartEvent()
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		_originalEventName = "tapToPlayStarted";
		DevDebug.LogDeltaDNA (_originalEventName, eventParams);	
		analyticsService.LogEvent(_originalEventName, eventParams, false);
	}
	
	public void TapToPlayCompleteEvent()
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		_originalEventName = "tapToPlayCompleted";
		DevDebug.LogDeltaDNA (_originalEventName, eventParams);	
		analyticsService.LogEvent(_originalEventName, eventParams, false);
	}

	public void ClassEnteredEvent(string className)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["classID"] = className;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("classEntered", eventParams, false);
	}

	public void ClassUnlockedEvent(string className)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["classID"] = className;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("classUnlocked", eventParams, false);
	}

	public void ClassLockedEvent(string className)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["classID"] = className;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("classLocked", eventParams, false);
	}

	public void YearbookEnteredEvent(string tabName)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["yearbookName"] = tabName;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		DevDebug.LogDeltaDNA ("yearbook", eventParams);	
		analyticsService.LogEvent("yearbook", eventParams, false);
	}

	/// <summary>
	/// Sends "boosterScreen". The booster counts are passed in, not read from Game.game.
	/// </summary>
	public void BoosterScreenEvent(int sumOfAcquiredBoosters, int numberOfBoostersForCoins, int numberOfBoostersForRV, string missionID, string missionName, string levelObjectivePrimary, int levelObjectiveStarOne, int levelObjectiveStarTwo, int levelObjectiveStarThree, int initialLevelNumberOfStars, int rvAvailable)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		// The indexer replaces the earlier value, so boosterBalance appears once with the same
		// value.
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player owns
		eventParams["boosterReceived"] = sumOfAcquiredBoosters;
		eventParams["boosterReceivedCoin"] = numberOfBoostersForCoins;
		eventParams["boosterReceivedRV"] = numberOfBoostersForRV;
		eventParams["rvAvailable"] = rvAvailable;
		eventParams["missionID"] = missionID; //identification number for a level
		eventParams["missionName"] = missionName; //identification name for a level
		eventParams["levelStars"] = initialLevelNumberOfStars; //The level stars prior to the current attempt
		eventParams["levelObjective"] = levelObjectivePrimary;
		eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;
		eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;
		eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		DevDebug.LogDeltaDNA ("boosterScreen", eventParams);	
		analyticsService.LogEvent("boosterScreen", eventParams, false);
	}

	public void OptionsEnteredEvent(string action, string option)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["action"] = action;
		eventParams["option"] = option;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("options", eventParams, false);
	}

	public void ParentalGateStartEvent()
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("parentalGateStart", eventParams, false);
	}

	/// <summary>
	/// The age is sent exactly as passed, with no range check.
	/// </summary>
	public void ParentalGateCompleteEvent(int age)
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
        eventParams["appVersion"] = Application.version;
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["age"] = age;
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		
		analyticsService.LogEvent("parentalGateComplete", eventParams, false);
	}

	/// <summary>
	/// Sends under the generic name "event". It has no appVersion key.
	/// </summary>
	public void TimedGameEvent()
	{
		eventParams.Clear();		
		eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //build version of scene
		eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //number of coins the player
		eventParams["boosterBalance"] = (inventoryStateModel.HasItem("SummonTom")) ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //number of boosters the player
		eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //id of the level the player finished
		eventParams["userScore"] = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value: 0; //Highest mission score of player
		eventParams["userXP"] = 0; //Total Edgard XP
		Debug.LogWarning ("Timed Game Event ");
		
		// The event name is the literal "event".
		analyticsService.LogEvent("event", eventParams, false);
	}
    #endregion
}
