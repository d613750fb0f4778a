// Stand-in for Unity's UI (Text, Image, Button, Slider, ...), UnityEvents and pointer events: plain state, nothing drawn.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        /// <summary>
        /// Only left and right exist here; Unity's RectOffset also has top and bottom, and exposes
        /// them as properties.
        /// </summary>
        public int left, right;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners live in a delegate field, so a copied UI object starts with none, as in Unity.
    [Serializable]
    public class UnityEvent
    {
        UnityAction calls;
        public void AddListener(UnityAction call) { calls += call; }
        public void RemoveListener(UnityAction call) { calls -= call; }
        public void RemoveAllListeners() { calls = null; }
        public void Invoke()
        {
            if (calls == null) return;
            foreach (UnityAction call in calls.GetInvocationList())
                try { call(); } catch (Exception e) { Engine.ReportException(e); }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        /// <summary>
        /// Nothing in this stub adds to calls, unlike Unity's UnityEvent&lt;T0&gt;, which has
        /// AddListener and RemoveListener like the plain event.
        /// </summary>
        UnityAction<T0> calls;
        public void Invoke(T0 arg0)
        {
            if (calls == null) return;
            foreach (UnityAction<T0> call in calls.GetInvocationList())
                try { call(arg0); } catch (Exception e) { Engine.ReportException(e); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public PointerEventData() { }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float v;
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value
        {
            get { return v; }
            set
            {
                float n = Mathf.Clamp(value, minValue, maxValue);
                if (n == v) return;
                v = n;
                onValueChanged.Invoke(n);
            }
        }
    }

    public class InputField : Selectable { }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 spacing { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
    }
}
