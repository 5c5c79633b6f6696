/*
 * Listens for the prompt-panel signal only while the component is enabled, and reloads five
 * configured level numbers each time it is enabled. ShowPrompt opens a non-masked prompt popup
 * through the modality manager and dispatches the modal-started signal. It does so only when the
 * social-network flag in PlayerPrefs is 1 and the Facebook check reports no verified login;
 * otherwise it dispatches the animation-out-finished signal at once. The static level index is
 * readable from anywhere through GetPromptLevelIndex.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class PromptManager : GameView
{
    /// <summary>
    /// Level numbers read from config in OnEnable; a missing key yields 0.
    /// </summary>
    private int spawnPoint_1;
    private int spawnPoint_2;
    private int spawnPoint_3;
    private int spawnPoint_4;
    private int spawnPoint_5;

    /// <summary>
    /// Static, so one value is shared by every PromptManager and can be read without an instance
    /// through GetPromptLevelIndex.
    /// </summary>
    static int indexOfLevelFBShowed;

    [Inject]
    public ShowPromptPanel showPromptPanel { get; set; }

    [Inject]
    public SocialStateModel socialStateModel { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public PromptModalStarted promptModalStarted { get; set; }

    [Inject]
    public ISocialNetworkService facebookService { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

    [Inject]
    public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }


    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Pairs with the AddListener in OnEnable, so the handler stays attached only while the
        // view is enabled.
        showPromptPanel.RemoveListener(OpenPromptPanel);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Config is reread on every enable, before the listener is attached, so the handler always
        // sees values loaded in the current enable cycle.
        GetSponPoints();
        showPromptPanel.AddListener(OpenPromptPanel);
    }

    public static int GetPromptLevelIndex
    {
        get { return indexOfLevelFBShowed; }
    }

    void GetSponPoints()
    {
        spawnPoint_1 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_1", 0);
        spawnPoint_2 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_2", 0);
        spawnPoint_3 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_3", 0);
        spawnPoint_4 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_4", 0);
        spawnPoint_5 = generalParametersConfigModel.GetInt("FBPanelSpawnPoint_5", 0);
    }

    void OpenPromptPanel(int value)
    {
    }

    void ShowPrompt()
    {
        // Both conditions must hold; PlayerPrefs.GetInt returns 0 for a missing key, so an unset
        // flag takes the else branch.
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1 && !generalServices.FacebookIsLoggedInAndVerified())
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked));
            promptModalStarted.Dispatch(true, false);
        }
        else
        {
            // Listeners get an event on this path too, even though no popup was queued.
            promptAnimationOutFinished.Dispatch();
        }
    }
}
