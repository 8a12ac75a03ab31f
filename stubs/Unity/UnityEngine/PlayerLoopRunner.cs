// Stand-in for the engine's player loop: MonoBehaviour messages, coroutines, deferred destroy, main-thread continuations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Sends MonoBehaviour messages by hand. Awaken, Activate, Deactivate and EnabledChanged send
    /// Awake, OnEnable and OnDisable as objects enter the scene or change state. Each RunFrame
    /// advances time by FrameStep, then runs Start, FixedUpdate, triggers, Update, coroutines, due
    /// actions and posts, LateUpdate, end-of-frame coroutines, posts again and due destroys.
    /// </summary>
    public static class PlayerLoopRunner
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<MonoBehaviour> _live = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();
        private static readonly List<(int frame, Action action)> _frameActions = new List<(int, Action)>();
        private static readonly MainThreadContext _context = new MainThreadContext();

        /// <summary>Set while the Addressables stand-in builds a prefab asset: new GameObjects stay out of the scene.</summary>
        public static bool BuildingAsset { get; set; }

        /// <summary>Game seconds per frame (unscaled).</summary>
        public static float FrameStep { get; set; } = 1f / 30f;

        public static SynchronizationContext Context => _context;

        public static void InstallContext() => SynchronizationContext.SetSynchronizationContext(_context);

        /// <summary>Runs an action on the player loop after the given number of frames (0: this frame's end).</summary>
        public static void RunLater(int frames, Action action)
        {
            lock (_frameActions)
            {
                _frameActions.Add((Time.frameCount + frames, action));
            }
        }

        public static void RunFrame()
        {
            InstallContext();
            HttpPacing.WaitForAnswers(() => _context.HasPosts);
            Time.Advance(FrameStep);
            foreach (MonoBehaviour b in Snapshot())
            {
                if (!b._started && b.isActiveAndEnabled)
                {
                    b._started = true;
                    InvokeMessage(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
            // times per frame according to its fixed timestep.
            foreach (MonoBehaviour b in Snapshot())
            {
                if (b._started && b.isActiveAndEnabled)
                {
                    InvokeMessage(b, "FixedUpdate");
                }
            }
            Physics.StepTriggers();
            foreach (MonoBehaviour b in Snapshot())
            {
                if (b._started && b.isActiveAndEnabled)
                {
                    InvokeMessage(b, "Update");
                }
            }
            StepCoroutines(false);
            RunFrameActions();
            _context.Pump();
            foreach (MonoBehaviour b in Snapshot())
            {
                if (b._started && b.isActiveAndEnabled)
                {
                    InvokeMessage(b, "LateUpdate");
                }
            }
            StepCoroutines(true);
            _context.Pump();
            FlushDestroyQueue();
        }

        private static MonoBehaviour[] Snapshot() => _live.ToArray();

        private static void RunFrameActions()
        {
            List<Action> due;
            lock (_frameActions)
            {
                due = _frameActions.Where(a => a.frame <= Time.frameCount).Select(a => a.action).ToList();
                _frameActions.RemoveAll(a => a.frame <= Time.frameCount);
            }
            foreach (Action action in due)
            {
                Guard(action);
            }
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Invoke(Object c, string methodName, object arg)
        {
            MethodInfo m = c.GetType().GetMethod(methodName, AnyInstance);
            if (m != null)
            {
                Guard(() => m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null));
            }
        }

        private static void InvokeMessage(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!_messages.TryGetValue((type, message), out MethodInfo m))
            {
                m = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(message, AnyInstance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _messages[(type, message)] = m;
            }
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(b, null);
                if (result is IEnumerator routine)
                {
                    b.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour b && !b._awoken)
            {
                b._awoken = true;
                _live.Add(b);
                InvokeMessage(b, "Awake");
                if (b.enabled && b.gameObject.activeInHierarchy && !b._onEnableCalled && !b._destroyed)
                {
                    b._onEnableCalled = true;
                    InvokeMessage(b, "OnEnable");
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                GameObject g = t.gameObject;
                if (!g.activeInHierarchy || !g._inScene)
                {
                    continue;
                }
                foreach (Component c in g.Components.ToArray())
                {
                    if (c is MonoBehaviour b)
                    {
                        if (!b._awoken)
                        {
                            Awaken(b);
                        }
                        else if (b.enabled && !b._onEnableCalled)
                        {
                            b._onEnableCalled = true;
                            InvokeMessage(b, "OnEnable");
                        }
                    }
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                foreach (Component c in t.gameObject.Components.ToArray())
                {
                    if (c is MonoBehaviour b && b._onEnableCalled)
                    {
                        b._onEnableCalled = false;
                        InvokeMessage(b, "OnDisable");
                        StopAllCoroutines(b);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || behaviour.gameObject == null || !behaviour.gameObject._inScene)
            {
                return;
            }
            if (b.enabled && b.gameObject.activeInHierarchy)
            {
                if (!b._awoken)
                {
                    Awaken(b);
                }
                else if (!b._onEnableCalled)
                {
                    b._onEnableCalled = true;
                    InvokeMessage(b, "OnEnable");
                }
            }
            else if (!b.enabled && b._onEnableCalled)
            {
                b._onEnableCalled = false;
                InvokeMessage(b, "OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj, float delay) => _destroyQueue.Add((obj, Time.time + delay));

        private static void FlushDestroyQueue()
        {
            var due = _destroyQueue.Where(d => d.at <= Time.time).ToList();
            _destroyQueue.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due)
            {
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.Components.ToArray())
                    {
                        DestroyComponent(c, false);
                    }
                    t.gameObject._destroyed = true;
                }
                go.transform.SetParentSilently(null);
                GameObject.SceneRoots.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, true);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool detach)
        {
            if (c._destroyed)
            {
                return;
            }
            if (c is MonoBehaviour b)
            {
                if (b._onEnableCalled)
                {
                    b._onEnableCalled = false;
                    InvokeMessage(b, "OnDisable");
                }
                if (b._awoken)
                {
                    InvokeMessage(b, "OnDestroy");
                }
                StopAllCoroutines(b);
                _live.Remove(b);
            }
            c._destroyed = true;
            if (detach)
            {
                c.gameObject.RemoveComponent(c);
            }
        }

        /// <summary>Destroys every object in the scene, as quitting the player does.</summary>
        public static void DestroyAll()
        {
            // Only OnDisable and OnDestroy are sent here; Unity also sends OnApplicationQuit to
            // every MonoBehaviour when the player quits.
            foreach (GameObject root in GameObject.SceneRoots.ToArray())
            {
                DestroyNow(root);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            co.Step(false);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null)
            {
                co.Finish();
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.Owner == owner && c.Root == routine).ToList())
            {
                co.Finish();
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.Owner == owner && c.Root.GetType().Name.Contains("<" + methodName + ">")).ToList())
            {
                co.Finish();
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.Owner == owner).ToList())
            {
                co.Finish();
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.Done)
                {
                    continue;
                }
                if (co.Owner == null || !co.Owner.gameObject.activeInHierarchy)
                {
                    co.Finish();
                    continue;
                }
                co.Step(endOfFrame);
            }
            _coroutines.RemoveAll(c => c.Done);
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (_queue)
                {
                    _queue.Enqueue((d, state));
                }
            }

            /// <summary>
            /// Send runs the callback at once on the calling thread here, whereas Unity's
            /// main-thread context, called from another thread, queues it and blocks until the main
            /// thread has run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public bool HasPosts
            {
                get
                {
                    lock (_queue)
                    {
                        return _queue.Count > 0;
                    }
                }
            }

            public void Pump()
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (_queue)
                    {
                        if (_queue.Count == 0)
                        {
                            return;
                        }
                        item = _queue.Dequeue();
                    }
                    Guard(() => item.d(item.state));
                }
            }
        }
    }
}
