/*
 * Holds the player's persisted map progress and exposes it through query and update methods.
 * MapStateData is the serializable record: one-time tutorial and popup flags, unlocked groups,
 * corridor doors and HUD buttons, and per-level records of shown prompts, free revives,
 * currency-unlocked gates and finished pin animations, plus the pin position and the selected
 * character. MapStateModel reads and writes that record through its inherited _data field, and
 * each method that changes it calls Save right after the change. GetLocalMapState hands out a
 * clone instead of the live record. A few queries also combine the record with the injected level,
 * map and parameter models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// The class is Serializable with public fields so the whole record can be stored and restored.
    /// The list fields start empty rather than null, so lookups on a fresh state need no checks.
    /// </summary>
    [Serializable]
    public class MapStateData : IStateData
    {
        public bool tutorialSafeSpotShown;
        public bool tutorialFirstPowerupUpgradeShown;
        public bool tutorialFirstOpenCharacterSelection;
        public bool tutorialGoToCorridorShown;
        public bool tutorialCheckNextDoorInCorridorShown;
        public bool tutorialClickOnFirstDoorInCorridorShown;
        public bool tutorialFirstEventShown;
        public bool tutorialLifesOnMapShown;
        public int dayOfYearLastVideoEdgar;
        public bool introVideoShowed;
        public bool tutorialMysteryBoxShown;
        public bool selectHeroPopupShown;
        
        /// <summary>
        /// Unlocked groups, doors and HUD buttons are string IDs; pickedHardCurrenciesForDoors
        /// keeps one entry per pick, so repeated IDs act as counts.
        /// </summary>
        public List<string> unlocked = new List<string >();
        public List<string> unlockedDoorsInCorridor = new List<string>();
        public List<string> unlockedHUDButtons = new List<string>();
        public List<string> pickedHardCurrenciesForDoors = new List<string>();
        /// <summary>
        /// Level indices at which the matching prompt was shown.
        /// </summary>
        public List<int> fbshowed = new List<int>();
        public List<int> rateusshowed = new List<int>();
        public List<string> freeRevivesUsedInLevels = new List<string>();
        public List<int> gatesUnlockedWithCurrency = new List<int>();
        public List<int> levelsWithFinishedPinAnimation = new List<int>();
        public int LevelIndexPositionOfPin;
        /// <summary>
        /// A fresh record starts with TOM as the selected character.
        /// </summary>
        public GameDefinitions.Cheaters selectedChar = GameDefinitions.Cheaters.TOM;

        /// <summary>
        /// Fixed name this record reports through IStateData.
        /// </summary>
        public string GetStateName()
        {
            return "mapState";
        }

        /// <summary>
        /// Builds a multi-line debug summary of five lists only; the flags and the HUD, revive,
        /// gate and pin data are left out.
        /// </summary>
        public String ToLogString()
        {
            string unlockedLogStr = string.Empty;
            string pickedHardCurrenciesForDoorsLogStr = string.Empty;
            string unlockedDoorsLogStr = string.Empty;
            string fbArrogStr = string.Empty;
            string rateAuroStr = string.Empty;

            // The three string lists are joined with commas and no trailing comma, so ["a", "b",
            // "c"] gives "a,b,c", and an empty list gives an empty string.
            foreach (string s in unlocked)
            {
                if (unlockedLogStr != string.Empty)
                {
                    unlockedLogStr = unlockedLogStr + "," + s;
                }
                else
                {
                    unlockedLogStr += s;
                }
            }

            foreach (string s in pickedHardCurrenciesForDoors)
            {
                if (pickedHardCurrenciesForDoorsLogStr != string.Empty)
                {
                    pickedHardCurrenciesForDoorsLogStr = pickedHardCurrenciesForDoorsLogStr + "," + s;
                }
                else
                {
                    pickedHardCurrenciesForDoorsLogStr += s;
                }
            }

            foreach (string s in unlockedDoorsInCorridor)
            {
                if (unlockedDoorsLogStr != string.Empty)
                {
                    unlockedDoorsLogStr = unlockedDoorsLogStr + "," + s;
                }
                else
                {
                    unlockedDoorsLogStr += s;
                }
            }

            // The level lists follow a different rule: each value gets a trailing comma, so [3, 7]
            // gives "3,7,", and an empty list prints "Never Showed".
            if (fbshowed.Count > 0)
            {
                foreach(int s in fbshowed)
                {
                    fbArrogStr += s + ",";
                }
            }
            else
            {
                fbArrogStr = "Never Showed";
            }

            if (rateusshowed.Count > 0)
            {
                foreach (int s in rateusshowed)
                {
                    rateAuroStr += s + ",";
                }
            }
            else
            {
                rateAuroStr = "Never Showed";
            }

            return "Map State: unlocked = " + unlockedLogStr + " \n pickedHardCurrenciesForDoorsLogStr: " + pickedHardCurrenciesForDoorsLogStr + " \n Unlocked Doors in Corridor: " + unlockedDoorsLogStr +
                "  \n FB showed : " + fbArrogStr + " at levels.  \n Rate US showed : " + rateAuroStr + " at levels.";
        }
        /// <summary>
        /// Builds a new record field by field. Lists passed to the List constructor become
        /// independent copies, so adding to them leaves this record unchanged. A field added to the
        /// class must also be copied here, or clones will carry its default value.
        /// </summary>
        public IStateData Clone()
        {
            MapStateData clone = new MapStateData();
            clone.unlocked = new List<string>(unlocked);
            clone.pickedHardCurrenciesForDoors = new List<string>(pickedHardCurrenciesForDoors);
            clone.unlockedHUDButtons = new List<string>(unlockedHUDButtons);
            clone.unlockedDoorsInCorridor = new List<string>(unlockedDoorsInCorridor);
            clone.fbshowed = new List<int>(fbshowed);
            clone.rateusshowed = new List<int>(rateusshowed);
            clone.levelsWithFinishedPinAnimation = new List<int>(levelsWithFinishedPinAnimation);
            clone.tutorialSafeSpotShown = tutorialSafeSpotShown;
            clone.tutorialFirstPowerupUpgradeShown = tutorialFirstPowerupUpgradeShown;
            clone.tutorialFirstOpenCharacterSelection = tutorialFirstOpenCharacterSelection;
            clone.tutorialGoToCorridorShown = tutorialGoToCorridorShown;
            clone.tutorialCheckNextDoorInCorridorShown = tutorialCheckNextDoorInCorridorShown;
            clone.tutorialClickOnFirstDoorInCorridorShown = tutorialClickOnFirstDoorInCorridorShown;
            clone.tutorialFirstEventShown = tutorialFirstEventShown;
            clone.tutorialMysteryBoxShown = tutorialMysteryBoxShown;
            clone.dayOfYearLastVideoEdgar = dayOfYearLastVideoEdgar;
            clone.freeRevivesUsedInLevels = freeRevivesUsedInLevels;
            clone.selectHeroPopupShown = selectHeroPopupShown;
            clone.selectedChar = selectedChar;
            clone.gatesUnlockedWithCurrency = new List<int>();
            // Copies the gate indices one by one into the fresh list, keeping the same contents
            // and order.
            for (int i = 0, count = gatesUnlockedWithCurrency.Count; i < count; ++i)
            {
                int temp = gatesUnlockedWithCurrency[i];
                clone.gatesUnlockedWithCurrency.Add(temp);
            }
            clone.introVideoShowed = introVideoShowed;
            clone.tutorialLifesOnMapShown = tutorialLifesOnMapShown;
            clone.LevelIndexPositionOfPin = LevelIndexPositionOfPin;

            return clone;
        }
    }

    /// <summary>
    /// Each method that changes _data calls Save right after the change, so changes are persisted
    /// immediately. The list adders do no duplicate check; only UseFreeReviveOnLevel guards against
    /// repeats.
    /// </summary>
    public class MapStateModel : StateModel<MapStateData>
    {
        [Inject]
        public GeneralParameterConfigModel generalParameters { get; set; }
        [Inject]
        public LevelStateModel levelStateModel {get;set;}

        [Inject]
        public MapConfigModel mapConfigModel {get;set;}

        [Inject]
        public InventoryStateModel inventoryStateModel {get;set;}

        /// <summary>
        /// Returns a clone rather than _data, so changes a caller makes to the copied fields and
        /// lists stay out of the live record.
        /// </summary>
        public MapStateData GetLocalMapState()
        {
            return (MapStateData)_data.Clone();
        }

        public bool ItemIsUnlocked(string groupId)
        {
            return _data.unlocked.Contains(groupId);
        }

        /// <summary>
        /// Adding the same group twice stores it twice, which ItemIsUnlocked does not notice
        /// because it only tests membership.
        /// </summary>
        public void AddToUnlocked(string groupId)
        {
            _data.unlocked.Add(groupId);
            Save();
        }


        // PICKED HARD CURRENCIES

        public int CountPickedHardCurrenciesForDoor(string itemID)
        {
            // Repeats are counted, so for ["gem", "gem", "coin"] and "gem" the result is 2. itemID
            // must not be null, since Equals is called on it.
            int contResult = 0;

            for (int i = 0; i < _data.pickedHardCurrenciesForDoors.Count; i++)
            {
                if (itemID.Equals(_data.pickedHardCurrenciesForDoors[i]))
                {
                    contResult++;
                }
            }

            return contResult;
        }

        public void AddToPickedHardCurrenciesForDoors(string itemID)
        {
            _data.pickedHardCurrenciesForDoors.Add(itemID);
            Save();
        }

        // DOORS

        public bool DoorIsUnlocked(string itemID)
        {
            return _data.unlockedDoorsInCorridor.Contains(itemID);
        }

        /// <summary>
        /// Duplicates are stored, so NumOfUnlockedDoors also counts repeated adds of the same door.
        /// </summary>
        public void AddToUnlockedDoors(string itemID)
        {
            _data.unlockedDoorsInCorridor.Add(itemID);
            Save();
        }

        public int NumOfUnlockedDoors()
        {
            return _data.unlockedDoorsInCorridor.Count;
        }

        //HUD BUTTONS

        public bool HudButtonIsUnlocked(string buttonName)
        {
            return _data.unlockedHUDButtons.Contains(buttonName);
        }

        public void AddToUnlockedHudButtons(string buttonName)
        {
            _data.unlockedHUDButtons.Add(buttonName);
            Save();
        }

        // FB BUTTON

        public bool FBShowedAtLevel(int level)
        {
            return _data.fbshowed.Contains(level);
        }

        /// <summary>
        /// Adding a level that is already recorded stores it again, and FBShowedAtLevel still
        /// answers true.
        /// </summary>
        public void AddLevelIndexWhereFBookShowed(int level)
        {
            _data.fbshowed.Add(level);
            Save();
        }

        public bool IntroVideoIsDisplayed()
        {
            return _data.introVideoShowed;
        }

        public void SetIntroVideoIsShowed(bool state)
        {
            _data.introVideoShowed = state;
            Save();
        }

        // RATE US

        public bool RateUsShowedAtLevel(int level)
        {
            return _data.rateusshowed.Contains(level);
        }

        public void AddLevelIndexWhereRateUsShowed(int level)
        {
            _data.rateusshowed.Add(level);
            Save();
        }

        // TUTORIALS

        public bool IsTutorialSafeSpotShown()
        {
            return _data.tutorialSafeSpotShown;
        }

        /// <summary>
        /// The tutorial setters here only ever set their flag to true; none of them clears a flag.
        /// </summary>
        public void SetTutorialSafeSpotShown()
        {
            _data.tutorialSafeSpotShown = true;
            Save();
        }

        public bool IsTutorialFirstPowerupUpgradeShown()
        {
            return _data.tutorialFirstPowerupUpgradeShown;
        }

        public void SetTutorialFirstPowerupUpgradeShown()
        {
            _data.tutorialFirstPowerupUpgradeShown = true;
            Save();
        }

        public bool IsTutorialFirstOpenCharacterSelectionShown()
        {
            return _data.tutorialFirstOpenCharacterSelection;
        }

        public void SetTutorialFirstOpenCharacterSelectionShown()
        {
            _data.tutorialFirstOpenCharacterSelection = true;
            Save();
        }

        public bool IsTutorialGoToCorridorShown()
        {
            return _data.tutorialGoToCorridorShown;
        }

        public void SetTutorialGoToCorridorShown()
        {
            _data.tutorialGoToCorridorShown = true;
            Save();
        }

        public bool IsTutorialCheckNextDoorInCorridorShown()
        {
            return _data.tutorialCheckNextDoorInCorridorShown;
        }

        public void SetTutorialCheckNextDoorInCorridorShown()
        {
            _data.tutorialCheckNextDoorInCorridorShown = true;
            Save();
        }

        public bool IsTutorialClickOnFirstDoorInCorridorShown()
        {
            return _data.tutorialClickOnFirstDoorInCorridorShown;
        }

        public void SetTutorialClickOnFirstDoorInCorridorShown()
        {
            _data.tutorialClickOnFirstDoorInCorridorShown = true;
            Save();
        }        

        public bool IsTutorialFirstEventShown()
        {
            return _data.tutorialFirstEventShown;
        }

        public void SetTutorialFirstEventShown()
        {
            _data.tutorialFirstEventShown = true;
            Save();
        }

        /// <summary>
        /// Compares against the "EnergyEnabledAfterLevel" parameter, with 5 passed as the fallback.
        /// If the value is 5, indices 0 to 4 return false and 5 onward return true, so the
        /// threshold level itself already has energy.
        /// </summary>
        public bool isEnergySystemEnabled(int levelIndex)
        {
            return levelIndex >= generalParameters.GetInt("EnergyEnabledAfterLevel", 5);
        }

        // EDGARS VIDEO
        public void setDayEdgarVideoWatched(int dayOfYear)
        {
            // Only the day-of-year number is stored, so isEdgarVideoUsedToday is a plain equality
            // test against whatever day number the caller passes.
            _data.dayOfYearLastVideoEdgar = dayOfYear;
            Save();
        }

        public bool isEdgarVideoUsedToday(int dayOfYear)
        {
            return _data.dayOfYearLastVideoEdgar == dayOfYear;
        }

        /// <summary>
        /// Each level ID is stored once, and Save runs only when the ID is new, so repeat calls
        /// write nothing.
        /// </summary>
        public void UseFreeReviveOnLevel(string levelID)
        {
            if (!_data.freeRevivesUsedInLevels.Contains(levelID))
            {
                _data.freeRevivesUsedInLevels.Add(levelID);
                Save();
            }
        }

        public bool IsFreeReviveUsedInLevel(string levelID)
        {
            return _data.freeRevivesUsedInLevels.Contains(levelID);
        }

        public bool IsGateUnlockedWithCurrency(int index)
        {
            // A linear scan that gives the same result as calling Contains on the index list.
            foreach (int i in _data.gatesUnlockedWithCurrency)
            {
                if (i == index)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetGateUnlockedWithCurrency(int index)
        {
            _data.gatesUnlockedWithCurrency.Add(index);
            Save();
        }

        // MYSTERY BOX
        public void SetMysteryBoxTutorial()
        {
            _data.tutorialMysteryBoxShown = true;
            Save();
        }

        public bool IsMysteryBoxTutorialShown()
        {
            return _data.tutorialMysteryBoxShown;
        }

        public bool IsSelectHeroPopupShown()
        {
            return _data.selectHeroPopupShown;
        }

        public void SetSelectHeroPopupShown()
        {
            _data.selectHeroPopupShown = true;
            Save();
        }

        public void SetLifesOnMapTutorial()
        {
            _data.tutorialLifesOnMapShown = true;
            Save();
        }

        public bool IsLifesOnMapTutorialShown()
        {
            return _data.tutorialLifesOnMapShown;
        }

        public int GetLastLevelIndexWithFinishedPinAnim()
        {
            // Delegates to EnumerableExtensions.Max over every level recorded by
            // AddLevelWithFinishedPinAnimation.
            return EnumerableExtensions.Max(_data.levelsWithFinishedPinAnimation);
        }

        public bool IsFinishedPinAnimation(int level) {
            return _data.levelsWithFinishedPinAnimation.Contains(level);
        }

        public void AddLevelWithFinishedPinAnimation(int level)
        {
            _data.levelsWithFinishedPinAnimation.Add(level);
            Save();
        }

        /// <summary>
        /// Counts the levels in the "Default" map config that have at least one star, rather than
        /// finding a position. With star values [3, 0, 2] it returns 2, because a starless level
        /// anywhere in the list is simply not counted.
        /// </summary>
        public int IndexOfLastLevelFinish()
        {
            int levelIndexLast = 0;
            List<string> levelNames = mapConfigModel.GetMapConfigById("Default").levelNames;

            for (int i = 0, count = levelNames.Count; i < count; i++)
            {
                if (0 < levelStateModel.GetLevelProgress(levelNames[i], Game.LevelProgress.LEVEL_STARS).value)
                {
                    levelIndexLast++;
                }
            }

            return levelIndexLast;
        }

        public void SetLasIndexLevelPositionOfPin(int index)
        {
            // The stored pin index only moves forward. With 4 stored, a call with 3 or 4 changes
            // and saves nothing, while 6 is stored and saved. A fresh state starts at 0, so the
            // first positive index is accepted.
            if(GetPositionOfPinLevelIndex() < index)
            {
                _data.LevelIndexPositionOfPin = index;
                Save();
            }
        }

        public int GetPositionOfPinLevelIndex()
        {
            // Raw stored value, which stays 0 until SetLasIndexLevelPositionOfPin accepts a larger
            // index.
            return _data.LevelIndexPositionOfPin;
        }
    }
}
