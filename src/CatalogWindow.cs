/*
 * Runs the catalog window: on open it blocks clicks, reports analytics and signals the opening,
 * then builds one item per visible phase config the first time and only refreshes those items on
 * later openings. While focused it takes input away from the corridor scene by disabling the
 * CorridorController on the main camera, and gives it back when unfocused or closed. Closing plays
 * a sound, hides the window by name and dispatches the close signals. The camera found in
 * OnFocused is the state shared by the focus and close paths.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.injector.api;
using RSG;

public class CatalogWindow : BaseWindow
{
    public Button CloseButton;

    private WindowBackgroundController _backgroundController;

    private List<CatalogItemController> _catalogItems = new List<CatalogItemController>();

    public GameObject CatalogItemContentRoot;

    /// <summary>
    /// Set by GenerateList; once true, OnInit refreshes the existing items instead of instantiating
    /// new ones.
    /// </summary>
    public bool _isInitialized;

    /// <summary>
    /// Main camera cached in OnFocused, kept only when it carries a CorridorController; null means
    /// there is no corridor input to restore.
    /// </summary>
    private Camera _mainCamera;

    [Inject]
    public SoundManager SoundManager { get; set; }

    [Inject]
    public PhaseConfigModel PhaseConfigModel { get; set; }

    [Inject]
    public OnEmptyCatalogModalClose OnEmptyModalClose { get; set; }

    [Inject]
    public RefreshHudButtons RefreshHudButtons { get; set; }

    [Inject]
    public CatalogClosedSignal catalogClosedSignal { get; set; }
    [Inject]
    public CatalogOpenedSignal catalogOpenedSignal { get; set; }

    [Inject]
    public GameStorage GameStorage { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics {get; set;}

    public override void OnInit()
    {
        Gui.ActivateClickPrevention();
        base.OnInit();
        analytics.YearbookEnteredEvent("Catalog");
        catalogOpenedSignal.Dispatch();
        // Looked up once, including inactive children; it may stay null, which every use checks.
        if (_backgroundController == null)
        {
            _backgroundController = GetComponentInChildren<WindowBackgroundController>(true);
        }
        if (!_isInitialized)
        {
            GenerateList();
        }
        else
        {
            RefreshList();
        }
    }

    public override void OnFocused()
    {
        base.OnFocused();
        // Takes the first camera tagged MainCamera; Camera.allCameras lists enabled cameras only.
        _mainCamera = (from c in Camera.allCameras
                       where c.gameObject.tag == "MainCamera"
                       select c).FirstOrDefault();
        if (_mainCamera != null)
        {
            CorridorController corridorController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (corridorController != null)
            {
                _mainCamera.enabled = true;
                corridorController.DisableInput();
            }
            else
            {
                // Dropping the reference makes OnUnfocused and OnBackButton skip the input
                // restore.
                _mainCamera = null;
            }
        }
        if (_backgroundController != null)
        {
            _backgroundController.Activate();
        }
    }

    public override void OnUnfocused()
    {
        base.OnUnfocused();
        if (_backgroundController != null)
        {
            _backgroundController.Deactivate();
        }
        if (_mainCamera != null)
        {
            CorridorController corridorController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (corridorController != null)
            {
                _mainCamera.enabled = true;
                corridorController.EnableInput();
            }
        }
        OnEmptyModalClose.Dispatch();
    }

    private void GenerateList()
    {
        List<PhaseConfigData> allPhaseConfigs = PhaseConfigModel.GetAllPhaseConfigs();
        SortedDictionary<string, PhaseConfigData> sortedDictionary = new SortedDictionary<string, PhaseConfigData>();
        foreach (PhaseConfigData item in allPhaseConfigs)
        {
            // Keeps the first config for each id and skips hidden ones; the SortedDictionary also
            // orders the survivors by id.
            if (!sortedDictionary.ContainsKey(item.id) && item.visible)
            {
                sortedDictionary.Add(item.id, item);
            }
        }
        List<PhaseConfigData> sortedConfigs = sortedDictionary.Values.ToList();
        // Reorders by unlockAfterLevel parsed as an integer, so "9" comes before "10" where a
        // string comparison would put "10" first; a non-numeric value makes int.Parse throw.
        sortedConfigs.Sort((PhaseConfigData x, PhaseConfigData y) => (int.Parse(x.unlockAfterLevel) < int.Parse(y.unlockAfterLevel)) ? (-1) : ((int.Parse(x.unlockAfterLevel) > int.Parse(y.unlockAfterLevel)) ? 1 : 0));
        for (int i = 0; i < sortedConfigs.Count; i++)
        {
            Debug.Log(sortedConfigs[i].id);
            // Each item is a fresh copy of the UI_Item_Catalog prefab from GameStorage, parented
            // under the content root with its scale reset to one.
            GameObject itemObject = Object.Instantiate(GameStorage.Get("UI_Item_Catalog"));
            itemObject.transform.parent = CatalogItemContentRoot.transform;
            itemObject.transform.localScale = Vector3.one;
            CatalogItemController itemController = itemObject.GetComponent<CatalogItemController>();
            itemController.Initialize(sortedConfigs[i]);
            _catalogItems.Add(itemController);
        }
        _isInitialized = true;
    }

    private void RefreshList()
    {
        for (int i = 0; i < _catalogItems.Count; i++)
        {
            _catalogItems[i].Refresh();
        }
    }

    public void OnClickHandlerClose()
    {
        // Lifts the click blocker raised in OnInit before running the shared close path.
        Gui.DactivateClickPrevention();
        OnBackButton();
    }

	public void OnBackButton()
    {
        if (_mainCamera != null)
        {
            CorridorController corridorController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (corridorController != null)
            {
                _mainCamera.enabled = true;
                corridorController.EnableInput();
            }
        }
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        if (_backgroundController != null)
        {
            _backgroundController.Deactivate();
        }
        // Hiding runs asynchronously; the signals below are dispatched without waiting for it to
        // finish.
        Gui.HideWindow("Catalog").Then(() => Debug.Log("Cataog Hidden"));
        OnEmptyModalClose.Dispatch();
        RefreshHudButtons.Dispatch();
        catalogClosedSignal.Dispatch();
    }
}
