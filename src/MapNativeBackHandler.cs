/*
 * Handles the back button on the map and other non-level screens while registered with the
 * back-button service; from the "Map" scene it returns to the corridor, and elsewhere it opens the
 * quit modal.
 */
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapNativeBackHandler : GameView, IBackButtonListener
{
    [Inject]
    public IBackButtonService backButtonService { get; set; }

    [Inject]
    public QuitAppModalOpen quitAppModalOpen { get; set; }

    [Inject]
    public QuitAppModalStarted quitAppModalStarted { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    /// <summary>
    /// Set after the first corridor load; from then on, presses are returned unhandled.
    /// </summary>
    private bool _isUsed = false;

    void Start()
    {
        base.Start();
        backButtonService.AddListener(this);
    }

    void OnDestroy()
    {
        base.OnDestroy();
        backButtonService.RemoveListener(this);
    }

    public void SubscribeToBackButtonEvent()
    {
        
    }

    public void UnSubscribeFromBackButtonEvent()
    {

        
    }

    /// <summary>
    /// Returns false, leaving the press to other listeners, while a modal is showing or once a
    /// corridor load has been triggered.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        if (_isUsed) return false;

        if (!modalityManager.IsModalPresent)
        {
            if (SceneManager.GetActiveScene().name == "Map")
            {
                LevelLoader.LoadCorridor();
                _isUsed = true;
            }
            else
            {
                quitAppModalOpen.Dispatch();
            }
            
            return true;
        }
        
        return false;
    }
}
