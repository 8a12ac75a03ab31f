/*
 * Standalone procedure holding weighted item options, weighted position offsets and an optional
 * static item to replace, all set in the inspector. Triggering draws one entry from the item
 * option list through RandomItem.
 */
using System.Collections.Generic;
using CALVAREN.RandomChoice;
using Moonfrost.Behaviour;
using Moonfrost.Creatures;
using Moonfrost.Tags;
using Moonfrost.Tools.RandomChoiceCollections;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class SpawnAtPositionTrigger : StandaloneProcedure
    {
        [SerializeField] private List<WeightedStaticItemOption> m_itemOptions = new List<WeightedStaticItemOption>();

        [Tooltip(
            "If Item To Replace is not set, the new item will placed at the transform position plus random offset from this list")]
        [SerializeField] private List<CALVAREN.RandomChoice.Data.WeightedPositionOption> m_offsets =
            new List<CALVAREN.RandomChoice.Data.WeightedPositionOption>();

        [Tooltip(
            "Can be null. If set, the new item will be placed in the precise position of this static item")]
        [SerializeField] private StaticItem m_itemToReplace;

        public override void Trigger()
        {
            _ = m_itemOptions.RandomItem().Option;
        }
    }
}
