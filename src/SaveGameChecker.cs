/*
 * Reacts to cloud model sync. On start it flags the shop for reload and, in four named scenes,
 * spawns a persistent progress overlay from Resources. On completion it requests a purchase
 * restore when online, destroys the overlay, and reloads the map or corridor scene unless the sync
 * timed out. Both handlers share dialogObject, so a start and its completion create and remove at
 * most one overlay. Init subscribes both handlers after injection.
 */
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveGameChecker
{
    /// <summary>
    /// The overlay created in OnSyncStart; null whenever none is shown.
    /// </summary>
    private GameObject dialogObject;

    [Inject]
    public ModelSyncStartSignal startModelSyncSignal { get; set; }

    [Inject]
    public ModelSyncCompletedSignal completeModalSyncSignal { get; set; }

    [Inject]
    public ModelSyncService modelSyncService { get; set; }

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public IBillingService billingService { get; set; }

    [PostConstruct]
    public void Init()
    {
        startModelSyncSignal.AddListener(OnSyncStart);
        completeModalSyncSignal.AddListener(OnSyncComplete);
    }

    void OnSyncStart()
    {
        Debug.LogWarning(">>>> Progress updater: UPDATE STARTED");

        // set crack the safe shop to need reloding after sync new data from cloud
        ModalPopupShop.reloadShop = true;

        // show update screen for sprcific scenes
        Scene currentScene = SceneManager.GetActiveScene();

        if (currentScene.name == "Map" || currentScene.name == "Game" || currentScene.name == "CorridorCT5" || currentScene.name == "MapUI")
        {
            // The null check stops repeated start signals from stacking overlays.
            if (dialogObject == null)
            {
                GameObject prefab = Resources.Load("UpdatingGameProgress") as GameObject;
                dialogObject = Object.Instantiate(prefab) as GameObject;
                dialogObject.SetActive(true);

                // Keeps the overlay alive across scene loads until OnSyncComplete destroys it.
                Object.DontDestroyOnLoad(dialogObject);
            }
        }
    }

    void OnSyncComplete()
    {
        DevDebug.LogDralara("+++ SaveGameChecker (UpdatingGameProgress prefab) OnSyncComplete RestorePurchase");
        if (networkCheck.HasInternetConnection())
        {
            DevDebug.LogDralara("+++ SaveGameChecker (UpdatingGameProgress prefab) OnSyncComplete if");
            // The listener removes itself in OnRestorePurchaseCompleted, so each online completion
            // adds one subscription that is paired with one restore request.
            billingService.purchasesRestoredSignal.AddListener(OnRestorePurchaseCompleted);
            billingService.RestorePurchases();
        }

        Debug.LogWarning(">>>> Progress updater: UPDATE COMPLETED");

        // show update screen for sprcific scenes
        Scene currentScene = SceneManager.GetActiveScene();

        Debug.LogWarning(">>>> Progress updater, scene: " + currentScene.name);

        if (dialogObject != null)
        {
            Object.Destroy(dialogObject);
            dialogObject = null;
        }

        // Map and Game reload the map, while CorridorCT5 and MapUI reload the corridor; the two
        // checks test disjoint scene names, so at most one load runs.
        if (currentScene.name == "Map" || currentScene.name == "Game")
        {
            if (!modelSyncService.IsTimeOut())
            {
                Debug.LogWarning(">>>> Progress updater: not time out, load map");

                LevelLoader.LoadMap();
            }
        }

        if (currentScene.name == "CorridorCT5" || currentScene.name == "MapUI")
        {
            if (!modelSyncService.IsTimeOut())
            {
                Debug.LogWarning(">>>> Progress updater (Corridor) : not time out, load map");

                LevelLoader.LoadCorridor();
            }
        }
    }

    private void OnRestorePurchaseCompleted(bool done)
    {
        DevDebug.LogDralara("+++ SaveGameChecker (UpdatingGameProgress prefab) OnRestorePurchaseCompleted done: " + done);
        // The flag is set whether done is true or false.
        PlayerPrefs.SetInt("PurchasesRestored", 1);
        billingService.purchasesRestoredSignal.RemoveListener(OnRestorePurchaseCompleted);
    }
}
