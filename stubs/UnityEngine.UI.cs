// Stand-in for Unity's scene and UI components, TextMeshPro's text and UnityEvent: plain holders of
// the state that the project sets and reads; nothing is drawn or played.
using System;

namespace UnityEngine
{
    public class Camera : Component
    {
    }

    public class Canvas : Component
    {
    }

    public class AudioSource : Component
    {
        public bool mute;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;

        public void Invoke() => _calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> _calls;

        public void AddListener(UnityAction<T0> call) => _calls += call;

        public void Invoke(T0 arg0) => _calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : Component
    {
        public readonly UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class Toggle : Component
    {
        public readonly UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private bool _isOn = true;

        /// <summary>A change raises onValueChanged, as in Unity.</summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
