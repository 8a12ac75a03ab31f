/*
 * Behaviour with a public method that plays a configured screen shake. The trigger is built in
 * Awake from the shake data, delay and this transform, so callers must wait until Awake has run.
 */
using Moonfrost.UI.Structures;
using Moonfrost.UI.Behaviour;
using UnityEngine;

namespace Moonfrost.UI
{
    public class ShakeTriggerProcedure : MonoBehaviour
    {
        [SerializeField] private ShakeDataAsset _shakeData;
        [SerializeField] private float _delay;

        private ShakeTrigger _trigger;

        private void Awake()
        {
            _trigger = new ShakeTrigger(_shakeData, _delay, transform);
        }

        public void TriggerScreenShake()
        {
            _trigger.TriggerScreenShake();
        }
    }
}
