/*
 * Initialization logs the injected config's flag, marks the manager initialized and returns a
 * promise that is already resolved.
 */
using UnityEngine;
using RSG;
using TabTale;

public class GameManager : IGameManager
{
    [Inject] public GameConfig GameConfig { get; set; }
    public bool IsInitialized { get; set; }

    public IPromise Initialize()
    {
        Debug.Log("GameConfig: " + GameConfig.Test);

        IsInitialized = true;
        Promise result = new Promise();
        result.Resolve();
        return result;
    }
}
