// Stand-in for UnityEngine.Events.UnityEvent<T0>.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeAll(l => ((UnityAction<T0>)l)(arg0), new object[] { arg0 });
        }
    }
}
