/*
 * Serializable lists of the recipe, door, wall and floor identifiers that one goal unlocks. The
 * editor attributes are placed on each auto-property's backing field, so Unity serializes the
 * fields and shows data pickers for them.
 */
using System.Collections.Generic;
using MFAttributes;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.PlayerData.Goals
{
    [System.Serializable]
    public class GoalUnlockCollection
    {
        [field: SerializeField] [field: StaticDataId("Moonfrost.Crafting.Data.Objects.CraftingRecipeDefinition")]
        public List<string> Recipes { get; private set; } = default;

        [field: SerializeField] [field: ItemDefinitionID]
        public List<string> Doors { get; private set; } = default;

        [field: SerializeField] [field: StaticDataId(typeof(WallSkin))]
        public List<string> Walls { get; private set; } = default;

        [field: SerializeField] [field: StaticDataId(typeof(FloorSkin))]
        public List<string> Floors { get; private set; } = default;

        /// <summary>
        /// True only when all four lists are empty. It reads Count on every list, so it relies on
        /// the lists having been filled in by deserialization.
        /// </summary>
        public bool IsEmpty => Recipes.Count == 0
                               && Doors.Count == 0
                               && Walls.Count == 0
                               && Floors.Count == 0;
    }
}
