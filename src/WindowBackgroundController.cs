/*
 * Fades a background Image between transparent white and ColorWhenVisible with Go tweens. Activate
 * enables the object and fades in over Duration. Deactivate fades out in a quarter of Duration and
 * disables the object when done. The _inMovement flag is set while either tween runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WindowBackgroundController : MonoBehaviour
{
    public float Duration = .5f;
    public GoEaseType Type = GoEaseType.QuadInOut;

    private Image _background;
    private Color _inVisible = new Color(1, 1, 1, 0);
    public bool IsActivated;
    public Color ColorWhenVisible;
    private GoTweenConfig _show;
    private GoTweenConfig _hide;
    private bool _inMovement;

    void Awake()
    {
        _background = GetComponent<Image>();
        _background.gameObject.SetActive(false);
        _background.color = _inVisible;

        _show = new GoTweenConfig().colorProp("color", ColorWhenVisible);
        _hide = new GoTweenConfig().colorProp("color", _inVisible);
    }

    /// <summary>
    /// Applies the current ease type, then does nothing if a tween is running. Otherwise,
    /// IsActivated true calls Activate and false calls Deactivate.
    /// </summary>
    public void Toggle()
    {
        _show.setEaseType(Type);
        _hide.setEaseType(Type);

        if (_inMovement)
        {
            return;
        }

        if (IsActivated)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    public void Activate()
    {
        _background.gameObject.SetActive(true);

        _inMovement = true;
        Go.to(_background, Duration, _show)
        .setOnCompleteHandler(t =>
        {
            IsActivated = true;
            _inMovement = false;
        });
    }

    public void Deactivate()
    {
        _inMovement = true;
        Go.to(_background, Duration / 4, _hide)
        .setOnCompleteHandler(t =>
        {
            IsActivated = false;
            _inMovement = false;
            _background.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Replaces only the fade-in target; the hide target stays transparent.
    /// </summary>
    public void SetColor(Color color)
    {
        _show = new GoTweenConfig().colorProp("color", color);
    }
}
