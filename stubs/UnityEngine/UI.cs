// Stand-in for the Unity engine's UI, events and event system: components that hold state. No
// layout and no drawing; the host clicks a button by invoking its onClick.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public sealed class Text : Graphic
    {
        public string text = "";
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;

        /// <summary>
        /// This does nothing here, whereas Unity's SetNativeSize resizes the object's RectTransform
        /// to the pixel size of the sprite.
        /// </summary>
        public void SetNativeSize() { }
    }

    public struct ColorBlock
    {
        public Color disabledColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { disabledColor = new Color(0.784f, 0.784f, 0.784f, 0.502f) };

        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public sealed class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public sealed class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on = true;

        public bool isOn
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public sealed class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    public sealed class VerticalLayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset();
    }
}
