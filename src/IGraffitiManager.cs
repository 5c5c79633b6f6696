using System;
using RSG;

/// <summary>
/// Loads the graffiti and sprays them on patrons.
/// </summary>
public interface IGraffitiManager
{
    IPromise Initialize();
    void SpawnGraffiti(GraffityPosition targetPosition, string graffitiName = "", Action onLastLevel = null, int difficulty = -1);
}
