/*
 * Event data carrying the Plant instance that was planted, fixed at construction.
 */
using Moonfrost.Items;

namespace GameEvent
{
    public class PlantPlantedEventArgs
    {
        public Plant Plant { get; }

        public PlantPlantedEventArgs(Plant plant)
        {
            Plant = plant;
        }
    }
}
