using strange.extensions.signal.impl;
using UnityEngine;
using TabTale;

// Fired after the Contexts have all launched,
// the root Stage has loaded, and the GameObject Contexts are all onscreen and active
public class GameObjectReferencesValid : Signal {}

// Fired when additional triggers have been colleced and the level is initialized
public class LevelInitialized : Signal<LevelData> { }

// trigger when briefinng started
public class BriefingStarted : Signal {}

// trigger when briefing finished or other trigger canceled it
public class BriefingFinished : Signal {}

// trigger when gameplay started
public class GameplayStarted : Signal {}

public class FeedingStarted : Signal<Patron> { }
public class FeedingUpdate : Signal<float, Patron> { }
public class FoodLaunched : Signal<Food, Patron> { }
public class FeedingEnded : Signal<Patron, bool> { }
public class HeroLeftPatron : Signal<Patron> { }

public class HungerChanged : Signal<float> { }

public class IncreaseBonusScore : Signal<int> { }
/// <summary>
/// The argument is the base score before any patron bonus; the bonus travels separately in
/// IncreaseBonusScore.
/// </summary>
public class IncreaseScore : Signal<int> { } // entired directly as int, but it's the base score value without bonus from that patron
/// <summary>
/// First argument is the bonus just added, second is the new total score.
/// </summary>
public class ScoreChanged : Signal<int, int> { } // inc. increasedBonusValue and new total score

public class Caught : Signal {}

// get time left on level.
public class LevelTimerUpdated : Signal<int> { }

// start this level over.
public class LevelRestart : Signal {}
/// <summary>
/// Both restart signals are declared; listeners must subscribe to the one their dispatcher fires.
/// </summary>
public class LevelRetry : Signal {} // ditching restart for this


/// <summary>
/// Dispatched once per star, so a three-star finish fires it three times.
/// </summary>
public class StarEarned : Signal {} // send for each star as it is earned

public class GoToLevel : Signal<string> {}

/// <summary>
/// The reason travels with the signal so the map screen can tell a next-level exit from a failure
/// or a quit.
/// </summary>
public class GoToMap : Signal<GoToMap.ReasonForLeavingLevel>
{
	public enum ReasonForLeavingLevel
	{	
		NEXT_LEVEL,
		EXIT_FROM_FAIL,
		QUIT,
	}
}

// send win signal to victory context
public class LevelWon : Signal<bool> {}

// send fail signal to defeat context
public class LevelFailed : Signal<Game.LevelEndCause> {}

public class LevelEndAnimationsStarted : Signal {}
public class LevelEndAnimationsEnded : Signal {}
public class ShowEndScreen : Signal<Game.LevelEndCause> {}


public class ObjectiveSlideInFinished : Signal {}
public class ObjectiveSlideOutFinished : Signal {}


/// <summary>
/// True toggles the pause menu, so sending it twice reopens what the first closed; false always
/// closes it.
/// </summary>
public class LevelTogglePause : Signal<bool> { } // true = toggle visibility of pause menu, false = force close


/// <summary>
/// Each popup has a ModalStarted signal to open it and an AnimationOutFinished signal once it has
/// left the screen; listeners that act after closing should wait for the latter.
/// </summary>
public class PreLevelPopupModalStarted : Signal<int> { }
public class PreLevelPopupAnimationInFinished : Signal { }
public class PreLevelPopupAnimationOutFinished : Signal { }

//Out of lives
public class OutOfLivesPopupModalStarted : Signal { }
public class OutOfLivesPopupAnimationOutFinished : Signal { }
public class GetMoreLivesPopupModalStarted : Signal { }
public class GetMoreLivesPopupAnimationOutFinished : Signal { }
public class AskForLivesPopupModalStarted : Signal { }
public class AskForLivesPopupAnimationOutFinished : Signal { }


//Reward
public class RewardNotificationPopupModalStarted : Signal { }
public class RewardNotificationPopupAnimationOutFinished : Signal { }

// Energy Restored
public class EnergyRestoredPopupModalStarted : Signal { }
public class EnergyRestoredPopupAnimationOutFinished : Signal { }


//Restoring Purchases
public class RestoringPurchasesPopupModalStarted : Signal { }
public class RestoringPurchasesCloseModal : Signal { }
public class RestorePurchaseClicked : Signal { }

// Event not connected
public class EventNotConnectedPopupModalStarted : Signal { }
public class EventNotConnectedPopupAnimationOutFinished : Signal { }

// Event no events
public class EventNoEventsPopupModalStarted : Signal { }
public class EventNoEventsPopupAnimationOutFinished : Signal { }

// Event events available
public class EventAvailableEventsPopupModalStarted : Signal { }
public class EventAvailableEventsPopupAnimationOutFinished : Signal { }


// Event enter name
public class EventEnterNamePopupModalStarted : Signal { }
public class EventEnterNamePopupAnimationOutFinished : Signal { }


public class AngryPatronsNewCount : Signal<int, Patron> { }

//REVIVE
public class ReviveAnimationInFinished : Signal { }
public class ReviveAnimationOutFinished : Signal { }
public class StartWithTargetsBreathing : Signal {}
public class StopWithTargetsBreathing : Signal {}

public class ReviveSuccess : Signal<int> { }
public class ReviveFailed : Signal<ModalPopupRevive.ReasonForRevive> {}

/// <summary>
/// ReviveStart and ReviveModalStarted carry the same reason, float and bool arguments, so data
/// passed to the first can be forwarded unchanged.
/// </summary>
public class ReviveStart : Signal<ModalPopupRevive.ReasonForRevive, float, bool> { }

public class ReviveModalStarted : Signal<ModalPopupRevive.ReasonForRevive, float, bool>
{
}

//POWERUP
public class PickedCurrency : Signal {}
public class PickedMisteryBox : Signal {}
public class PowerUpStarted : Signal<Powerup> { }
public class PowerUpBlink : Signal<Powerup> { }
public class PowerUpFinished : Signal<Powerup> { }
public class PowerUpTimerUpdated : Signal<float,float> {}


public class OdieArrived : Signal {}

public class TomPowerupPicked : Signal {} 
public class TomRunStarted : Signal {}

public class TomDanceStarted : Signal {}
public class TomDanceUpdate : Signal<float> {}
public class TomDanceEnded : Signal {}

public class TutorialIntroducingPowerupSpawned : Signal<Powerup> {}
public class TutorialOdiePowerupSpawned : Signal<Powerup> {}

//END GAME.
//start fail/success modal
public class EndScreenModalStarted : Signal<Game.LevelEndCause> { }
//in end animation finished.
public class EndScreenAnimationInFinished : Signal { }
//out end animation finished.
public class EndScreenAnimationOutFinished : Signal { }

//COUNTDOWN
public class BigCountdownModalStarted : Signal<int> { }

public class QuitAppModalOpen : Signal { }
public class QuitAppModalStarted : Signal {}
public class QuitPanelAnimationInFinished : Signal { }
public class QuitPanelAnimationOutFinished : Signal { }

//PAUSE MENU
public class PausePanelModalOpen : Signal { }
public class PausePanelModalStarted : Signal {}
public class PausePanelAnimationInFinished : Signal { }
public class PausePanelAnimationOutFinished : Signal { }

//GATE
public class GatePanelModalStarted : Signal<LevelStation, int, int> { }
public class GatePanelAnimationInFinished : Signal { }
public class GatePanelAnimationOutFinished : Signal { }
public class GateUnlockWithCurrencySignal : Signal<LevelStation> { }

//CHAR SEL MESSAGES
public class MessagesPopupModalStarted : Signal {}
public class MessagesPopupAnimationInFinished : Signal {}
public class MessagesPopupAnimationOutFinished : Signal {}
public class RefreshMessagesUI : Signal {}

// New Messages Panel. Also, modal character selection opened and closes signals are NEW, as of March, 2015.
//read message popup
public class ReadMessagePopupModalStarted : Signal {}
public class ReadMessagePopupAnimationOutFinished : Signal {}

// Event current popup
public class CurrentEventPopupModalStarted : Signal { }

// Event leaderboard popup
public class EventLeaderboardPopupModalStarted : Signal { }

//SETTING MENU
public class SettingsPopupModalStarted : Signal {}
public class SettingsPopupAnimationInFinished : Signal {}
public class SettingsPopupAnimationOutFinished : Signal {}

//SHOP
public class ShopModalStarted : Signal<ModalPopupShop.ShopTabs, string> {} // panel, tab (separate tab to open to)
public class ShopPopupAnimationInFinished : Signal {}
public class ShopPopupAnimationOutFinished : Signal {}

//CHARACTER SELECTION
public class CharacterSelectionModalStarted : Signal {}

//EMPTY MODAL
public class OnEmptyModalClose : Signal { }

//EMPTY AGE GATE MODAL
public class OnEmptyAgeGateModalClose : Signal { }
//EMPTY CATALOG MODAL
public class OnEmptyCatalogModalClose : Signal { }

//DOOR UNLOCK
public class UnlockDoorModalPopupStarted : Signal<ItemConfigData, ItemConfigData> { }
/// <summary>
/// Carries how the door was unlocked, so listeners can tell apart the ways a corridor door opens.
/// </summary>
public class CorridorDoorUnlocked : Signal<ItemConfigData, DoorsController.UnlockingType> { }

//bottom arrow buttons
public class LeftCorridorArrowButtonClick : Signal { }
public class RightCorridorArrowButtonClick : Signal { }

/// <summary>
/// Each arrow button has its own Click and Changed signals, one pair per side.
/// </summary>
public class LeftCorridorArrowButtonChanged : Signal<bool, bool> { }
public class RightCorridorArrowButtonChanged : Signal<bool, bool> { }

public class CharacterSelectionPopupAnimationInFinished : Signal { }
public class CharacterSelectionPopupAnimationOutFinished : Signal { }


//RATE US
public class RateUsModalStarted : Signal { }
public class RateUsAnimationOutFinished : Signal { }
public class ShowRateUsPanel : Signal<int> { }


//DAILY REWARD
public class DailyRewardModalStarted : Signal { }
public class DailyRewardAnimationOutFinished : Signal { }


//UNLOCK POPUP
public class UnlockPopupModalStarted : Signal<bool, string, LevelStation, string> { }
public class UnlockPopupAnimationOutFinished : Signal { }


//PRE-LEVEL POPUP
public class OpenPreLevelPopup : Signal<LevelStation> { }
public class PreLevelPopupBoosterOpened : Signal<float> { }


//PROMPT POPUP
public class PromptModalStarted : Signal<bool, bool> { }
public class PromptAnimationOutFinished : Signal { }
public class ShowPromptPanel : Signal<int> { }


//BOOSTER NOTIFICATION POPUP
public class BoosterNotificationAnimStarted : Signal<bool> { }
public class BoosterNotificationAnimOutFinished : Signal { }

//CATCHING
public class PatronSwitchMood : Signal<PatronConfigData.Mood, Patron> { }

public class PatronBlockingStarted : Signal<Patron> {}
public class PatronBlockingEnded : Signal<Patron> {}

/// <summary>
/// Warns watchers that a patron is in panic; AlertWatcher targets a given patron separately.
/// </summary>
public class PatronAngered: Signal<Patron> {} // Warns watchers about patron in panic
public class PhaseCompleted: Signal<int, Patron> {}
public class AlertWatcher : Signal<Patron> { }


//protect us
public class PatronStartedBlinking : Signal<Patron> {}

public class PatronLeft : Signal<Patron> {}

//COSTUME
public class CostumeWorn : Signal<Costume> { }
public class CostumeRemoved : Signal<Costume> { }

// Story modal
public class StoryIntroModalStarted : Signal { }
public class StoryIntroAnimationInFinished : Signal { }
public class StoryIntroAnimationOutFinished : Signal { }

//TELEPORT
public class TeleportationSucceeded : Signal<Patron, Seat> { }
public class CharacterSelectionShowBig : Signal<TabTale.ItemConfigData, string> { }
/// <summary>
/// Sent from the shop catalog to item selection with the unlocked item's string.
/// </summary>
public class NewStuffUnlocked : Signal<string> { } // modalShopCatalog to item selection

public class TutorialPowerupActivated : Signal<bool> { }

 //LITE
public class CurrencyStateChanged : Signal { }
public class LevelDropSoftCurrency : Signal<Patron, int> { }

//MYSTERY BOX
public class ModalMysteryBoxOpen : Signal {}
public class ModalMysteryBoxRewardStarted : Signal {}
public class ModalMysteryBoxRewardOutFinished : Signal {}
public class ModalMysteryBoxRewardInFinished : Signal {}
public class ModalMysteryBoxPrizeListStarted : Signal<string> {}
public class ModalMysteryBoxPrizeListOutFinished : Signal {}
public class ModalMysteryBoxPrizeListInFinished : Signal {}
public class MysteryBoxIsOpenFinished : Signal {}
public class MysteryBoxTutorialBought : Signal {}
// TUTORIAL LEVEL
public class PowerupUpgradedFirstTimeInShop : Signal {}
public class SetupTutorialInLevel : Signal<LevelConfigData> {}
/// <summary>
/// Started and Finished both carry the step, so listeners can filter to the step they care about.
/// </summary>
public class TutorialStepFinished : Signal<TutorialLevel.TutorialStep> {}
public class TutorialStepStarted : Signal<TutorialLevel.TutorialStep> {}
public class WatcherSpreadingNormalBeam : Signal {}
public class WatcherSpreadingAlertBeam : Signal {}
public class SuppressedWatcherAlert : Signal {}
/// <summary>
/// Both arguments are strings; keep the same order in every dispatch.
/// </summary>
public class SingleUseItemQuantuityChanged : Signal<string, string> {}

//BUY NOTIFICATION
public class BuyNotificationPopupStarted : Signal<BuyItemResultCode, string, string> { }
public class BuyNotificationPopupAnimationInFinished : Signal { }
public class BuyNotificationPopupAnimationOutFinished : Signal<BuyItemResultCode, string> { }

//START MAP SCENE
public class UnlocGiftBoxAnimOpenFinished : Signal { }

//TUTORIAL MAP
public class TutorialMapAnimInFinised : Signal { }
public class TutorialMapAnimOutFinised : Signal { }

//TUTORIAL LEVEL
public class TutorialLevelAnimInFinised : Signal { }
public class TutorialLevelAnimOutFinised : Signal { }

//SHOP OPENED CLOSED SIGNALS
public class ShopOpenedSignal : Signal { }
public class ShopClosedSignal : Signal { }

//CATALOG OPENED CLOSED SIGNALS
public class CatalogOpenedSignal : Signal { }
public class CatalogClosedSignal : Signal { }


//FAKE EMPTY MODAL SIGNALS
public class FakeEmptyModalClosedSignal : Signal { }
public class FakeEmptyCatalogModalClosedSignal : Signal { }
public class FakeEmptyAgeGateModalClosedSignal : Signal { }


//CHARACTER SELECTION MODAL SIGNALS
public class CharacterSelectionOpenedSignal : Signal { }
public class CharacterSelectionClosedSignal : Signal { }

//FACEBOOK PERMISSION MODAL
public class ModalFacebookPermissionPopupStarted : Signal { }
public class ModalFacebookPermissionPopupInFinished : Signal { }
public class ModalFacebookPermissionPopupOutFinished : Signal { }

public class CharacterSelectionNewElementInCenter : Signal<string> { }

// SOUND
public class PlaySoundInAnimation : Signal { }

//MODAL CREDITS

public class ModalCreditsAnimationIN : Signal { }
public class ModalCreditsAnimationOUT : Signal { }

// STAND ALLONE PERMISSION MODAL
public class UnlockDoorModalPopupAnimOutFinished : Signal { }

//LEVELS MAP
public class LevelChosen : Signal<LevelData> { }

//LEVEL EVENTS EVENT MODAL
public class EventModalRequested : Signal { }

//WATCHER WARNING IN HERO UI
public class WatcherWarningShown : Signal { }
public class FinishTutorialMapStep : Signal { }

//TUTORIAL TRANSITION
public class LastAdditiveSceneLoaded : Signal { }
public class StartScenesSequenceLoading : Signal { }

//OUTRO
public class LevelTimeDroppedBelowTutorialLimit : Signal {}
public class HeroSavedFromBeam : Signal {}
public class OutroIn : Signal {}

//YEAR BOOK MODAL
public class ModalYearBookStarted : Signal {}
public class ModalYearBookOutFinished : Signal {}

//PRELEVEL BOOSTER MODAL
public class ModalPrelevelBoosterStarted : Signal {}
public class PrelevelBoosterAnimationInFinished : Signal {}
public class PrelevelBoosterAnimationOutFinished : Signal {}
//MODAL SELECT HERO POPUP
public class ModalSelectHeroPopupStarted : Signal { }
public class ModalSelectHeroPopupAnimationOutFinished : Signal { }

// guide the player to palce his finger on the first enabled door (on the corridor)
public class CheckNextDoorTutorialInCorridorStart : Signal {} // start showing animation
public class CheckNextDoorTutorialInCorridorFinished : Signal {} // hide animation

// listen for player's press on first enabled door on the corridor
public class TutorialClickOnFirstDoorInCorridorStart : Signal {} 

//LEVEL COMPLETED
public class LevelCompletedMapUI : Signal {}

//HUD, HERO, CORRIDOR DOORS AND COSTUMES
public class RefreshHudButtons : Signal {}
public class ForceHeroToSafeZone : Signal {}
public class OnDoorUnlocked : Signal {}
public class OnCostumeUnlocked : Signal {}
public class UpdateCharacterIcon : Signal {}

namespace TabTale
{
    //MYSTERY BOXES: a box item to open, the opened box with its prize, and its prize doubled
    public class OpenMysteryBoxSignal : Signal<ItemConfigData> {}
    public class MysteryBoxOpenedSignal : Signal<MysteryBoxData> {}
    public class DoubleUpMysteryBoxSignal : Signal<MysteryBoxData> {}
}
