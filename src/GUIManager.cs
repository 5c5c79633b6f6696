/*
 * Loads the GUI prefab from Resources, indexes the active BaseWindow components under it by Id,
 * and then shows and hides those windows and popups through injected transitions. Each operation
 * returns an RSG promise. Initialize must run and finish before any other call, because it fills
 * the window map and finds the overlay, click-prevention and notification components. Full windows
 * and popups each have one current slot, and a swap hides the old one before showing the new one.
 * Separate show and hide flags make a repeated request during a transition resolve at once without
 * acting. Notifications and the overlay sit outside those slots, and notifications block input
 * through click prevention while they are shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using RSG;
using strange.extensions.signal.impl;
using UniRx;
using UnityEngine;
using strange.extensions.context.api;
using System.Linq;
using TabTale;
using UnityEngine.UI;

/// <summary>
/// String ids for the windows; the show, hide and lookup methods match them against each
/// BaseWindow's Id, so a constant is only useful if it equals the Id of a window under the prefab.
/// </summary>
public class WindowID
{
    public const string WINDOW_MENU = "Menu";
    public const string WINDOW_SHOP = "Shop";
    public const string WINDOW_NOTIFICATION = "Notification";
    public const string WINDOW_SETTINGS = "Settings";
    public const string WINDOW_LEVEL = "Level";
    public const string WINDOW_REVIVE = "Revive";
    public const string WINDOW_GAMEOVER = "GameOver";
    public const string WINDOW_LEVELCOMPLETED = "LevelCompleted";
    public const string WINDOW_PRELEVELBOOSTER = "PrelevelBooster";
    public const string WINDOW_DAILYREWARD = "DailyReward";
    public const string WINDOW_RATEUS = "RateUs";
    public const string WINDOW_UNLOCKMAP = "UnlockMap";
    public const string WINDOW_CHARACTERS = "Characters";
    public const string WINDOW_CATALOG = "Catalog";
    public const string WINDOW_GAMECHARACTERS = "GameCharacters";
    public const string WINDOW_CREDITS = "Credits";
    public const string WINDOW_PAUSE = "Pause";
    public const string WINDOW_SELECT_HERO = "SelectHero";
    
}

public class GUIManager : IGUIManager
{
    [Inject]
    public GUIConfig GuiConfig { get; set; }

    [Inject]
    public SlideTransition PopupTransition { get; set; }

    [Inject]
    public ScaleTransition WindowTransition { get; set; }
    
    [Inject]
    public IRoutineRunner RoutineRunner { get; set; }


    /// <summary>
    /// Resources path of the prefab that InitializeRoutine instantiates; Resources.Load only finds
    /// assets placed under a Resources folder.
    /// </summary>
    public const string UIPrefab = "GUI";

    /// <summary>
    /// Invoked only after a window's show transition completes, with the new CurrentWindow; hiding
    /// never invokes it.
    /// </summary>
    public Action<BaseWindow> OnCurrentWindowChange { get; set; }

    /// <summary>
    /// Invoked only after a popup's show transition completes, with the new CurrentPopup; HidePopup
    /// never invokes it.
    /// </summary>
    public Action<BaseWindow> OnCurrentPopupChange { get; set; }
    
    /// <summary>
    /// Assigned in the show-transition callback and cleared in the hide callback, so it is null
    /// while a new popup is still animating in.
    /// </summary>
    public BaseWindow CurrentPopup { get; set; }

    public BaseWindow CurrentWindow { get; set; }
    
    
    private bool _inPopupShow;
    /// <summary>
    /// True while either a popup show or a popup hide is running; during a popup swap it stays true
    /// through both the hide and the show phases.
    /// </summary>
    public bool InPopupTransition { get { return _inPopupShow || _inPopupHide; } }
    private bool _inPopupHide;

    private bool _inWindowShow;
    public bool InWindowTransition { get { return _inWindowShow || _inWindowHide; } }
    private bool _inWindowHide;
    
    
   
    public WindowOverlayController OverlayController { get; set; }
    public ClickPreventionController ClickPrevention { get; set; }
    public NotificationWindow Notification { get; set; }
    public BoosterNotificationWindow BoosterNotification { get; set; }
    

    /// <summary>
    /// Advanced every frame by the EveryUpdate subscription made in InitializeRoutine; null until
    /// that routine runs.
    /// </summary>
    public PromiseTimer Timer { get; set; }

    public IObservable<long> EveryUpdate { get; set; }
    
    /// <summary>
    /// Keyed by BaseWindow.Id and filled once by InitializeRoutine; every show, hide and lookup
    /// goes through it.
    /// </summary>
    private Dictionary<string, BaseWindow> _windowMap = new Dictionary<string, BaseWindow>();

    public GameObject GuiRoot { get; set; }

    public IPromise Initialize()
    {
        return new Promise((resolve, reject) =>
        {
            // The promise settles only when the coroutine calls resolve, so anything chained on
            // Initialize waits for the whole setup.
            RoutineRunner.StartCoroutine(InitializeRoutine(resolve, reject));
        });
    }

    IEnumerator InitializeRoutine(Action resolve, Action<Exception> reject)
    {
        Timer = new PromiseTimer();
        EveryUpdate = Observable.EveryUpdate();
        // Feeds the frame delta to the PromiseTimer, so its timed promises advance with scaled
        // game time.
        EveryUpdate.Subscribe((x) =>
        {
            Timer.Update(Time.deltaTime);
        });

        var ui = GameObject.Instantiate(Resources.Load(UIPrefab) as GameObject);
        ui.name = "_UI";
        // Keeps the UI across scene loads, so the windows stored in the map are not destroyed when
        // the scene changes.
        ui.DontDestroyOnLoad();


            var canvas = ui.gameObject.GetComponentInChildren<Canvas>();
            // GuiRoot stays null when the prefab has no Canvas.
            if(canvas != null)
            {
                GuiRoot = canvas.gameObject;
            }

        // Called without includeInactive, so windows that are inactive in the prefab are not added
        // to the map.
        var controllers = ui.GetComponentsInChildren<BaseWindow>().ToList();

        foreach (var baseWindow in controllers)
        {
            baseWindow.Initialize();
            // Dictionary.Add throws on a repeated key, so each window found here needs a distinct
            // Id.
            _windowMap.Add(baseWindow.Id, baseWindow);
        }

        // Passing true finds these components even when they are inactive, unlike the window scan
        // above.
        Notification = ui.GetComponentInChildren<NotificationWindow>(true);
        BoosterNotification = ui.GetComponentInChildren<BoosterNotificationWindow>(true);

        OverlayController = ui.GetComponentInChildren<WindowOverlayController>();
        // Both controllers are used without null checks, so the prefab must contain them.
        OverlayController.Initialize();

        ClickPrevention = ui.GetComponentInChildren<ClickPreventionController>();
        ClickPrevention.Initialize();

        WindowTransition.Initialize();
        PopupTransition.Initialize();

        // Resolution waits 0.1 s of scaled time after setup is complete.
        yield return new WaitForSeconds(0.1f);
        resolve();
    }

    

    public BaseWindow GetWindowController(string windowId)
    {
        // The indexer throws KeyNotFoundException for an unknown id; the show and hide methods
        // check the map first instead.
        BaseWindow window = _windowMap[windowId];
        return window;
    }

    public IPromise ShowPopup(string windowName)
    {
        Promise promise = new Promise();

        // A second show request during a running popup show is dropped and reported as done; for
        // example, two quick taps show only the first popup.
        if (_inPopupShow)
        {
            promise.Resolve();
            return promise;
        }

        _inPopupShow = true;
        if (_windowMap.ContainsKey(windowName))
        {
            var newPopup = _windowMap[windowName];

            if (CurrentPopup != null)
            {
                if (CurrentPopup.Id != windowName)
                {
                    var oldPopup = CurrentPopup;
                    // Swap: the old popup fully hides, which clears CurrentPopup, before the new
                    // one is activated and initialized.
                    HidePopup(oldPopup.Id).Then(() =>
                    {
                        newPopup.Active = true;
                        newPopup.OnInit();

                        // CurrentPopup, OnFocused, clearing the flag and the change event all wait
                        // until the slide transition finishes.
                        PopupTransition.Show(newPopup, (tween) =>
                        {
                            CurrentPopup = newPopup;
                            newPopup.OnFocused();
                            _inPopupShow = false;

                            if (OnCurrentPopupChange != null)
                            {
                                OnCurrentPopupChange.Invoke(CurrentPopup);
                            }

                            promise.Resolve();
                        });
                    });
                    
                   
                }
                else
                {
                    // Requesting the popup that is already current resolves without any
                    // transition.
                    promise.Resolve();
                    _inPopupShow = false;
                }
            }
            else
            {
                // No popup is open, so the new one is shown directly with the same completion
                // steps.
                newPopup.Active = true;
                newPopup.OnInit();

                PopupTransition.Show(newPopup, (tween) =>
                {
                    CurrentPopup = newPopup;
                    newPopup.OnFocused();
                    _inPopupShow = false;

                    if (OnCurrentPopupChange != null)
                    {
                        OnCurrentPopupChange.Invoke(CurrentPopup);
                    }

                    promise.Resolve();
                });
            }
        }
        
      
        return promise;
    }

    public IPromise HidePopup(string windowName)
    {
        Promise promise = new Promise();

        // Same drop rule as ShowPopup but with its own flag, so the hide that ShowPopup starts
        // during a swap is not blocked by the show flag.
        if (_inPopupHide)
        {
            promise.Resolve();
            return promise;
        }

        _inPopupHide = true;
      
        if (_windowMap.ContainsKey(windowName))
        {
            var window = _windowMap[windowName];

            // Only the current popup is hidden; any other name resolves without a transition.
            if (CurrentPopup != null && CurrentPopup.Id == windowName)
            {
                PopupTransition.Hide(window, (tween)=>
                {
                    CurrentPopup = null;
                    // Alpha is forced to 0 once the hide transition ends.
                    window.Alpha = 0;
                    window.OnUnfocused();
                    _inPopupHide = false;

                    promise.Resolve();
                }); 
            }
            else
            {
                _inPopupHide = false;
                promise.Resolve();
            }
        }


        return promise;
    }

    public bool IsOverlayShown { get; set; }
    public IPromise ShowOverlay(string overlayMessage)
    {
        var promise = new Promise();

        // Overlay calls are synchronous, so the promise is already resolved when it is returned.
        OverlayController.Activate(overlayMessage);
        IsOverlayShown = true;
        promise.Resolve();
        
        return promise;
    }

    public IPromise HideOverlay()
    {
        var promise = new Promise();

        OverlayController.Deactivate();
        IsOverlayShown = false;
        promise.Resolve();

        return promise;
    }

    public IPromise ShowBoosterNotification(string overlayMessage)
    {
        Promise promise = new Promise();
        // Input is blocked before the notification appears and unblocked only in
        // HideBoosterNotification's completion callback, so the two calls have to be paired.
        ClickPrevention.Activate();
        BoosterNotification.SetMessage(overlayMessage);
        BoosterNotification.Active = true;
        BoosterNotification.OnInit();

        // Notifications use the window scale transition, not the popup slide, and change neither
        // the current slots nor the transition flags.
        WindowTransition.Show(BoosterNotification, (t) =>
        {
            BoosterNotification.OnFocused();
            promise.Resolve();
        });

        return promise;
    }

    public IPromise HideBoosterNotification()
    {
        Promise promise = new Promise();
        
        WindowTransition.Hide(BoosterNotification, (t) =>
        {
            BoosterNotification.Alpha = 0;
            BoosterNotification.OnUnfocused();
            ClickPrevention.Deactivate();
            promise.Resolve();
        });

        return promise;
    }


    public IPromise ShowNotification(string overlayMessage)
    {
        Promise promise = new Promise();

        // Input stays blocked from here until HideNotification's transition completes.
        ClickPrevention.Activate();
        Notification.SetMessage(overlayMessage);
        Notification.Active = true;
        Notification.OnInit();

        WindowTransition.Show(Notification, (t) =>
        {
            Notification.OnFocused();
            promise.Resolve();
        });

        return promise;
    }

    public IPromise HideNotification()
    {
        Promise promise = new Promise();

        WindowTransition.Hide(Notification, (t) =>
        {
            Notification.Alpha = 0;
            Notification.OnUnfocused();
            // Click prevention lifts only after the hide transition has finished.
            ClickPrevention.Deactivate();
            promise.Resolve();
        });

        return promise;
    }

    public IPromise ActivateClickPrevention()
    {
        Promise promise = new Promise();

        ClickPrevention.Activate();

        return promise;
    }

    public IPromise DactivateClickPrevention()
    {
        Promise promise = new Promise();

        ClickPrevention.Deactivate();

        return promise;
    }
    
    public IPromise ShowWindow(string windowName)
    {
        Debug.Log("Show Window");
        Promise promise = new Promise();

        // Same drop rule as ShowPopup, using the window flags.
        if (_inWindowShow)
        {
            promise.Resolve();
            return promise;
        }

        _inWindowShow = true;
        if (_windowMap.ContainsKey(windowName))
        {
            var newWindow = _windowMap[windowName];

            if (CurrentWindow != null)
            {
                if (CurrentWindow.Id != windowName)
                {
                    var oldWindow = CurrentWindow;
                    // Swap: the old window fully hides, which clears CurrentWindow, before the new
                    // one is activated and initialized.
                    HideWindow(oldWindow.Id).Then(() =>
                    {
                        newWindow.Active = true;
                        newWindow.OnInit();

                        WindowTransition.Show(newWindow, (tween) =>
                        {
                            CurrentWindow = newWindow;
                            newWindow.OnFocused();
                            _inWindowShow = false;

                            if (OnCurrentWindowChange != null)
                            {
                                OnCurrentWindowChange.Invoke(CurrentWindow);
                            }

                            promise.Resolve();
                        });
                    });



                }
                else
                {
                    // Requesting the window that is already current resolves without any
                    // transition.
                    promise.Resolve();
                    _inWindowShow = false;
                }
            }
            else
            {
                // No window is current, so the new one is shown directly.
                newWindow.Active = true;
                newWindow.OnInit();

                WindowTransition.Show(newWindow, (tween) =>
                {
                    CurrentWindow = newWindow;
                    newWindow.OnFocused();
                    _inWindowShow = false;

                    if (OnCurrentWindowChange != null)
                    {
                        OnCurrentWindowChange.Invoke(CurrentWindow);
                    }

                    promise.Resolve();
                });
            }
        }


        return promise;
    }

    public IPromise HideWindow(string windowName)
    {
        Promise promise = new Promise();

        if (_inWindowHide)
        {
            promise.Resolve();
            return promise;
        }

        _inWindowHide = true;

        if (_windowMap.ContainsKey(windowName))
        {
            var window = _windowMap[windowName];

            // Unlike HidePopup, this hides the named window whether or not it is CurrentWindow,
            // and clears CurrentWindow when the transition ends.
            WindowTransition.Hide(window, (tween) =>
            {
                CurrentWindow = null;
                window.Alpha = 0;
                window.OnUnfocused();

                _inWindowHide = false;

                promise.Resolve();
            });
        }

        return promise;
    }
    
    public IPromise ChangeTab(string tabId)
    {
        Debug.Log("Change Tab: " + tabId);
        Promise promise = new Promise();

        // Direct cast: this throws if the Shop entry is missing or is not a ShopWindow; the tab is
        // set synchronously.
        ShopWindow window = (ShopWindow)GetWindowController(WindowID.WINDOW_SHOP);

        window.SetTab(tabId);
        promise.Resolve();

        return promise;
    }

    public bool IsUpgradeAvailableForPurchase()
    {
        bool isUpgradeAvailableForPurchase = false;

        ShopWindow window = (ShopWindow)GetWindowController(WindowID.WINDOW_SHOP);
        // This check only catches a null map entry; a missing Shop key already throws inside
        // GetWindowController.
        if (window != null)
        {
            isUpgradeAvailableForPurchase = window.IsUpgradeAvailableForPurchase();
        }

        return isUpgradeAvailableForPurchase;
    }

    public void NotifyCoinChange()
    {
        // As in IsUpgradeAvailableForPurchase, a missing Shop key throws before the null check.
        ShopWindow window = (ShopWindow)GetWindowController(WindowID.WINDOW_SHOP);
        if (window != null)
        {
            window.NotifyCoinChange();
        }
    }
}
