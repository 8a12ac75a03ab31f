// Stand-in for the engine's asset types: blank placeholders that keep the values they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D()
        {
        }

        /// <summary>
        /// Does nothing, whereas the real Apply uploads pending pixel changes to the GPU; this
        /// texture holds no pixels.
        /// </summary>
        public void Apply()
        {
        }
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height, UnityEngine.Experimental.Rendering.GraphicsFormat colorFormat,
            UnityEngine.Experimental.Rendering.GraphicsFormat depthStencilFormat)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; set; }
        public int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(RenderTextureDescriptor desc)
        {
            width = desc.width;
            height = desc.height;
        }

        public FilterMode filterMode { get; set; }
        public bool enableRandomWrite { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTexture()
        {
        }

        /// <summary>
        /// Reports success without allocating anything, and Release below frees nothing.
        /// </summary>
        public bool Create() => true;

        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Vector3[] normals { get; set; }
        public Vector2[] uv { get; set; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, object> _globals = new Dictionary<int, object>();

        /// <summary>
        /// Always returns a new Shader, even for a name that matches no shader, whereas the real
        /// Find returns null then.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                id = _ids.Count + 1;
                _ids[name] = id;
            }
            return id;
        }

        public static void SetGlobalFloat(int id, float value) => _globals[id] = value;
        public static void SetGlobalFloat(string name, float value) => SetGlobalFloat(PropertyToID(name), value);
        public static void SetGlobalTexture(string name, Texture value) => _globals[PropertyToID(name)] = value;
        public static void SetGlobalInteger(int id, int value) => _globals[id] = value;
        public static void SetGlobalInteger(string name, int value) => SetGlobalInteger(PropertyToID(name), value);
        public static int GetGlobalInteger(int id) => _globals.TryGetValue(id, out object v) ? (int)v : 0;
        public static int GetGlobalInteger(string name) => GetGlobalInteger(PropertyToID(name));
        public static void SetGlobalVector(int id, Vector4 value) => _globals[id] = value;
        public static void SetGlobalVector(string name, Vector4 value) => SetGlobalVector(PropertyToID(name), value);
        public static void SetGlobalVectorArray(int id, Vector4[] values) => _globals[id] = values;
        public static void SetGlobalVectorArray(string name, Vector4[] values) => SetGlobalVectorArray(PropertyToID(name), values);
        public static void SetGlobalVectorArray(int id, List<Vector4> values) => _globals[id] = values.ToArray();
        public static Vector4[] GetGlobalVectorArray(int id) => _globals.TryGetValue(id, out object v) ? (Vector4[])v : null; // null until set, as in the engine
        public static Vector4[] GetGlobalVectorArray(string name) => GetGlobalVectorArray(PropertyToID(name));
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> _properties = new Dictionary<int, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>
        /// Copies only the shader and colour; values set through SetFloat, SetColor and the like
        /// are not carried over, unlike the real copy constructor.
        /// </summary>
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
        }

        public Material()
        {
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public void SetFloat(int id, float value) => _properties[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(string name) => _properties.TryGetValue(Shader.PropertyToID(name), out object v) ? (float)v : 0f;
        public void SetColor(int id, Color value) => _properties[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetVector(string name, Vector4 value) => _properties[Shader.PropertyToID(name)] = value;
        public void SetInt(string name, int value) => _properties[Shader.PropertyToID(name)] = value;

        public void EnableKeyword(string keyword)
        {
        }

        public void DisableKeyword(string keyword)
        {
        }

        public void SetShaderPassEnabled(string passName, bool enabled)
        {
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class TextAsset : Object
    {
        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; set; } = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class RuntimeAnimatorController : Object
    {
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = Array.Empty<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>
        /// Returns a straight line, whereas the real EaseInOut sets flat tangents at both ends for
        /// an S-shaped curve.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            Linear(timeStart, valueStart, timeEnd, valueEnd);

        public int length => keys.Length;

        /// <summary>
        /// Uses straight lines between keys and ignores the tangents the real curve uses: keys
        /// (0,0) and (2,10) evaluated at time 0.5 give 2.5.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return Mathf.Lerp(a.value, b.value, Mathf.InverseLerp(a.time, b.time, time));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Always white, whereas the real Gradient blends its colour keys.
        /// </summary>
        public Color Evaluate(float time) => Color.white;
    }
}
