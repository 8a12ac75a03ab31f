/*
 * Holds the callback that BuildingFloorSkinListView invokes with the floor skin the player picks,
 * passed in as that screen's loader data definition.
 */
using System;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using UnityEngine;
using UnityEngine.Localization;

namespace Moonfrost.UI.BuildMode
{
    public class BuildingFloorSkinListPayload : UIDataDefinition
    {
        private readonly Action<FloorSkin> _onFloorSkinSelected;
        public Action<FloorSkin> OnFloorSkinSelected => _onFloorSkinSelected;

        public BuildingFloorSkinListPayload(Action<FloorSkin> onFloorSkinSelected)
        {
            _onFloorSkinSelected = onFloorSkinSelected;
        }
    }
}
