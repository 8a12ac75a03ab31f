// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lookup through the owner, enabling, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject owner) => _gameObject = owner;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public new string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => _gameObject.GetComponents(results);

        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => transform.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(false));
        }

        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

        /// <summary>
        /// The includeInactive argument is ignored here and the search goes straight to
        /// transform.GetComponentInParent&lt;T&gt;(). In Unity, passing true also searches inactive
        /// parents.
        /// </summary>
        public T GetComponentInParent<T>(bool includeInactive) => transform.GetComponentInParent<T>();

        public T[] GetComponentsInParent<T>() => transform.GetComponentsInParent<T>();

        public void SendMessage(string methodName, object value = null) => _gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                PlayerLoopRunner.EnabledChanged(this);
            }
        }

        internal void SetEnabledSilently(bool value) => _enabled = value;

        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy && !_destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnableCalled;

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoopRunner.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Invoke(this, null));

        public Coroutine StartCoroutine(string methodName, object value) =>
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Invoke(this, new[] { value }));

        public void StopCoroutine(string methodName) => PlayerLoopRunner.StopCoroutine(this, methodName);

        public void StopCoroutine(Coroutine routine) => PlayerLoopRunner.StopCoroutine(routine);

        public void StopCoroutine(IEnumerator routine) => PlayerLoopRunner.StopCoroutine(this, routine);

        public void StopAllCoroutines() => PlayerLoopRunner.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        /// <summary>
        /// This stops every coroutine on this behaviour, because Invoke is built on a coroutine. In
        /// Unity, CancelInvoke cancels only pending Invoke calls and leaves coroutines running. For
        /// the same reason, StopAllCoroutines here also cancels pending Invokes.
        /// </summary>
        public void CancelInvoke() => StopAllCoroutines();

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            PlayerLoopRunner.Invoke(this, methodName, null);
        }

        public static void print(object message) => Debug.Log(message);
    }
}
