// Stand-in for the game engine's UI (UnityEngine.UI, UnityEngine.Events, TMPro) and the scene namespace.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) Engine.Guard(() => a()); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToArray()) Engine.Guard(() => a(arg)); }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Holds the namespace the game imports; no member of it is called.</summary>
    internal static class SceneManager { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        internal override void OnCloned(Component original) => onClick = new UnityEvent();
    }

    /// <summary>Setting text also sets its text component, the child the game reads.</summary>
    public class InputField : Behaviour
    {
        public Text textComponent;
        string value = "";
        public string text { get => value; set { this.value = value; if (textComponent) textComponent.text = value; } }
        /// <summary>
        /// Select does nothing in this stub, unlike Unity, where it makes the field the event
        /// system's selected object.
        /// </summary>
        public void Select() { }
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// minValue and maxValue are plain fields in this stub, so changing them does not clamp
        /// value again, unlike Unity's Slider, whose setters do.
        /// </summary>
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float current;
        public float value
        {
            get => current;
            set
            {
                float v = Math.Clamp(wholeNumbers ? MathF.Round(value) : value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Behaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool on;
        public bool isOn { get => on; set { if (value == on) return; on = value; onValueChanged.Invoke(value); } }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public void SetText(string value) => text = value;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
