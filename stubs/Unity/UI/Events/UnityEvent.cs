// Stand-in for UnityEngine.Events.UnityEvent (no argument).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            InvokeAll(l => ((UnityAction)l)(), Array.Empty<object>());
        }
    }
}
