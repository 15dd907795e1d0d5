// Stand-in for UnityEngine.UI, .Audio, .Video and .Events: the UI controls keep their values and
// raise their change events as Unity's do; the mixer keeps its floats; the video only plays.
// Unity can't run here; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (var c in calls.ToList()) c(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg) { foreach (var c in calls.ToList()) c(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour { public Color color = Color.white; }
    public class Image : Graphic
    {
        public Sprite sprite, overrideSprite;
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }
    public class RawImage : Graphic { }
    public class Text : Graphic { public string text = ""; }

    public class Selectable : Behaviour { public bool interactable = true; }
    public class Button : Selectable { }
    public class Scrollbar : Selectable
    {
        float position;
        public float value { get => position; set => position = Mathf.Clamp01(value); }
    }

    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        float v;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        /// <summary>
        /// The value is stored unclamped in this stub, unlike Unity's Slider, which clamps it to
        /// minValue and maxValue before it compares and raises onValueChanged.
        /// </summary>
        public float value { get => v; set { if (v == value) return; v = value; onValueChanged.Invoke(value); } }
    }

    public class Dropdown : Selectable
    {
        public class OptionData { public string text; }
        int v;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        /// <summary>Not clamped to the options.</summary>
        public int value { get => v; set { if (v == value) return; v = value; onValueChanged.Invoke(value); } }
        /// <summary>Also sets the value back to 0, without a change event, as Unity's does.</summary>
        public void ClearOptions() { options.Clear(); v = 0; }
        public void AddOptions(List<string> texts) { options.AddRange(texts.Select(t => new OptionData { text = t })); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true returned in this stub, unlike Unity, which returns false for
        /// a name that is not an exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }
}
