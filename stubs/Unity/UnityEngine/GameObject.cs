// Stand-in for UnityEngine.GameObject: components, activation, the scene's roots and prefab assets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each game object's components with the Transform always first and works out
    /// activeInHierarchy from the parent chain. Scene roots are listed statically. Activation
    /// changes and new components on scene objects go to PlayerLoopRunner. Assets and detached
    /// clones stay out of the scene until EnterScene.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> SceneRoots = new List<GameObject>();

        private readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;
        internal bool _inScene;
        /// <summary>The scene a root object belongs to (null: the first scene, which stays loaded).</summary>
        internal SceneManagement.SceneManager.LoadedScene _scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        private GameObject(string name, bool inScene)
        {
            this.name = name;
            var t = new Transform();
            t.Attach(this);
            _components.Add(t);
            _inScene = inScene && !PlayerLoopRunner.BuildingAsset;
            if (_inScene)
            {
                SceneRoots.Add(this);
                _scene = SceneManagement.SceneManager.Active;
            }
        }

        /// <summary>A prefab asset: not in the scene, no messages run on it.</summary>
        public static GameObject CreateAsset(string name) => new GameObject(name, false);

        internal static GameObject CreateDetached(string name) => new GameObject(name, false);

        internal IReadOnlyList<Component> Components => _components;

        public Transform transform => (Transform)_components[0];

        public GameObject gameObject => this;

        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool IsInScene => _inScene;

        public bool CompareTag(string tag) => this.tag == tag;

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (_inScene && wasActive != activeInHierarchy)
            {
                if (value)
                {
                    PlayerLoopRunner.Activate(this);
                }
                else
                {
                    PlayerLoopRunner.Deactivate(this);
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var rect = new RectTransform();
                    rect.CopyFrom(transform);
                    ReplaceTransform(rect);
                }
                return transform;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            _components.Add(component);
            if (_inScene && activeInHierarchy)
            {
                PlayerLoopRunner.Awaken(component);
            }
            return component;
        }

        internal void AddClonedComponent(Component component)
        {
            component.Attach(this);
            _components.Add(component);
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = transform;
            replacement.Attach(this);
            _components[0] = replacement;
            replacement.TakeOverFrom(old);
        }

        internal void RemoveComponent(Component component) => _components.Remove(component);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);

        public Component GetComponent(string type) => _components.FirstOrDefault(c => c.GetType().Name == type);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type) => _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray();

        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => transform.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

        /// <summary>
        /// Only whole names are compared here, whereas Unity also reads a name containing '/' as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in SceneRoots)
            {
                foreach (Transform t in root.transform.SelfAndDescendants())
                {
                    if (t.gameObject.name == name && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        /// <summary>
        /// The options argument is ignored here, so nothing is logged when no component receives
        /// the message, unlike Unity with RequireReceiver; any component with a matching method is
        /// called, not only MonoBehaviours.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Component c in _components.ToArray())
            {
                PlayerLoopRunner.Invoke(c, methodName, value);
            }
        }

        internal void EnterScene()
        {
            foreach (Transform t in transform.SelfAndDescendants())
            {
                t.gameObject._inScene = true;
            }
            if (transform.parent == null && !SceneRoots.Contains(this))
            {
                SceneRoots.Add(this);
                _scene = SceneManagement.SceneManager.Active;
            }
            if (activeInHierarchy)
            {
                PlayerLoopRunner.Activate(this);
            }
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
