using Moonfrost.Items;

namespace Moonfrost.WorldMap
{
    /// <summary>Exceptions to the placement rules for plants that grow back.</summary>
    public static class Hacks
    {
        // A plant is regrowing when it stands at the stage its definition returns to after a harvest.
        private static bool IsRegrowing(IContainer container, out Plant plant)
        {
            // Content that is not a Plant, or a null container, never counts as regrowing.
            plant = container?.Content as Plant;
            return plant != null && plant.PlantDefinition != null
                && !string.IsNullOrEmpty(plant.PlantDefinition.RegrowthStageItemId)
                && plant.Definition?.Id == plant.PlantDefinition.RegrowthStageItemId;
        }

        public static bool CanPlaceItemOverPlant(IContainer container)
        {
            return IsRegrowing(container, out _);
        }

        public static bool ClearContentIfRegrowthStage(Space target)
        {
            if (!IsRegrowing(target, out var plant))
            {
                return false;
            }

            // Only a plant at its regrowth stage is released. The return value tells the caller
            // whether the space was cleared.
            plant.Release();
            return true;
        }

        // The combo status overlay shows only while the plant stands in its container.
        public static void CheckComboOverlayStatus(Plant plant)
        {
            if (plant.ComboStatusOverlay != null)
            {
                bool placed = plant.Container != null && plant.Container.Content == plant;
                // SetActive is called only when the state actually changes.
                if (plant.ComboStatusOverlay.activeSelf != placed)
                {
                    plant.ComboStatusOverlay.SetActive(placed);
                }
            }
        }

        public static void ReleaseComboOverlay(Plant plant)
        {
            if (plant.ComboStatusOverlay != null)
            {
                UnityEngine.Object.Destroy(plant.ComboStatusOverlay);
                // Set to null so the null checks in these methods skip the overlay from now on.
                plant.ComboStatusOverlay = null;
            }
        }
    }
}
