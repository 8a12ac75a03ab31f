using UnityEngine;

namespace Moonfrost.Configurations
{
    /// <summary>
    /// One asset collecting the layer masks used by physics queries, so every system reads the same
    /// definitions.
    /// </summary>
    [CreateAssetMenu(fileName = "PhysicalLayerConfig",
                    menuName = "Configurations/CreatePhysicalLayersConfig",
                    order = 1)]
    public class PhysicsMaskLayers : ScriptableObject
    {
        public LayerMask maskTargetable;      // mask of Layers able to be targeted
        public LayerMask maskGround;          // mask of Layers of landscape, floors, roofs, floating platforms and walls (except rocks)
        public LayerMask maskTerrainOnly;     // mask of Layers of landscape
        public LayerMask maskWalls;           // masks of Layer of walls - including Default to account for some art mistakes
        public LayerMask maskWallBuilding;    // masks of Layer of walls - including Default to account for some art mistakes
        public LayerMask maskDoorPlacement;      // masks of Layer able to hold a door
        public LayerMask maskFloor;           // masks of Layer of floors and normal floors (floor layers and favorable floor layers
        public LayerMask maskDemolishing;     // mask of placed objects that can be demolished
        public LayerMask maskCreatures;
        public LayerMask maskPlayer;
        public LayerMask maskItemPlacement;   // mask of Layers able to receive (ground) item
        public LayerMask maskItemNoWallsPlacement;   // mask of Layers able to receive (ground/Wall) item that does not need to be near a wall
        public LayerMask maskBuildModeOcclusion; // Objects that will be faded during build mode
        public LayerMask maskItemSelection;   // masks of Layer able to receive (ground) item, selection of room content
        /// <summary>
        /// Static, so it is not serialized and cannot be edited on the asset. It is a layer index,
        /// not a mask: the mask is 1 &lt;&lt; 7 = 128.
        /// </summary>
        public static int layerCharacter = 7; 
        public LayerPriority[] interactionLayerPriority;
    }
}
