/*
 * Procedure that adds or removes one tag on the nearest tag container on this object or its
 * parents, reporting whether the change succeeded.
 */
using Moonfrost.Tags;
using Moonfrost.Behaviour;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class SetTagProcedure : Procedure
    {
        [SerializeField] private Tag m_tag;
        [SerializeField] private bool m_enable;

        public override bool Evaluate(object target)
        {
            var tagContainer = GetComponentInParent<ITagContainer>();
            if (tagContainer == null)
            {
                // With no container there is nothing to change, so evaluation fails.
                return false;
            }

            return m_enable ? tagContainer.AddTag(m_tag) : tagContainer.RemoveTag(m_tag);
        }
    }
}
