using UnityEngine;

namespace Moonfrost.WorldMap.Components
{
    /// <summary>The grid plane shown in build mode, raised to the height being built at.</summary>
    public class GridPlaneComponent : MonoBehaviour
    {
        public void SetEnabled(bool isEnabled)
        {
            gameObject.SetActive(isEnabled);
        }

        /// <summary>
        /// Moves only the world Y position; X and Z are kept.
        /// </summary>
        public void SetHeight(float height)
        {
            Vector3 position = transform.position;
            position.y = height;
            transform.position = position;
        }
    }
}
