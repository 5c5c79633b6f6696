/*
 * Declares the GUI manager's contract: each show and hide call returns an RSG promise, so callers
 * chain on its completion, and two settable callbacks report when the current window or popup
 * changes.
 */
using System;
using RSG;

/// <summary>
/// Shows and hides the GUI prefab's windows, popups, notifications and overlay.
/// </summary>
public interface IGUIManager
{
    Action<BaseWindow> OnCurrentWindowChange { get; set; }
    Action<BaseWindow> OnCurrentPopupChange { get; set; }
    BaseWindow CurrentPopup { get; set; }
    PromiseTimer Timer { get; set; }

    IPromise Initialize();
    /// <summary>
    /// Looks up a window by the Id string that every BaseWindow carries.
    /// </summary>
    BaseWindow GetWindowController(string windowId);
    IPromise ShowPopup(string windowName);
    IPromise HidePopup(string windowName);
    IPromise ShowWindow(string windowName);
    IPromise HideWindow(string windowName);
    IPromise ShowOverlay(string overlayMessage);
    IPromise HideOverlay();
    IPromise ShowNotification(string overlayMessage);
    IPromise HideNotification();
    IPromise ShowBoosterNotification(string overlayMessage);
    IPromise HideBoosterNotification();
    IPromise ActivateClickPrevention();
    IPromise DactivateClickPrevention();
    IPromise ChangeTab(string tabId);
    bool IsUpgradeAvailableForPurchase();
}
