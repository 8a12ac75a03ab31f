using UnityEngine;

namespace Moonfrost.Items
{
    public class ParentIndependentRotation : MonoBehaviour
    {
        Quaternion m_startingRotation;
        
        // Start is called before the first frame update
        void Start()
        {
            m_startingRotation = transform.rotation;
        }

        /// <summary>
        /// Restores the world rotation captured in Start after every Update, cancelling inherited
        /// parent rotation.
        /// </summary>
        void LateUpdate()
        {
            transform.rotation = m_startingRotation;
        }
    }
}
