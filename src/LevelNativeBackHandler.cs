/*
 * Handles the device back button during a level; it listens to the back-button service from Start
 * until OnDestroy and opens either the quit-app modal or the pause modal.
 */
using TabTale;
using UnityEngine;

public class LevelNativeBackHandler : GameView, IBackButtonListener
{
    [Inject]
    public IBackButtonService backButtonService { get; set; }

    [Inject] public PausePanelModalOpen pausePanelModalOpen { get; set; }

    [Inject] public QuitAppModalOpen quitAppModalOpen { get; set; }

    [Inject] public MapStateModel mapStateModel { get; set; }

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
    /// Opens the quit modal only on level "1" while the last finished level index is below 1;
    /// otherwise it opens the pause modal. Both paths return true, so the press is always consumed
    /// here.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        if (Game.game.level.id == "1" && mapStateModel.IndexOfLastLevelFinish() < 1)
        {
            quitAppModalOpen.Dispatch();
        }
        else
        {
            pausePanelModalOpen.Dispatch();
        }
        return true;
    }
}
