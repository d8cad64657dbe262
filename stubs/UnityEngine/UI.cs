// Stand-in for the Unity engine: events, pointer events and the UI components, in plain form. A
// click reaches a button or toggle only while it is active, interactable and under no CanvasGroup
// that blocks input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke() { foreach (var call in m_Listeners.ToList()) call(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (var call in m_Listeners.ToList()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public int pointerId { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>
        /// Whether a pointer reaches it: active, enabled, interactable, and every CanvasGroup on
        /// it and above it interactable.
        /// </summary>
        public bool IsInteractable()
        {
            if (!gameObject.activeInHierarchy || !enabled || !m_Interactable)
                return false;
            // This walk always goes up to the root, while Unity stops at a CanvasGroup that has
            // ignoreParentGroups set.
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(g => !g.interactable))
                    return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        /// <summary>
        /// Unity's Button reacts only to the left mouse button, while this stub takes any click,
        /// since its PointerEventData carries no button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleGroup group;
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                if (value && group != null)
                    group.TurnOffOthers(this);
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// A toggle in a group stays on when clicked again.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable() && !(m_IsOn && group != null))
                isOn = !m_IsOn;
        }
    }

    /// <summary>
    /// Keeps one toggle on among the toggles below it that name it as their group.
    /// </summary>
    public class ToggleGroup : MonoBehaviour
    {
        /// <summary>
        /// This stub finds toggles by searching the group's children, inactive ones too, while
        /// Unity's ToggleGroup turns off the toggles registered with it, wherever they sit.
        /// </summary>
        internal void TurnOffOthers(Toggle on)
        {
            foreach (var toggle in GetComponentsInChildren<Toggle>(true))
                if (toggle != on && toggle.group == this)
                    toggle.isOn = false;
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 spacing;
        public Vector2 cellSize;
        public Constraint constraint;
        public int constraintCount;
    }
}
