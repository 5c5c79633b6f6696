/*
 * Shows a rate-us popup on configured levels. While the component is enabled it listens to the
 * rate-us panel signal, which carries a level number, and OnEnable reloads five spawn-point levels
 * from config. When the signal fires and the NeverShow pref is 0, the level is stored in a static
 * field that GetRateUsLevelIndex returns. Each spawn point equal to that level triggers
 * ShowRateUs, which logs an impression event, queues a masked popup and dispatches the
 * modal-started signal.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class RateUsManager : GameView
{
    /// <summary>
    /// Set on every signal while NeverShow is 0, including levels that match no spawn point.
    /// </summary>
    static int indexOfLevelRateUsShowed;

    private int spawnPoint_1;
    private int spawnPoint_2;
    private int spawnPoint_3;
    private int spawnPoint_4;
    private int spawnPoint_5;

    [Inject]
    public IRateUsService rateUsService { get; set; }

    [Inject]
    public ShowRateUsPanel showRateUsPanel { get; set; }

    [Inject]
    public RateUsStateModel rateUsState { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public RateUsModalStarted rateUsModalStarted { get; set; }

    [Inject]
    public FirstWinInLevelSignal winLevelSignal { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

    [Inject]
    public DeltaDNAEventsService analytic { get; set; }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        showRateUsPanel.RemoveListener(OpenRateUsPanel);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        GetSponPointsOfRateUs();

        showRateUsPanel.AddListener(OpenRateUsPanel);
    }

    public static int GetRateUsLevelIndex
    {
        get { return indexOfLevelRateUsShowed; }
    }

    void GetSponPointsOfRateUs()
    {
        spawnPoint_1 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_1", 0);
        spawnPoint_2 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_2", 0);
        spawnPoint_3 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_3", 0);
        spawnPoint_4 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_4", 0);
        spawnPoint_5 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_5", 0);
    }

    void OpenRateUsPanel(int value)
    {
        // GetInt defaults to 0, so the popup stays allowed until something stores a nonzero
        // NeverShow.
        int neverShow = PlayerPrefs.GetInt("NeverShow", 0);
        if (neverShow == 0)
        {
            indexOfLevelRateUsShowed = value;

            // The checks are independent, so the popup is queued once per matching point. With
            // points 3, 3, 7, 0, 0 and level 3 it is queued twice, and since unset points read as
            // 0, a level of 0 matches every unset point.
            if (value == spawnPoint_1)
                ShowRateUs();
            if (value == spawnPoint_2)
                ShowRateUs();
            if (value == spawnPoint_3)
                ShowRateUs();
            if (value == spawnPoint_4)
                ShowRateUs();
            if (value == spawnPoint_5)
                ShowRateUs();
        }
    }

    void ShowRateUs()
    {
        analytic.RateGameImpressionEvent();

        //Show RateUs
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RateUsPopUp", IModalMaskType.Masked));
        rateUsModalStarted.Dispatch();
    }
}
