/*
 * Finds every ObjectiveController under this object on first use, caches the Text, Image and
 * Slider widgets each objective type needs, and hides all objectives. The enable and disable
 * methods then show or hide objectives by type. Those methods run Initialize lazily, but the
 * timer, anger, haircut and keep-cutting setters do not, so Initialize must run before them or
 * their cached widgets stay null. Most setters skip missing widgets, while SetTimer and
 * EnableFrozenTimer expect the timer objective and its frozen parts to exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vexe.Runtime.Extensions;
using System.Text;

public class LevelObjectiveController : MonoBehaviour {

    /// <summary>
    /// Serialized, but Initialize replaces its contents with the controllers found in the
    /// hierarchy.
    /// </summary>
    [SerializeField]
    private List<ObjectiveController> _controllers = new List<ObjectiveController>();
    private Text _timerText;
    private Text _frozenTimerText;
    private Image _timerBackgroundColor;
    private Color _originalColor;
    public Color TimerTextColor;
    public Color BackgroundTimerColor;

    /// <summary>
    /// Reused by every SetTimer call.
    /// </summary>
    StringBuilder _stringBuilder = new StringBuilder();

    GameObject _frozenTimer;

    public Image TimerBackground;


    Text _angerCount;
    [SerializeField]
    Image _angerCompletedMarker;

    Text _haircutCount;
    [SerializeField]
    Image _haricutCompletedMarker;

    Slider _keepCuttingSlider;
    Image _keepCuttingBackground;


    /// <summary>
    /// Set once Initialize finishes, so later calls return at once and objectives added afterwards
    /// are not found.
    /// </summary>
    bool _initialized;

    public void Initialize()
    {
        if (_initialized)
            return;

        // The true argument includes inactive children, so objectives that start hidden are still
        // found.
        _controllers = GetComponentsInChildren<ObjectiveController>(true).ToList();
        _controllers.Foreach(c =>
        {
            switch (c.ObjectiveType)
            {
                case ObjectiveType.Timer:
                    // The first Text in hierarchy order becomes the main label, so it must come
                    // before the "Time [Frozen]" text under the timer objective.
                    _timerText = c.GetComponentInChildren<Text>(true);
                    _frozenTimerText = c.GetComponentsInChildren<Text>(true).FirstOrDefault(i => i.gameObject.name == "Time [Frozen]");

                    var frozenTimer = c.GetComponentsInChildren<RectTransform>(true).FirstOrDefault(i => i.gameObject.name == "Frozen");
                    if (frozenTimer != null)
                    {
                        _frozenTimer = frozenTimer.gameObject;
                    }

                    _timerBackgroundColor = c.GetComponentsInChildren<Image>(true).FirstOrDefault(i => i.gameObject.name == "Timer Background");
                    // Captured so SetOriginalTimerColor can restore the label later.
                    _originalColor = _timerText.color;
                    break;

                case ObjectiveType.Anger:
                    _angerCount = c.GetComponentInChildren<Text>(true);
                    break;

                case ObjectiveType.FullHair:
                    _haircutCount = c.GetComponentInChildren<Text>(true);
                    break;

                case ObjectiveType.KeepCutting:
                    _keepCuttingSlider = c.GetComponentInChildren<Slider>(true);
                    _keepCuttingBackground = c.GetComponentsInChildren<Image>(true).FirstOrDefault(i => i.gameObject.name == "Hunger Timer Background");
                    break;
            }

            // Every objective starts hidden; EnableController shows only the ones a level uses.
            c.gameObject.SetActive(false);
        });

        _initialized = true;
    }


    public void DisableController(ObjectiveType objectiveType)
    {
        if (!_initialized)
            Initialize();

        // Only the first controller of the requested type is toggled, so a second controller of
        // the same type keeps its state.
        var controller = _controllers.FirstOrDefault(c => c.ObjectiveType == objectiveType);
        if (controller != null)
        {
            controller.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("Objective type not found: " + objectiveType);
        }
    }

    public void EnableController(ObjectiveType objectiveType)
    {
        if (!_initialized)
            Initialize();

        var controller = _controllers.FirstOrDefault(c => c.ObjectiveType == objectiveType);
        if (controller != null)
        {
            controller.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log("Objective type not found: " + objectiveType);
        }
    }

    public void DisableAllControllers()
    {
        if (!_initialized)
            Initialize();

        Debug.Log("Disable all controllers");
        _controllers.Foreach(c =>
        {
            c.gameObject.SetActive(false);
        });

    }


    /// <summary>
    /// Each part is zero-padded to two digits: SetTimer(3, 7) shows 03:07. Values of 100 or more
    /// keep all their digits, so 125 minutes shows 125:07. The normal and frozen labels get the
    /// same text.
    /// </summary>
    public void SetTimer(int min, int sec)
    {
        //Clear string builder
        _stringBuilder.Clear();
        _stringBuilder.Append(min.ToString().PadLeft(2, '0') + ":" + sec.ToString().PadLeft(2, '0'));
        _timerText.text = _stringBuilder.ToString();
        _frozenTimerText.text = _stringBuilder.ToString();
    }

    /// <summary>
    /// Depends on Initialize having found a child named "Frozen" under the timer objective.
    /// </summary>
    public void EnableFrozenTimer(bool activate)
    {
        _frozenTimer.gameObject.SetActive(activate);
    }

    public void ChangeTimerColor(Color color)
    {
        if (_timerText != null)
        {
            _timerText.color = TimerTextColor;
        }

        if (_timerBackgroundColor != null)
        {
            _timerBackgroundColor.color = BackgroundTimerColor;
        }
    }

    /// <summary>
    /// Restores the label color captured in Initialize and sets the background to white.
    /// </summary>
    public void SetOriginalTimerColor()
    {
        if (_timerText != null)
        {
            _timerText.color = _originalColor;
        }

        if (_timerBackgroundColor != null)
        {
            _timerBackgroundColor.color = Color.white;
        }
    }

    /// <summary>
    /// The background runs five ping-pong iterations of 0.3 seconds toward white. The label grows
    /// to 1.1 scale over 0.2 seconds, and a second tween started on completion shrinks it back to
    /// 1.
    /// </summary>
    public void BlinkTimer()
    {
        if (TimerBackground != null)
        {
            TimerBackground.color = new Color(40.0f, 255.0f, 0.0f, 255.0f);
            Go.to(TimerBackground, 0.3f, new GoTweenConfig()
                .colorProp("color", Color.white)
                .setIterations(5, GoLoopType.PingPong));
        }

        if (_timerText != null)
        {
            Go.to(_timerText.rectTransform, 0.2f, new GoTweenConfig()
                .scale(new Vector3(1.1f, 1.1f, 1.1f))).setOnCompleteHandler(tween =>
                {
                    Go.to(_timerText.rectTransform, 0.2f, new GoTweenConfig()
                        .scale(new Vector3(1f, 1f, 1f)));
                });
        }
    }

    /// <summary>
    /// The defaults -1 and -2 never match, so a call with only the text just updates the count.
    /// When current equals completed, as in SetAngerCount("3/3", 3, 3), the count is hidden and the
    /// completed marker is shown.
    /// </summary>
    public void SetAngerCount(string count, int current = -1, int completed = -2)
    {
        if (_angerCount != null)
        {
            _angerCount.text = count;
        }

        if (current == completed)
        {
            if (_angerCount != null)
                _angerCount.gameObject.SetActive(false);

            if (_angerCompletedMarker != null)
                _angerCompletedMarker.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Follows the same rule as SetAngerCount, applied to the haircut count and
    /// _haricutCompletedMarker.
    /// </summary>
    public void SetHaircutCount(string count, int current = -1, int completed = -2)
    {
        if (_haircutCount != null)
        {
            _haircutCount.text = count;
        }

        if (current == completed)
        {
            if (_haircutCount != null)
                _haircutCount.gameObject.SetActive(false);

            if (_haricutCompletedMarker != null)
                _haricutCompletedMarker.gameObject.SetActive(true);
        }
    }

    public void SetKeepCuttingProgress(float value)
    {
        if (_keepCuttingSlider != null)
        {
            _keepCuttingSlider.value = value;
        }
    }

    public void ChangeHungerTimerColor(Color color)
    {
        if (_keepCuttingBackground != null)
        {
            _keepCuttingBackground.color = color;
        }
    }

    /// <summary>
    /// Resets the "Hunger Timer Background" image found in Initialize to white.
    /// </summary>
    public void SetOriginalHungerTimerColor()
    {
        if (_keepCuttingBackground != null)
        {
            _keepCuttingBackground.color = Color.white;
        }
    }
}
