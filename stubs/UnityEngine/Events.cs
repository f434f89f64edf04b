// Stand-in for the Unity engine (UnityEngine.Events): events that hold plain lists of listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A list of parameterless listeners called in the order they were added.</summary>
    [System.Serializable]
    public class UnityEvent
    {
        [SerializeField] private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        /// <summary>Calls every listener; a listener may add or remove listeners while it runs.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray())
                call();
        }
    }

    /// <summary>A list of listeners taking one argument.</summary>
    [System.Serializable]
    public class UnityEvent<T0>
    {
        [SerializeField] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _listeners.ToArray())
                call(arg0);
        }
    }
}
