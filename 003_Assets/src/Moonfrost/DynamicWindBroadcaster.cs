/*
 * Sends a wind impulse. Range, duration and strength come from a DynamicWindParamsSO, and the
 * source is this object's current world position. All four go into a DynamicWindMessage that is
 * assigned to a serialized DynamicWindProperty.
 */
using UnityEngine;

namespace Moonfrost
{
    public class DynamicWindBroadcaster : MonoBehaviour
    {
        [SerializeField]
        DynamicWindProperty m_dynamicWindProperty;

        public void DynamicWindImpulse(DynamicWindParamsSO m_windDeatilsSO)
        {
            m_dynamicWindProperty.Value = new DynamicWindMessage
                                              {
                                                  Range = m_windDeatilsSO.DynamicWindRange,
                                                  Duration = m_windDeatilsSO.DynamicWindDuration,
                                                  Strength = m_windDeatilsSO.DynamicWindStrength,
                                                  Source = transform.position,
                                              };
        }
    }
}
