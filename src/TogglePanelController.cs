using GeosGoKitExtension;
using UnityEngine;

public class TogglePanelController : MonoBehaviour
{
	private RectTransform _panel;

	private Vector2 _startPosition;

	private bool _panelOpened;

	private bool _inTransition;

	private GoTweenConfig _openPanel;

	private GoTweenConfig _closePanel;

	public Vector2 Delta = new Vector2(0f, 0f);

	[Range(0.1f, 2f)]
	public float AnimationDuration = 1f;

	public GoEaseType EaseType = GoEaseType.BounceOut;

	private void Awake()
	{
		_panel = GetComponent<RectTransform>();
		_startPosition = _panel.anchoredPosition;
		Debug.Log("_startPosition: " + _startPosition);
		// Both targets are absolute positions, built once from the anchored position read in
		// Awake. Changes to Delta or EaseType after Awake are not picked up. For example, start
		// (0,0) and Delta (200,0) give open at (200,0) and close at (0,0).
		if (_openPanel == null)
		{
			_openPanel = new GoTweenConfig().anchoredPosition(new Vector2(_startPosition.x + Delta.x, _startPosition.y + Delta.y), false).setEaseType(EaseType);
		}
		if (_closePanel == null)
		{
			_closePanel = new GoTweenConfig().anchoredPosition(new Vector2(_startPosition.x, _startPosition.y), false).setEaseType(EaseType);
		}
	}

	public void Toggle()
	{
		// Calls made during a tween are ignored. The flag clears only in the tween's complete
		// handler.
		if (_inTransition)
		{
			return;
		}
		_inTransition = true;
		if (!_panelOpened)
		{
			Go.to(_panel, AnimationDuration, _openPanel).setOnCompleteHandler(delegate
			{
				_inTransition = false;
				_panelOpened = true;
			});
		}
		else
		{
			Go.to(_panel, AnimationDuration, _closePanel).setOnCompleteHandler(delegate
			{
				_inTransition = false;
				_panelOpened = false;
			});
		}
	}
}
