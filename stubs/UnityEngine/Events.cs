// Stand-in for Unity's engine: UnityEngine.Events (UnityAction, UnityEvent).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) _listeners.Add(call); }

        public void RemoveAllListeners() { _listeners.Clear(); }

        /// <summary>Calls the listeners in the order they were added (as they were when Invoke began).</summary>
        public void Invoke()
        {
            foreach (var call in _listeners.ToArray()) call();
        }
    }
}
