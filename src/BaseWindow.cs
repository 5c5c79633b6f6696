using TabTale;
using UnityEngine;

/// <summary>
/// A window or popup of the GUI prefab, known to the GUIManager by its Id. The manager activates it,
/// calls OnInit, animates it in and calls OnFocused; hiding animates it out and calls OnUnfocused.
/// </summary>
public class BaseWindow : GameView
{
	public string Id;

	[Inject]
	public IGUIManager Gui { get; set; }

	private CanvasGroup _canvasGroup;

	/// <summary>
	/// The window's object is shown or hidden with it.
	/// </summary>
	public bool Active
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	/// <summary>
	/// The opacity of the whole window, kept by its CanvasGroup.
	/// </summary>
	public float Alpha
	{
		get { return _canvasGroup.alpha; }
		set { _canvasGroup.alpha = value; }
	}

	/// <summary>
	/// Called once when the GUI is built: the window starts hidden and transparent.
	/// </summary>
	public virtual void Initialize()
	{
		_canvasGroup = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
		Alpha = 0;
		Active = false;
	}

	public virtual void OnInit()
	{
	}

	public virtual void OnFocused()
	{
	}

	public virtual void OnUnfocused()
	{
		Active = false;
	}
}
