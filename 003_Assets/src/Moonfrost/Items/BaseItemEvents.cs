/*
 * Groups the UnityEvent hooks an item raises around a use or interact action: the action being
 * prevented, a start that succeeded or failed, each repeat of a continuous use, and completion.
 * Each field starts as a new event, so listeners can be added without null checks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Moonfrost.Items
{
    [System.Serializable]
    public class BaseItemEvents
    {
        [Tooltip("Fires when a Use or Interact action was prevented by its components.")]
        public UnityEvent OnUsePrevented = new UnityEvent();

        [Tooltip("Fires when an item is being successfully Used or Interacted with.")]
        [FormerlySerializedAs("OnUsed")]
        [FormerlySerializedAs("OnUseStarted")]
        public UnityEvent OnUseStartedSuccessful = new UnityEvent();
        
        [Tooltip("Fires when an item is being Used or Interacted with and failed.")]
        public UnityEvent OnUseStartedFailed = new UnityEvent();

        [Tooltip("Fires when a continuous use item is being reused")]
        public UnityEvent OnUseLoop = new UnityEvent();

        [Tooltip("Fires when the item's Use or Interact action has completed")]
        public UnityEvent OnUseFinished = new UnityEvent();
    }
}
