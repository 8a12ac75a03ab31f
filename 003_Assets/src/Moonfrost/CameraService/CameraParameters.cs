/*
 * Holds the follow camera's tunable settings as a ScriptableObject asset. It also defines two
 * serializable helpers: a world-bounds rectangle and a set of occlusion raycast settings.
 * CameraBehaviour reads these values in Initialize and in its follow loop.
 */
using System;
using UnityEngine;

namespace Moonfrost.CameraService
{
    [CreateAssetMenu(fileName = "CameraParametras", menuName = "CameraSettings/CreateCameraParametras", order =1)]
    public class CameraParameters : ScriptableObject
    {
        /// <summary>
        /// Holds the full size; Initialize halves it before the dead-zone test uses it.
        /// </summary>
        [SerializeField]
        [Tooltip("Width and Height of the dead-zone in which players can move wihout the camera following them")]
        public Vector2 playerDeadZone;
        
        [SerializeField]
        [Tooltip("Time that camera will Accelerate to MaxSpeed")] 
        public float accelerationTime;

        [SerializeField]
        [Tooltip("Time that camera will Deccelerate to 0")] 
        public float decelerationTime;

        [SerializeField]
        [Tooltip("Well, Maximum Speed of camera, thats it")] 
        public float maxSpeed;
        
        /// <summary>
        /// Length of the look-ahead offset along the target's forward direction, applied before
        /// verticalModifier scales one diagonal of it.
        /// </summary>
        [SerializeField]
        [Tooltip("Maximum distance of the camera's offset")] 
        [Range(0f, 10f)]
        public float offsetDistance;
        
        /// <summary>
        /// Added to both world x and z of the tracked point, not to its height.
        /// </summary>
        [SerializeField]
        [Tooltip("The offset from characters body, where 0 is the legs, and 1 is center of body")] 
        [Range(-5f, 5f)]
        public float characterOffset;

        [SerializeField]
        [Tooltip("From which distance, far away is TOO far")] 
        public float tooFarDistance;
        
        [SerializeField]
        [Tooltip("# of seconds the camera remains in place when player is in deadzone, before paning on him")] 
        public float idleTime;
        
        /// <summary>
        /// After a 45 degree turn, scales one diagonal component of the look-ahead offset; 1 leaves
        /// the offset unchanged and 0 removes that component.
        /// </summary>
        [SerializeField]
        [Tooltip("Modifier that will be applied on vertical axis")] 
        public float verticalModifier;

        [SerializeField]
        [Tooltip("# of scale to zoom in/out each time pressing zoom key")]
        public float zoomSize;

        [SerializeField]
        [Tooltip("Sets whether the camera should stop following when the player is using an item")]
        public bool pauseFollowOnUse;
        
        [SerializeField]
        [Tooltip("Enable Debug Functionality")] 
        public bool debug;

        /// <summary>
        /// Passed to CameraOcclusionChecker when Initialize first builds it.
        /// </summary>
        [Tooltip("Default occlusion parameters")]
        public OcclusionParameters occlusionParameters;

        [Tooltip("Occlusion Parameters overriden for build mode")]
        public OcclusionParameters buildModeOcclusionParameters;
    }

    [Serializable]
    public class WorldRect
    {
        [SerializeField]
        public Vector2 topLeft;
        [SerializeField]
        public Vector2 bottomRight;

        /// <summary>
        /// Bounds are strict, so a point exactly on an edge counts as outside. topLeft.y must be
        /// the larger y: with topLeft (0,100) and bottomRight (100,0), y 50 is inside but y 100 is
        /// not. The follow loop passes world z as this y.
        /// </summary>
        public bool IsXInside(float pointX) { return pointX>topLeft.x && pointX<bottomRight.x;  }
        public bool IsYInside(float pointY) { return pointY<topLeft.y && pointY>bottomRight.y; }
    }

    [Serializable]
    public class OcclusionParameters
    {
        [Tooltip("Layer mask for what objects should be checked for occlusion")]
        public LayerMask occlusionLayerMask;

        [Tooltip("Y offset for the occlusion raycast")]
        public float yOffset;

        [Tooltip("Look ahead distance for the occlusion raycast")]
        public float buildingLookAhead;
    }

}
