/*
 * Modal that closes on the OnEmptyAgeGateModalClose signal or on the back button. Both paths go
 * through OnClose, which dispatches FakeEmptyAgeGateModalClosedSignal before closing the
 * AppModalView on the same object.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class EmptyAgeGatePopup : TabTale.BaseModalView, IBackButtonListener
{
    [Inject]
    public OnEmptyAgeGateModalClose OnEmptyAgeGateModalClose { get; set;}

    [Inject]
    public FakeEmptyAgeGateModalClosedSignal FakeEmptyAgeGateModalClosedSignal { get; set; }
    
    protected override void Awake()
    {
        base.Awake();
        // Subscribed in Awake and dropped in OnDestroy, so the listener lasts as long as the
        // object, not only while it is enabled.
        OnEmptyAgeGateModalClose.AddListener(OnClose);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnEmptyAgeGateModalClose.RemoveListener(OnClose);

    }

    public override bool HandleBackButtonPress()
    {
        OnClose();
        return true;
    }

    private void OnClose()
    {
        FakeEmptyAgeGateModalClosedSignal.Dispatch();
        gameObject.GetComponent<AppModalView>().Close();
    }
}
