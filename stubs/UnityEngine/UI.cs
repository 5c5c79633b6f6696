// Stand-in for the engine API (UnityEngine.UI, UnityEngine.EventSystems): UI components that keep their values, events that call their listeners, pointer event data.
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public abstract class AbstractEventData
    {
    }
    public class BaseEventData : AbstractEventData
    {
    }
    public class PointerEventData : BaseEventData
    {
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] internal Color m_Color = Color.white;
        internal float m_CrossFadeAlpha = 1f;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>No tween runs: the target alpha is kept.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => m_CrossFadeAlpha = alpha;
    }
    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] internal Sprite m_Sprite;
        [SerializeField] internal float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] internal Rect m_UVRect = new Rect(0, 0, 1, 1);
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] internal string m_Text = "";
        [SerializeField] internal bool m_BestFit;
        [SerializeField] internal int m_MaxSize = 40;
        [SerializeField] internal HorizontalWrapMode m_HorizontalOverflow;
        public Text() { m_Color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
        public int resizeTextMaxSize { get => m_MaxSize; set => m_MaxSize = value; }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set => m_HorizontalOverflow = value; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] internal bool m_Interactable = true;
        [SerializeField] internal Graphic m_TargetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] internal bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        /// <summary>Setting a different value invokes onValueChanged.</summary>
        public bool isOn
        {
            get => m_IsOn;
            // Unlike Unity, which also updates any toggle group and fades its checkmark graphic in
            // or out, this stub only stores the value and invokes the event.
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] internal float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] internal bool m_WholeNumbers;
        [SerializeField] internal SliderEvent m_OnValueChanged = new SliderEvent();
        /// <summary>Clamped to [minValue, maxValue]; a change invokes onValueChanged.</summary>
        public float value { get => m_Value; set => Set(value, true); }
        /// <summary>
        /// Unlike Unity, which also moves the fill and handle rects after a change, this stub only
        /// stores the clamped value and calls listeners.
        /// </summary>
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            if (notify) m_OnValueChanged.Invoke(v);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] internal RectTransform m_Content, m_Viewport;
        [SerializeField] internal bool m_Vertical = true, m_Inertia = true;
        [SerializeField] internal ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public Vector2 velocity { get; set; }
        public void StopMovement() => velocity = Vector2.zero;

        RectTransform View => m_Viewport != null ? m_Viewport : transform as RectTransform;
        // Content edges in the viewport's space (content is a child of the viewport).
        float Get(int axis)
        {
            if (m_Content == null || View == null) return 0f;
            // Content scale and rotation are ignored here, unlike Unity, which measures content
            // bounds through the content's full transform.
            var view = View.rect; var c = m_Content.rect;
            float cMin = m_Content.anchoredPosition[axis] + c.min[axis];
            float hidden = c.size[axis] - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > cMin ? 1f : 0f;
            return (view.min[axis] - cMin) / hidden;
        }
        void Set(int axis, float value)
        {
            if (m_Content == null || View == null) return;
            var view = View.rect; var c = m_Content.rect;
            float hidden = c.size[axis] - view.size[axis];
            float cMin = view.min[axis] - value * hidden;
            var ap = m_Content.anchoredPosition;
            float newPos = cMin - c.min[axis];
            // This stub fires onValueChanged at once and leaves velocity as it was, while Unity
            // zeroes that axis of velocity and reports the change from its LateUpdate.
            if (Mathf.Approximately(ap[axis], newPos)) return;
            ap[axis] = newPos; m_Content.anchoredPosition = ap;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
        public float horizontalNormalizedPosition { get => Get(0); set => Set(0, value); }
        public float verticalNormalizedPosition { get => Get(1); set => Set(1, value); }
        public Vector2 normalizedPosition { get => new Vector2(Get(0), Get(1)); set { Set(0, value.x); Set(1, value.y); } }
        /// <summary>
        /// Drag callbacks do nothing in this stub, while in Unity they move the content with the
        /// pointer.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }
    /// <summary>Children are not laid out.</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    /// <summary>
    /// No vertices are added in this stub, while Unity's Shadow and Outline add copies of the
    /// graphic's mesh offset by the effect distance.
    /// </summary>
    public class Shadow : UIBehaviour
    {
    }
    public class Outline : Shadow { }
}

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }

    /// <summary>The opacity of a UI object and its children, kept as set.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
