// Stand-in for UnityEngine.Rendering volumes and UnityEngine.Rendering.Universal post effects (URP): values are kept, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeParameter<T>
    {
        public VolumeParameter(T value = default, bool overrideState = false)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        public T value { get; set; }
        public bool overrideState { get; set; }
    }

    public class ClampedFloatParameter : VolumeParameter<float>
    {
        /// <summary>
        /// min and max are dropped, so the value is never clamped, unlike Unity, which clamps it to
        /// that range.
        /// </summary>
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active { get; set; } = true;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent each in components)
            {
                if (each is T match)
                {
                    component = match;
                    return true;
                }
            }
            component = null;
            return false;
        }

        /// <summary>
        /// overrides is ignored, unlike Unity, which sets every parameter's override state when it
        /// is true. Adding a second component of the same type is also accepted.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            T component = CreateInstance<T>();
            components.Add(component);
            return component;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum DepthOfFieldMode
    {
        Off,
        Gaussian,
        Bokeh
    }

    public class DepthOfFieldModeParameter : VolumeParameter<DepthOfFieldMode>
    {
        public DepthOfFieldModeParameter(DepthOfFieldMode value, bool overrideState = false) : base(value, overrideState)
        {
        }
    }

    public class DepthOfField : VolumeComponent
    {
        public DepthOfFieldModeParameter mode = new DepthOfFieldModeParameter(DepthOfFieldMode.Off);
        public ClampedFloatParameter focalLength = new ClampedFloatParameter(50f, 1f, 300f);
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None,
        R16G16B16A16_UNorm,
        D16_UNorm
    }
}
