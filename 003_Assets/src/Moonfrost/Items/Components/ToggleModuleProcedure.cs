/*
 * Standalone procedure that activates or deactivates the configured module's GameObject on
 * trigger, depending on m_turnOn.
 */
using Moonfrost.Behaviour;
using Moonfrost.Creatures;
using Moonfrost.Items;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class ToggleModuleProcedure : StandaloneProcedure
    {
        [SerializeField] private Module m_module;

        [SerializeField] private bool m_turnOn;
        public override void Trigger()
        {
            m_module.gameObject.SetActive(m_turnOn);
        }
    }
}
