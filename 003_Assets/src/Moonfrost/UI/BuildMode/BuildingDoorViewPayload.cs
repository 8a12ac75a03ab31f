/*
 * Carries the door picked in the door list into BuildingDoorView as that screen's loader data
 * definition.
 */
using Moonfrost.Items.Data;
using UnityEngine.Localization;

namespace Moonfrost.UI.BuildMode
{
    public class BuildingDoorViewPayload : UIDataDefinition
    {
        private ClientItemAccessor _selectedDoor;
        public ClientItemAccessor SelectedDoor => _selectedDoor;

        public BuildingDoorViewPayload(ClientItemAccessor selectedDoor)
        {
            _selectedDoor = selectedDoor;
        }
    }
}
