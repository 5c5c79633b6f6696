/// <summary>
/// Defines thirty graffiti string constants. Each value is the constant's name in mixed case,
/// ending in an underscore and a two-digit number. The constants hold only names, with no lookup or
/// validation around them.
/// </summary>
public class GraffitiID {
    /// <summary>
    /// The suffixes 01 through 30 each appear exactly once, but the entries are sorted by name and
    /// not by number: ALIENWGUNS_23 comes first and GEMLEGS_01 sits in the middle.
    /// </summary>
    public const string ALIENWGUNS_23 = "AlienWguns_23";
    public const string ARTTEXT_04 = "ArtText_04";
    public const string BASKETBALLOCTOPUS_20 = "BasketballOctopus_20";
    public const string BROOKLYNPIZZA_03 = "BrooklynPizza_03";
    public const string CANNABISPANDA_18 = "CannabisPanda_18";
    public const string CATQUEEN_12 = "CatQueen_12";
    public const string CLOUDRAINBOW_13 = "CloudRainbow_13";
    public const string COOLGHOST_30 = "CoolGhost_30";
    public const string CRAZYFISH_21 = "CrazyFish_21";
    public const string CRAZYICECREAM_10 = "CrazyIcecream_10";
    public const string DARKCLOUD_29 = "DarkCloud_29";
    public const string DEADGEM_28 = "DeadGem_28";
    public const string FROGSFROMBRONX_24 = "FrogsFromBronx_24";
    public const string GAMEON_17 = "GameOn_17";
    public const string GEMLEGS_01 = "GemLegs_01";
    public const string GREENBOOMBOXER_11 = "GreenBoomboxer_11";
    public const string HARLEMSHAKER_08 = "HarlemShaker_08";
    public const string HIPSTERWSPINNER_15 = "HipsterWspinner_15";
    public const string JOLLYROGER_19 = "JollyRoger_19";
    public const string LIBERTYSTATUE_16 = "LibertyStatue_16";
    public const string MADHATTAN_26 = "Madhattan_26";
    public const string QUEENSDREAM_27 = "QueensDream_27";
    public const string SHARK_22 = "Shark_22";
    public const string SKATERPIZZA_07 = "SkaterPizza_07";
    public const string SKELETONHEADPHONES_09 = "SkeletonHeadphones_09";
    public const string SPRAYCAN1EYE_14 = "SprayCan1eye_14";
    public const string SPRAYINGFROG_25 = "SprayingFrog_25";
    public const string SPRAYTEXT_05 = "SprayText_05";
    public const string SQUAREBUNNY_02 = "SquareBunny_02";
    public const string TOMTEXT_06 = "TomText_06";
}
