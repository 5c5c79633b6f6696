/// <summary>
/// The kinds of objective the level HUD tracks, one ObjectiveController each.
/// </summary>
public enum ObjectiveType
{
    Timer,
    Anger,
    NoAnger,
    FullHair,
    KeepCutting,
    StopThem
}
