// Stand-in for the engine's built-in components (renderers, colliders, camera, animator, audio, particles):
// they keep the values they are given and do nothing else.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = { new Material() };

        public bool enabled { get; set; } = true;
        public Bounds bounds { get; set; }
        public int sortingOrder { get; set; }

        /// <summary>
        /// Reading material returns the stored instance itself, so material and sharedMaterial are
        /// the same object. In Unity, reading material gives the renderer its own copy, so changes
        /// to it don't reach other renderers.
        /// </summary>
        public Material material
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set => _materials = new[] { value };
        }

        public Material sharedMaterial
        {
            get => material;
            set => material = value;
        }

        public Material[] materials
        {
            get => _materials;
            set => _materials = value;
        }

        public Material[] sharedMaterials
        {
            get => _materials;
            set => _materials = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        [field: SerializeField]
        public bool isTrigger { get; set; }
        /// <summary>
        /// This is always a one-unit box at the transform position, whatever the collider's shape,
        /// size or scale. Unity gives the world bounds of the actual shape. MeshCollider and plain
        /// Collider fall back to this box in Box below.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; }
        [field: SerializeField]
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; }
        [field: SerializeField]
        public float radius { get; set; } = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; }
        [field: SerializeField]
        public float radius { get; set; } = 0.5f;
        [field: SerializeField]
        public float height { get; set; } = 2f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;

        /// <summary>
        /// AddForce and AddTorque have empty bodies, so velocity and angularVelocity never change
        /// from them. In Unity they push the body during the physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
        }

        /// <summary>
        /// The transform moves at once. Unity moves a kinematic body to the position during the
        /// next physics update.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    /// <summary>Moves its transform by exactly what it is told; it stands on the ground (no physics).</summary>
    public class CharacterController : Collider
    {
        public Vector3 velocity { get; private set; }
        public bool isGrounded => true;
        [field: SerializeField]
        public float height { get; set; } = 2f;
        [field: SerializeField]
        public float radius { get; set; } = 0.5f;
        [field: SerializeField]
        public Vector3 center { get; set; }
        public float stepOffset { get; set; }
        public float slopeLimit { get; set; }

        public CollisionFlags Move(Vector3 motion)
        {
            // The vertical part of motion is dropped, so the controller never rises or falls. Move
            // always reports Below. Unity applies all three axes against colliders and reports the
            // contacts it actually hit.
            var flat = new Vector3(motion.x, 0f, motion.z);
            transform.position += flat;
            velocity = Time.deltaTime > 0f ? flat / Time.deltaTime : Vector3.zero;
            return CollisionFlags.Below;
        }

        public bool SimpleMove(Vector3 speed)
        {
            Move(speed * Time.deltaTime);
            return true;
        }
    }

    /// <summary>Raycasts and trigger contacts against the colliders' shapes (boxes, spheres; capsules as boxes); no dynamics.</summary>
    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -1) => Raycast(ray, out _, maxDistance, layerMask);

        /// <summary>The hits nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                // Trigger colliders are skipped on every ray. In Unity, rays hit triggers by
                // default (Physics.queriesHitTriggers). Each hit's normal is the reversed ray
                // direction, not the surface normal Unity reports.
                if (c.enabled && !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0 && Hit(c, ray, out float distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance), normal = -ray.direction });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static void SyncTransforms()
        {
        }

        /// <summary>The physics step: OnTriggerEnter/OnTriggerExit for pairs with a trigger and a rigidbody or character controller.</summary>
        internal static void StepTriggers()
        {
            Collider[] all = Array.FindAll(Object.FindObjectsOfType<Collider>(), c => c.enabled);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if ((a.isTrigger || b.isTrigger) && (a.attachedRigidbody == null || a.attachedRigidbody != b.attachedRigidbody) && (Moves(a) || Moves(b)) && Overlap(a, b))
                    {
                        now.Add((a, b));
                        if (!_touching.Contains((a, b)))
                        {
                            Send(a, b, "OnTriggerEnter");
                        }
                    }
                }
            }
            foreach ((Collider a, Collider b) in _touching)
            {
                if (!now.Contains((a, b)) && a != null && b != null)
                {
                    Send(a, b, "OnTriggerExit");
                }
            }
            _touching.Clear();
            _touching.UnionWith(now);
        }

        private static bool Moves(Collider c) => c is CharacterController || c.attachedRigidbody != null;

        private static void Send(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour m in a.GetComponents<MonoBehaviour>())
            {
                PlayerLoopRunner.Invoke(m, message, b);
            }
            foreach (MonoBehaviour m in b.GetComponents<MonoBehaviour>())
            {
                PlayerLoopRunner.Invoke(m, message, a);
            }
        }

        private static bool Sphere(Collider c, out Vector3 centre, out float radius)
        {
            Vector3 s = c.transform.lossyScale;
            radius = c is SphereCollider sphere ? sphere.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))) : 0f;
            centre = c is SphereCollider sc ? c.transform.TransformPoint(sc.center) : Vector3.zero;
            return c is SphereCollider;
        }

        private static Bounds Box(Collider c)
        {
            Vector3 s = c.transform.lossyScale;
            switch (c)
            {
                case BoxCollider box:
                    return new Bounds(c.transform.TransformPoint(box.center), Vector3.Scale(box.size, s));
                case CapsuleCollider cap:
                    return new Bounds(c.transform.TransformPoint(cap.center), Vector3.Scale(new Vector3(cap.radius * 2f, cap.height, cap.radius * 2f), s));
                case CharacterController cc:
                    return new Bounds(c.transform.TransformPoint(cc.center), Vector3.Scale(new Vector3(cc.radius * 2f, cc.height, cc.radius * 2f), s));
                default:
                    return c.bounds;
            }
        }

        private static bool Overlap(Collider a, Collider b)
        {
            if (Sphere(a, out Vector3 ca, out float ra))
            {
                return Sphere(b, out Vector3 cb, out float rb) ? Vector3.Distance(ca, cb) <= ra + rb : Vector3.Distance(Box(b).ClosestPoint(ca), ca) <= ra;
            }
            return Sphere(b, out _, out _) ? Overlap(b, a) : Box(a).Intersects(Box(b));
        }

        private static bool Hit(Collider c, Ray ray, out float distance)
        {
            distance = 0f;
            if (Sphere(c, out Vector3 centre, out float radius))
            {
                Vector3 m = ray.origin - centre;
                float bDot = Vector3.Dot(m, ray.direction), cDot = Vector3.Dot(m, m) - radius * radius;
                float disc = bDot * bDot - cDot;
                // A ray that starts inside a sphere passes this test and the next line clamps its
                // distance to 0. The box test likewise starts near at 0, so a ray from inside a
                // box also hits at distance 0. Unity does not report the collider a ray starts
                // inside.
                if (cDot > 0f && bDot > 0f || disc < 0f)
                {
                    return false;
                }
                distance = Mathf.Max(0f, -bDot - Mathf.Sqrt(disc));
                return true;
            }
            Bounds box = Box(c);
            float near = 0f, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = ray.origin[axis], d = ray.direction[axis], min = box.min[axis], max = box.max[axis];
                if (Mathf.Abs(d) < 1e-6f)
                {
                    if (o < min || o > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far)
                {
                    return false;
                }
            }
            distance = near;
            return true;
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    /// <summary>An orthographic-or-perspective camera that maps points with its transform; nothing is drawn.</summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                // If no enabled camera is tagged MainCamera, this falls back to any enabled
                // camera. Unity returns null in that case.
                return System.Array.Find(cameras, c => c.enabled && c.CompareTag("MainCamera")) ?? System.Array.Find(cameras, c => c.enabled);
            }
        }

        // Serialized as in the engine, so an instantiated camera keeps its projection settings.
        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private bool _orthographic;
        [SerializeField] private float _fieldOfView = 60f;
        [SerializeField] private float _nearClipPlane = 0.3f;
        [SerializeField] private float _farClipPlane = 1000f;

        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }
        public bool orthographic { get => _orthographic; set => _orthographic = value; }
        public float nearClipPlane { get => _nearClipPlane; set => _nearClipPlane = value; }
        public float farClipPlane { get => _farClipPlane; set => _farClipPlane = value; }
        public float aspect => (float)Screen.width / Screen.height;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Matrix4x4 projectionMatrix { get; set; }
        // A projection the game sets (an orthographic matrix) sizes the view instead of orthographicSize, as in the engine.
        private float OrthoHalfHeight => projectionMatrix.m11 != 0f ? 1f / projectionMatrix.m11 : orthographicSize;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float halfHeight = orthographic ? OrthoHalfHeight : Mathf.Max(local.z, 0.0001f) * Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ScreenPointToRay(position).GetPoint(position.z);

        public Ray ScreenPointToRay(Vector3 position)
        {
            float vx = position.x / Screen.width - 0.5f, vy = position.y / Screen.height - 0.5f;
            if (orthographic)
            {
                Vector3 origin = transform.TransformPoint(new Vector3(vx * 2f * OrthoHalfHeight * aspect, vy * 2f * OrthoHalfHeight, 0f));
                return new Ray(origin, transform.forward);
            }
            float halfHeight = Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            var dir = new Vector3(vx * 2f * halfHeight * aspect, vy * 2f * halfHeight, 1f);
            return new Ray(transform.position, transform.TransformDirection(dir));
        }

        public void Render()
        {
        }
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public LightType type { get; set; }
        public float range { get; set; } = 10f;
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; set; }
        public int tagHash { get; set; }
        public float length { get; set; }
        internal string Name { get; set; }

        public bool IsName(string name) => Name == name;
    }

    /// <summary>Keeps the parameters it is given and the state it was told to play.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private string _state;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>
        /// The id comes from string.GetHashCode, not Unity's hash. Numeric ids copied from the
        /// engine won't match names hashed here.
        /// </summary>
        public static int StringToHash(string name) => name?.GetHashCode() ?? 0;

        /// <summary>
        /// A trigger stays true until ResetTrigger is called. In Unity, a transition that uses a
        /// trigger also clears it.
        /// </summary>
        public void SetTrigger(string name) => _parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => _parameters[id] = true;
        public void ResetTrigger(string name) => _parameters[StringToHash(name)] = false;
        public void SetBool(string name, bool value) => _parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => _parameters[id] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(StringToHash(name), out object v) && (bool)v;
        public void SetFloat(string name, float value) => _parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public float GetFloat(string name) => _parameters.TryGetValue(StringToHash(name), out object v) ? (float)v : 0f;
        public void SetInteger(string name, int value) => _parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => _parameters[id] = value;
        public int GetInteger(string name) => _parameters.TryGetValue(StringToHash(name), out object v) ? (int)v : 0;
        public void Play(string stateName) => _state = stateName;
        public void Play(string stateName, int layer) => _state = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => _state = stateName;

        /// <summary>
        /// The layer is ignored and normalizedTime is always 1, as if the played state had just
        /// finished. tagHash and length stay 0. Unity reports the real progress of the state on
        /// that layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { Name = _state, normalizedTime = 1f };
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Nothing ever plays: isPlaying is always false, and every Play overload returns true
        /// without doing anything.
        /// </summary>
        public bool isPlaying => false;
        public AnimationClip clip { get; set; } = new AnimationClip();

        public bool Play(PlayMode mode) => true;

        public bool Play() => true;

        public bool Play(string animation) => true;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public EmissionModule emission { get; } = new EmissionModule();
        public ForceOverLifetimeModule forceOverLifetime { get; } = new ForceOverLifetimeModule();
        public ShapeModule shape { get; } = new ShapeModule();

        public class EmissionModule
        {
            public float rateOverTimeMultiplier { get; set; } = 1f;
        }

        public class ForceOverLifetimeModule
        {
            public float x { get; set; }
            public float y { get; set; }
            public float z { get; set; }
        }

        public class ShapeModule
        {
            public Vector3 scale { get; set; } = Vector3.one;
        }

        public void Play() => isPlaying = true;

        public void Play(bool withChildren) => isPlaying = true;

        public void Stop() => isPlaying = false;

        public void Stop(bool withChildren) => isPlaying = false;

        public void Clear()
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying becomes true whenever there is a clip and stays true until Stop or Pause, even
        /// for a clip that doesn't loop. In Unity it turns false when a clip that doesn't loop
        /// ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;

        public void Stop() => isPlaying = false;

        public void Pause() => isPlaying = false;

        /// <summary>The clip of the last PlayOneShot (the player's tree shows it).</summary>
        public AudioClip oneShotClip { get; private set; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => oneShotClip = clip;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        A = 97,
        D = 100,
        E = 101,
        Q = 113,
        S = 115,
        W = 119,
        F1 = 282,
        F2 = 283,
        F3 = 284
    }

    /// <summary>The old input manager: no device is attached; the console player's `key KEYCODE` holds a key down for one frame.</summary>
    public static class Input
    {
        private static KeyCode s_pressed;
        private static int s_pressedFrame = -1;

        public static void PressKey(KeyCode key)
        {
            s_pressed = key;
            s_pressedFrame = Time.frameCount + 1;
        }

        public static bool GetKeyDown(KeyCode key) => key == s_pressed && Time.frameCount == s_pressedFrame;
        public static bool GetKey(KeyCode key) => GetKeyDown(key);
        public static Vector3 mousePosition => Vector3.zero;
    }
}
