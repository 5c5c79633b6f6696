/*
 * Gives each sound the scripts play a shared, named list of clip names, held as static fields of
 * the nested Map class. Each of the 58 lists here holds exactly one name, spelled the same as its
 * field, so the field name is only the C# handle and the string is what reaches the sound code:
 * renaming a field changes no clip, while editing a string does.
 */
using System.Collections.Generic;

/// <summary>
/// The sound clips the scripts play, by sound: each names the clips the SoundManager picks one of.
/// </summary>
public static class CustomSoundMapping
{
    /// <summary>
    /// Map is static and nested, so callers write CustomSoundMapping.Map.GameMusic and no instance
    /// exists; its fields are initialized together the first time any of them is read, and they are
    /// kept in ordinal alphabetical order, which a new entry should follow.
    /// </summary>
    public static class Map
    {
        /// <summary>
        /// readonly fixes only which list a field refers to, not the list's contents: every caller
        /// gets the same instance, so an Add or Clear made through one caller is seen by all later
        /// ones until the process ends.
        /// </summary>
        public static readonly List<string> AlienBeam = new List<string> { "AlienBeam" };
        public static readonly List<string> BabyCry = new List<string> { "BabyCry" };
        public static readonly List<string> BabyCrySignal = new List<string> { "BabyCrySignal" };
        public static readonly List<string> BirdsSound = new List<string> { "BirdsSound" };
        public static readonly List<string> CarAlarm = new List<string> { "CarAlarm" };
        public static readonly List<string> CoinCounterLoop = new List<string> { "CoinCounterLoop" };
        public static readonly List<string> CoinPops = new List<string> { "CoinPops" };
        public static readonly List<string> CorridorMusic = new List<string> { "CorridorMusic" };
        public static readonly List<string> FreezeTime = new List<string> { "FreezeTime" };
        public static readonly List<string> GameMusic = new List<string> { "GameMusic" };
        public static readonly List<string> GarfieldEats = new List<string> { "GarfieldEats" };
        public static readonly List<string> GarfieldWalkingLoop = new List<string> { "GarfieldWalkingLoop" };
        public static readonly List<string> GiftOpen = new List<string> { "GiftOpen" };
        public static readonly List<string> GiftShakeLoop = new List<string> { "GiftShakeLoop" };
        /// <summary>
        /// HeroCuttingHair and HeroCuttingHairEnd are separate entries, so the second name is not a
        /// later step of the first list but a sound of its own that a caller asks for by that
        /// field.
        /// </summary>
        public static readonly List<string> HeroCuttingHair = new List<string> { "HeroCuttingHair" };
        public static readonly List<string> HeroCuttingHairEnd = new List<string> { "HeroCuttingHairEnd" };
        public static readonly List<string> HeroUseBroom = new List<string> { "HeroUseBroom" };
        public static readonly List<string> LevelBusted = new List<string> { "LevelBusted" };
        public static readonly List<string> LevelTimerWarning = new List<string> { "LevelTimerWarning" };
        public static readonly List<string> LevelWinSmall = new List<string> { "LevelWinSmall" };
        public static readonly List<string> MapStarsAnimation = new List<string> { "MapStarsAnimation" };
        public static readonly List<string> MenuClose = new List<string> { "MenuClose" };
        public static readonly List<string> MenuTap = new List<string> { "MenuTap" };
        public static readonly List<string> MusicMenu = new List<string> { "MusicMenu" };
        /// <summary>
        /// The five MusicPowerup lists differ only by their suffix (Ghost, Lasagna, Odie, Pookie,
        /// Tom), which is also the end of each clip name; a sixth would need both a new field and a
        /// clip of the matching name.
        /// </summary>
        public static readonly List<string> MusicPowerupGhost = new List<string> { "MusicPowerupGhost" };
        public static readonly List<string> MusicPowerupLasagna = new List<string> { "MusicPowerupLasagna" };
        public static readonly List<string> MusicPowerupOdie = new List<string> { "MusicPowerupOdie" };
        public static readonly List<string> MusicPowerupPookie = new List<string> { "MusicPowerupPookie" };
        public static readonly List<string> MusicPowerupTom = new List<string> { "MusicPowerupTom" };
        public static readonly List<string> MusicStartScreen = new List<string> { "MusicStartScreen" };
        public static readonly List<string> NermalCatch = new List<string> { "NermalCatch" };
        public static readonly List<string> NermalEnter = new List<string> { "NermalEnter" };
        public static readonly List<string> ObjectiveAppear = new List<string> { "ObjectiveAppear" };
        public static readonly List<string> ObjectiveClose = new List<string> { "ObjectiveClose" };
        public static readonly List<string> PatronAngerStart = new List<string> { "PatronAngerStart" };
        public static readonly List<string> PatronBlockDeny = new List<string> { "PatronBlockDeny" };
        public static readonly List<string> PatronBlocking = new List<string> { "PatronBlocking" };
        public static readonly List<string> PatronLeaveStopped = new List<string> { "PatronLeaveStopped" };
        public static readonly List<string> PowerupSpawn = new List<string> { "PowerupSpawn" };
        public static readonly List<string> PowerupSupercat = new List<string> { "PowerupSupercat" };
        public static readonly List<string> PowerupTaken = new List<string> { "PowerupTaken" };
        public static readonly List<string> Revive = new List<string> { "Revive" };
        public static readonly List<string> ScissorsLoadingSound = new List<string> { "ScissorsLoadingSound" };
        /// <summary>
        /// Star1 to Star3 and StarFeedBar1 to StarFeedBar3 are separate fields, not one list per
        /// series, so a caller picks by number itself: for two stars it names Star2; putting all
        /// three names into one list would leave the choice to whatever picks among a list's names.
        /// </summary>
        public static readonly List<string> Star1 = new List<string> { "Star1" };
        public static readonly List<string> Star2 = new List<string> { "Star2" };
        public static readonly List<string> Star3 = new List<string> { "Star3" };
        public static readonly List<string> StarFeedBar1 = new List<string> { "StarFeedBar1" };
        public static readonly List<string> StarFeedBar2 = new List<string> { "StarFeedBar2" };
        public static readonly List<string> StarFeedBar3 = new List<string> { "StarFeedBar3" };
        public static readonly List<string> SubwayFirstTime = new List<string> { "SubwayFirstTime" };
        public static readonly List<string> SubwayTransition = new List<string> { "SubwayTransition" };
        public static readonly List<string> TapLevelOnMap = new List<string> { "TapLevelOnMap" };
        public static readonly List<string> TaxiSound = new List<string> { "TaxiSound" };
        public static readonly List<string> TomAppear = new List<string> { "TomAppear" };
        public static readonly List<string> TomLeave = new List<string> { "TomLeave" };
        public static readonly List<string> WatcherBeamSpread = new List<string> { "WatcherBeamSpread" };
        public static readonly List<string> WatcherSignal = new List<string> { "WatcherSignal" };
        public static readonly List<string> WizardVanish = new List<string> { "WizardVanish" };
    }
}
