// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): widgets
// hold their values and draw nothing; a button's onClick is invoked by whoever presses it (the start).
// UnityEditor.Events.UnityEventTools writes a scene's persistent listeners, which Instantiate points at the copies.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>The calls the scene file holds (a method on an object, its arguments).</summary>
        internal readonly List<KeyValuePair<Delegate, object[]>> persistent = new List<KeyValuePair<Delegate, object[]>>();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (KeyValuePair<Delegate, object[]> call in persistent.ToArray())
                call.Key.DynamicInvoke(call.Value);
            foreach (UnityAction a in listeners.ToArray())
                a();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// Empty in this stub, unlike Unity, which calls the listeners. Persistent calls added by
        /// AddBoolPersistentListener never run, and changes to Toggle.isOn and Slider.value reach
        /// no one.
        /// </summary>
        public void Invoke(T0 arg)
        {
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.persistent.Add(new KeyValuePair<Delegate, object[]>(call, new object[0]));
        }

        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument)
        {
            unityEvent.persistent.Add(new KeyValuePair<Delegate, object[]>(call, new object[] { argument }));
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public bool overrideSorting;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>
        /// Empty here, and Image does not override it, whereas Unity's Image resizes itself to its
        /// sprite.
        /// </summary>
        public virtual void SetNativeSize()
        {
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;

        public float preferredHeight
        {
            // A fixed estimate in place of Unity's font measurement: fontSize times one more than
            // the line count, so 14 points and two lines give 42.
            get { return fontSize * (1 + (text ?? "").Split('\n').Length); }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        public RectTransform fillRect;
        public bool wholeNumbers;
        float min;
        float max = 1f;
        float current;

        public float minValue
        {
            get { return min; }
            set { min = value; Set(current); }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; Set(current); }
        }

        public virtual float value
        {
            get { return current; }
            set { Set(value); }
        }

        void Set(float v)
        {
            v = Mathf.Clamp(v, min, max);
            if (wholeNumbers)
                v = Mathf.Round(v);
            if (v == current)
                return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public Vector2 velocity;
    }

    public class LayoutGroup : EventSystems.UIBehaviour
    {
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class ContentSizeFitter : EventSystems.UIBehaviour
    {
    }

    public class GraphicRaycaster : EventSystems.UIBehaviour
    {
    }

    public static class LayoutUtility
    {
        public static float GetPreferredHeight(RectTransform rect)
        {
            Text text = rect.GetComponent<Text>();
            // Reads only a Text component, or else sizeDelta.y, whereas Unity combines every
            // layout element on the object.
            return text != null ? text.preferredHeight : rect.sizeDelta.y;
        }
    }
}
