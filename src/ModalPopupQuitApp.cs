/*
 * Shows a quit-confirmation modal. On QuitAppModalStarted it finds the camera tagged "MainCamera",
 * disables input on its CorridorController while the modal is open, and plays "AnimationIn". The
 * OK button quits the application. The No button closes the modal after 0.1 s and re-enables
 * camera input through EnableInput. The back button searches for the camera again, turns its
 * controller component's enabled flag on, and closes at once.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using UnityEngine.Purchasing;

public class ModalPopupQuitApp : BaseModalView, IBackButtonListener {

    Animator animator;
    /// <summary>
    /// Holds the camera only when it carries a CorridorController and is null otherwise, so
    /// CloseModalPanel skips re-enabling input when no controller was found.
    /// </summary>
    private Camera _mainCamera;

    [Inject]
    public QuitPanelAnimationInFinished quitPanelAnimationInFinished { get; set; }
    [Inject]
    public QuitPanelAnimationOutFinished quitPanelAnimationOutFinished { get; set; }
    [Inject]
    public QuitAppModalStarted quitAppModalStarted { get; set; }

    protected override void Awake ()
    {
        base.Awake ();
        quitPanelAnimationInFinished.AddListener(OnPanelAnimationInFinished);
        quitPanelAnimationOutFinished.AddListener(OnPanelAnimationOutFinished);
        quitAppModalStarted.AddListener(OnQuitAppModalStarted);
    }
    protected override void Start ()
    {
        base.Start ();
    }

    public void OnDestroy(){
        base.OnDestroy();
        quitPanelAnimationInFinished.RemoveListener(OnPanelAnimationInFinished);
        quitPanelAnimationOutFinished.RemoveListener(OnPanelAnimationOutFinished);
        quitAppModalStarted.RemoveListener(OnQuitAppModalStarted);
    }

    private void OnQuitAppModalStarted()
    {
        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        if (_mainCamera != null)
        {
            var cameraController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (cameraController != null)
                cameraController.DisableInput();
            else
                _mainCamera = null;
        }
        if (animator == null)
        {
            animator = base.gameObject.GetComponent<Animator>();
        }

        animator.ResetTrigger("AnimationIn");
        animator.SetTrigger("AnimationIn");
    }

    private void OnPanelAnimationInFinished()
    {
    }

    private void OnPanelAnimationOutFinished()
    {
    }

    private void CloseModalPanel()
    {
        base.gameObject.GetComponent<AppModalView>().Close();
        // Repeated No taps each queue an Invoke, and the first run cancels the remaining ones so
        // Close runs only once.
        CancelInvoke("CloseModalPanel");
        if (_mainCamera != null)
        {
            var cameraController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (cameraController != null)
                cameraController.EnableInput();
        }
    }

    public void OnClickHandlerOkButton()
    {
        Application.Quit();
    }

    public void OnClickHandlerNoButton()
    {
		// A 0.1-second delay applies before CloseModalPanel closes the modal and restores camera
		// input.
		Invoke("CloseModalPanel", 0.1f);
    }

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
        // The camera is looked up again here and overwrites any reference saved when the modal
        // started.
        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        if (_mainCamera != null)
        {
            var cameraController = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (cameraController != null)
                cameraController.enabled = true;
            else
                _mainCamera = null;
        }

		base.gameObject.GetComponent<AppModalView>().Close();
		// Always returns true, consuming the back press.
		return true;
    }
}
