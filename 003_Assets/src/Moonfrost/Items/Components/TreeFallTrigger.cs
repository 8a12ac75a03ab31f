/*
 * Standalone procedure that plays a falling animation: it swaps which mesh renderers are shown,
 * then rotates the animation parent about Z with bounce easing.
 */
using Moonfrost.Behaviour;
using Moonfrost.Creatures;
using Moonfrost.Items;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class TreeFallTrigger : StandaloneProcedure
    {
        [SerializeField] private Transform m_destructionAnimParent;
        [SerializeField] private float m_destructionAnimAngle = 90f;
        [SerializeField] private float m_destructionDelay;
        [SerializeField] private MeshRenderer[] m_destructionMeshesToEnable;
        [SerializeField] private MeshRenderer[] m_destructionMeshesToDisable;

        public override void Trigger()
        {
            foreach (var meshRenderer in m_destructionMeshesToEnable)
            {
                meshRenderer.enabled = true;
            }

            foreach (MeshRenderer meshRenderer in m_destructionMeshesToDisable)
            {
                meshRenderer.enabled = false;
            }

            // m_destructionDelay serves as the tween's length in seconds, so the parent swings to
            // m_destructionAnimAngle (90 by default) over that time.
            m_destructionAnimParent.LeanRotateZ(m_destructionAnimAngle, m_destructionDelay).setEaseInOutBounce();
        }
    }
}
