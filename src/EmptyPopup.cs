/*
 * Modal that closes through OnClose, which dispatches FakeEmptyModalClosedSignal and then closes
 * the AppModalView on the same object. OnEmptyModalClose triggers it from Awake until OnDestroy.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class EmptyPopup : TabTale.BaseModalView, IBackButtonListener
{
    [Inject]
    public OnEmptyModalClose OnEmptyModalClose { get; set; }

    [Inject]
    public IGUIManager GuiManager { get; set; }

    [Inject]
    public FakeEmptyModalClosedSignal FakeEmptyModalClosedSignal { get; set; }
    
    protected override void Awake()
    {
        base.Awake();
        OnEmptyModalClose.AddListener(OnClose);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnEmptyModalClose.RemoveListener(OnClose);

    }

    public override bool HandleBackButtonPress()
    {
        OnClose();
        // Only the back button also turns off click prevention and hides the Shop window; a
        // signal-driven close does neither.
        GuiManager.DactivateClickPrevention();
        GuiManager.HideWindow("Shop");
        return true;
    }

    private void OnClose()
    {
        FakeEmptyModalClosedSignal.Dispatch();
        gameObject.GetComponent<AppModalView>().Close();
    }
}
