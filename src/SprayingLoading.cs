using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The spray-paint transition of the loading screen. LevelLoader shows its loading panel, calls
/// InitSpraying and only starts loading the scenes once the paint covers the screen; it then stops
/// the loading sound this transition started.
/// The paint is an image filled from 0 to 1 over Duration seconds of real time (the game may be
/// paused with a time scale of 0 when a load starts), with an optional spray can travelling across.
/// </summary>
public class SprayingLoading : GameView
{
    /// <summary>
    /// The paint layer; a filled image whose fill amount grows with the spraying.
    /// </summary>
    public Image PaintImage;

    /// <summary>
    /// Optional spray can moved from SprayCanStart to SprayCanEnd (anchored positions) while the
    /// paint grows.
    /// </summary>
    public RectTransform SprayCan;
    public Vector2 SprayCanStart = new Vector2(-400f, 0f);
    public Vector2 SprayCanEnd = new Vector2(400f, 0f);

    /// <summary>
    /// Seconds of real time until the screen is covered.
    /// </summary>
    public float Duration = 1f;

    [Inject] public SoundManager soundManager { get; set; }

    private Action _onCovered;
    private float _progress;
    private bool _spraying;

    /// <summary>
    /// Starts spraying from a clean screen and calls onCovered once the paint covers it. A call
    /// while spraying keeps the running spray and only replaces the callback, so the load starts
    /// once. If this object is not shown (or Duration is 0) the callback runs at once, so a load
    /// never waits for a transition nobody sees.
    /// </summary>
    public void InitSpraying(Action onCovered)
    {
        _onCovered = onCovered;

        if (_spraying)
        {
            return;
        }

        SetProgress(0f);

        if (!isActiveAndEnabled || Duration <= 0f)
        {
            Finish();
            return;
        }

        _spraying = true;

        if (soundManager != null)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.ScissorsLoadingSound, SoundLayer.Main, true);
        }
    }

    void Update()
    {
        if (!_spraying)
        {
            return;
        }

        SetProgress(_progress + Time.unscaledDeltaTime / Duration);

        if (_progress >= 1f)
        {
            Finish();
        }
    }

    /// <summary>
    /// A fresh screen every time the loading panel shows this transition again.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (!_spraying)
        {
            SetProgress(0f);
        }
    }

    /// <summary>
    /// Hiding the transition mid-spray completes it, so the loader still gets its callback.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        if (_spraying)
        {
            SetProgress(1f);
            Finish();
        }
    }

    private void SetProgress(float progress)
    {
        _progress = Mathf.Clamp01(progress);

        if (PaintImage != null)
        {
            PaintImage.fillAmount = _progress;
        }

        if (SprayCan != null)
        {
            SprayCan.anchoredPosition = Vector2.Lerp(SprayCanStart, SprayCanEnd, _progress);
        }
    }

    private void Finish()
    {
        _spraying = false;

        Action callback = _onCovered;
        _onCovered = null;
        if (callback != null)
        {
            callback();
        }
    }
}
