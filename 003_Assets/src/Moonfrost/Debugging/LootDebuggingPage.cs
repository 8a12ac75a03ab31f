/*
 * Adds a debug page with a slider bound to the loot pickup radius of the MapLoader's
 * LootItemManager. The slider starts at the current radius, and every change is written straight
 * back to the manager.
 */
using Moonfrost.Services;
using Moonfrost.WorldMap;

namespace Moonfrost.Debugging
{
    public class LootDebuggingPage : UnityDebugSheet.Runtime.Core.Scripts.DefaultDebugPageBase
    {
        public override System.Threading.Tasks.Task Initialize()
        {
            AddLootPickupRadiusSlider();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        private void AddLootPickupRadiusSlider()
        {
            float value = ServiceLocator.Active
                .Get<MapLoader>().LootItemManager.LootPickupRadius;

            // The slider spans 0.1 to 2, so the radius can't be set to zero from here.
            var cell = new UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells.SliderCellModel
                (canSetValueOnClick: true,
                 minValue: 0.1f,
                 maxValue: 2f);

            cell.CellTexts.Text = "Pickup Radius";
            cell.Value = value;
            cell.ValueChanged += OnLootPickupRadiusChanged;

            AddSlider(cell);
        }

        private void OnLootPickupRadiusChanged(float value)
        {
            // The manager is looked up again on each change instead of being cached, so the slider
            // follows whichever MapLoader is registered at that moment.
            ServiceLocator.Active
                .Get<MapLoader>().LootItemManager.LootPickupRadius = value;
        }

        protected override string Title => "Loot";
    }

}
