/*
 * A Unity asset, created from the editor's create menu, that lists the recipes, doors, walls and
 * floors given to the player from the start, each by a string identifier. Every list holds a small
 * serializable wrapper class with one string field, so that the editor attribute on that field can
 * offer a picker for the right kind of data.
 */
using System.Collections.Generic;
using MFAttributes;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.PlayerData.Goals
{
    [CreateAssetMenu(fileName = "AlwaysUnlockedList", menuName = "Moonfrost/Progression/Always Unlocked List")]
    public class AlwaysUnlockedList : ScriptableObject
    {
        [field: SerializeField] public List<UnlockedRecipeData> Recipes { get; private set; }
        [field: SerializeField] public List<UnlockedDoorData> Doors { get; private set; }
        [field: SerializeField] public List<UnlockedWallData> Walls { get; private set; }
        [field: SerializeField] public List<UnlockedFloorData> Floors { get; private set; }

        [System.Serializable]
        public class UnlockedRecipeData
        {
            /// <summary>
            /// The recipe type is given as a fully qualified type name string, whereas the wall and
            /// floor wrappers pass the type itself.
            /// </summary>
            [StaticDataId("Moonfrost.Crafting.Data.Objects.CraftingRecipeDefinition")]
            public string Name;
        }

        [System.Serializable]
        public class UnlockedDoorData
        {
            [ItemDefinitionID] public string Id;
        }

        [System.Serializable]
        public class UnlockedWallData
        {
            [StaticDataId(typeof(WallSkin))] public string Id;
        }

        [System.Serializable]
        public class UnlockedFloorData
        {
            [StaticDataId(typeof(FloorSkin))] public string Id;
        }
    }
}
