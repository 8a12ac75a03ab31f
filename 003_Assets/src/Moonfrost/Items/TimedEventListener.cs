/*
 * Runs a timer while this component is enabled and invokes a UnityEvent each time the timer fires
 * and the conditions hold. OnEnable passes the parent module owner to the conditions before
 * starting the timer, and OnDisable stops it.
 */
using Moonfrost.Behaviour;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Moonfrost.Items
{
    public class TimedEventListener : MonoBehaviour
    {
        [SerializeField] protected ConditionList m_conditions = new ConditionList();

        [SerializeField] private Timer m_event;
        private Timer m_eventInstance;
        [SerializeField] private UnityEvent m_onEvent = new UnityEvent();

        private IModuleOwner _owner;

        private void OnEnable()
        {
            _owner = GetComponentInParent<IModuleOwner>();
            
            m_conditions.BroadcastOwner(_owner);
     
            // The timer is copied once and reused across enable cycles, so the serialized m_event
            // itself is never started.
            if (m_eventInstance == null)
            {
                m_eventInstance = m_event.GetCopy();
            }
            
            m_eventInstance.Start(TimedEventHandler);
        }

        private void OnDisable()
        {
            m_eventInstance?.Stop();
        }

        private void TimedEventHandler(TimedEvent timedEvent)
        {
            if (m_conditions.Evaluate(this))
            {
                m_onEvent.Invoke();
            }
        }
    }
}
