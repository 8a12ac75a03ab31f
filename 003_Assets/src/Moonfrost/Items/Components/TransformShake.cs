/*
 * Standalone procedure that shakes a target's scale on trigger, tweening it toward m_strength over
 * m_time seconds with LeanTween's shake easing.
 */
using Moonfrost.Behaviour;
using Moonfrost.Creatures;
using Moonfrost.Items;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class TransformShake : StandaloneProcedure
    {
        [SerializeField] private GameObject m_target;
        [SerializeField] private float m_time = 0.5f;
        [SerializeField] private Vector3 m_strength = Vector3.one;

        public override void Trigger()
        {
            LeanTween.scale(m_target, m_strength, m_time).setEaseShake();
        }
    }
}
