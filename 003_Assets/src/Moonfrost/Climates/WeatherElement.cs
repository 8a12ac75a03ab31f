/*
 * Base for weather effects driven by a Weather state; every hook does nothing by default, so a
 * subclass overrides only the calls it needs.
 */
using UnityEngine;

namespace Moonfrost.Climates
{
    public abstract class WeatherElement : MonoBehaviour
    {
        protected virtual void Awake()
        {}

        public virtual void Enable()
        {}

        public virtual void Disable()
        {}
        
        public virtual void SetStrength(float value)
        {}
        
        public virtual void SetWindDirection(Vector2 value)
        {}
        
        public virtual void WeatherScaleZoom(int m_zoomLevel)
        {}
    }
}
