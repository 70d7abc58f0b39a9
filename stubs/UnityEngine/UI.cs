// A plain stand-in for Unity's UI: events, selectables, buttons, toggles, sliders, scrollbars, images, texts and the event system.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        /// <summary>
        /// Only AddListener exists here; Unity's UnityEvent also offers RemoveListener and
        /// RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() => current = this;

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : MonoBehaviour
    {
        public ColorBlock colors;

        public void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }

        bool on;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        float current, handle;
        /// <summary>
        /// Setting value raises no event here, unlike Unity's Scrollbar, which invokes
        /// onValueChanged.
        /// </summary>
        public float value { get => current; set => current = Mathf.Clamp01(value); }
        public float size { get => handle; set => handle = Mathf.Clamp01(value); }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : Events.UnityEvent<float> { }

        float current;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => current;
            set
            {
                // The range is fixed to 0..1 here; Unity clamps to minValue..maxValue.
                value = Mathf.Clamp01(value);
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }
}
