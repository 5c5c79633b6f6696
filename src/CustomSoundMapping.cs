/// <summary>
/// The names of the sound clips the scripts play, as the SoundManager looks them up.
/// </summary>
public static class CustomSoundMapping
{
    public static class Map
    {
        public const string AlienBeam = "AlienBeam";
        public const string BabyCry = "BabyCry";
        public const string BabyCrySignal = "BabyCrySignal";
        public const string BirdsSound = "BirdsSound";
        public const string CarAlarm = "CarAlarm";
        public const string CoinCounterLoop = "CoinCounterLoop";
        public const string CoinPops = "CoinPops";
        public const string CorridorMusic = "CorridorMusic";
        public const string FreezeTime = "FreezeTime";
        public const string GameMusic = "GameMusic";
        public const string GarfieldEats = "GarfieldEats";
        public const string GarfieldWalkingLoop = "GarfieldWalkingLoop";
        public const string GiftOpen = "GiftOpen";
        public const string GiftShakeLoop = "GiftShakeLoop";
        public const string HeroCuttingHair = "HeroCuttingHair";
        public const string HeroCuttingHairEnd = "HeroCuttingHairEnd";
        public const string HeroUseBroom = "HeroUseBroom";
        public const string LevelBusted = "LevelBusted";
        public const string LevelTimerWarning = "LevelTimerWarning";
        public const string LevelWinSmall = "LevelWinSmall";
        public const string MenuClose = "MenuClose";
        public const string MenuTap = "MenuTap";
        public const string MusicMenu = "MusicMenu";
        public const string MusicPowerupGhost = "MusicPowerupGhost";
        public const string MusicPowerupLasagna = "MusicPowerupLasagna";
        public const string MusicPowerupOdie = "MusicPowerupOdie";
        public const string MusicPowerupPookie = "MusicPowerupPookie";
        public const string MusicPowerupTom = "MusicPowerupTom";
        public const string MusicStartScreen = "MusicStartScreen";
        public const string NermalCatch = "NermalCatch";
        public const string NermalEnter = "NermalEnter";
        public const string ObjectiveAppear = "ObjectiveAppear";
        public const string ObjectiveClose = "ObjectiveClose";
        public const string PatronAngerStart = "PatronAngerStart";
        public const string PatronBlockDeny = "PatronBlockDeny";
        public const string PatronBlocking = "PatronBlocking";
        public const string PatronLeaveStopped = "PatronLeaveStopped";
        public const string PowerupSpawn = "PowerupSpawn";
        public const string PowerupSupercat = "PowerupSupercat";
        public const string PowerupTaken = "PowerupTaken";
        public const string Revive = "Revive";
        public const string ScissorsLoadingSound = "ScissorsLoadingSound";
        public const string Star1 = "Star1";
        public const string Star2 = "Star2";
        public const string Star3 = "Star3";
        public const string StarFeedBar1 = "StarFeedBar1";
        public const string StarFeedBar2 = "StarFeedBar2";
        public const string StarFeedBar3 = "StarFeedBar3";
        public const string SubwayFirstTime = "SubwayFirstTime";
        public const string SubwayTransition = "SubwayTransition";
        public const string TapLevelOnMap = "TapLevelOnMap";
        public const string TaxiSound = "TaxiSound";
        public const string TomAppear = "TomAppear";
        public const string TomLeave = "TomLeave";
        public const string WatcherBeamSpread = "WatcherBeamSpread";
        public const string WatcherSignal = "WatcherSignal";
        public const string WizardVanish = "WizardVanish";
    }
}
