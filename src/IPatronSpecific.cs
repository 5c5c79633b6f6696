/// <summary>
/// The behaviour one kind of patron adds to the common patron: when it can be fed, how it arrives,
/// and what it does as the level goes on.
/// </summary>
public interface IPatronSpecific
{
    void Update();
    bool OverrideArrival();
    bool CanFeed();
    void FeedingUpdate();
    void EndFeeding(bool feedCycleFinished);
    void OnGameplayStarted();
    void OnLevelEnded();
    void OnReviveSuccess();
    bool allowedChangingFullPoints();
}
