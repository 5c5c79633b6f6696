using RSG;

/// <summary>
/// Starts the game's own services; KickOff initializes it once.
/// </summary>
public interface IGameManager
{
    bool IsInitialized { get; set; }
    IPromise Initialize();
}
