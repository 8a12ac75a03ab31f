/*
 * Holds the callback that BuildingDoorsListView invokes with the chosen door; BuildingDoorView
 * passes its SetDoor method here when it opens the list.
 */
using System;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using UnityEngine;
using UnityEngine.Localization;

namespace Moonfrost.UI.BuildMode
{
    public class BuildingDoorsListViewPayload : UIDataDefinition
    {
        private readonly Action<ClientItemAccessor> _onDoorSelected;
        public Action<ClientItemAccessor> OnDoorSelected => _onDoorSelected;

        public BuildingDoorsListViewPayload(Action<ClientItemAccessor> onDoorSelected)
        {
            _onDoorSelected = onDoorSelected;
        }
    }
}
