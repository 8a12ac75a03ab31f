// Stand-in for UnityEngine.Events.UnityEventBase: runtime listeners plus persistent calls, really invoked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        private readonly List<Delegate> _listeners = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return _persistentCalls?.Count ?? 0;
        }

        public void AddPersistentCall(PersistentCall call)
        {
            (_persistentCalls ??= new List<PersistentCall>()).Add(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        /// <summary>Number of runtime listeners (for the console player).</summary>
        public int ListenerCount => _listeners.Count;

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
            {
                _listeners.Add(listener);
            }
        }

        /// <summary>
        /// Drops only the last matching listener; Unity's RemoveListener drops every match.
        /// </summary>
        protected void RemoveDelegate(Delegate listener)
        {
            int index = _listeners.FindLastIndex(l => l.Equals(listener));
            if (index >= 0)
            {
                _listeners.RemoveAt(index);
            }
        }

        protected void InvokeAll(Action<Delegate> callListener, object[] args)
        {
            if (_persistentCalls != null)
            {
                foreach (var call in _persistentCalls.ToArray())
                {
                    call?.Invoke(args);
                }
            }
            foreach (var listener in _listeners.ToArray())
            {
                callListener(listener);
            }
        }
    }
}
