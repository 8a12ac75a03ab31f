// Stand-in for the engine's Instantiate: copies serialized fields; references inside the copied hierarchy point at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Clones a hierarchy in two passes. First every game object and component is created and
    /// recorded in the map. Then serialized fields are copied, so a reference to an object inside
    /// the source hierarchy resolves to its copy while outside references stay shared.
    /// OnAfterDeserialize then runs on each cloned component.
    /// </summary>
    internal static class ObjectCloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject clone = CreateClones(source, map, pairs);
            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to, map, 0);
            }
            foreach ((Component _, Component to) in pairs)
            {
                (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            }
            return clone;
        }

        private static GameObject CreateClones(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject clone = GameObject.CreateDetached(source.name);
            clone.SetActiveSilently(source.activeSelf);
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            Transform sourceTransform = source.transform;
            if (sourceTransform is RectTransform)
            {
                clone.ReplaceTransform(new RectTransform());
            }
            clone.transform.CopyFrom(sourceTransform);
            map[sourceTransform] = clone.transform;
            foreach (Component c in source.Components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.AddClonedComponent(copy);
                map[c] = copy;
                pairs.Add((c, copy));
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).SetEnabledSilently(b.enabled);
                }
            }
            foreach (Transform child in sourceTransform)
            {
                GameObject childClone = CreateClones(child.gameObject, map, pairs);
                childClone.transform.SetParentSilently(clone.transform);
            }
            return clone;
        }

        internal static Object CloneAsset(Object original)
        {
            if (original is ScriptableObject)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                return copy;
            }
            return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in UnitySerialization.SerializedFields(from.GetType()))
            {
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth, f.IsDefined(typeof(SerializeReference), false)));
            }
        }

        // A [SerializeReference] field's objects are copied whether or not their class is [Serializable].
        internal static object CloneValue(object value, Dictionary<Object, Object> map, int depth, bool byReference = false)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
            }
            Type t = value.GetType();
            // Values nested more than ten levels deep are shared rather than copied.
            if (t.IsPrimitive || t.IsEnum || depth > 10)
            {
                return value;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1, byReference), i);
                }
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, map, depth + 1, byReference));
                }
                return copy;
            }
            if ((!byReference && !t.IsDefined(typeof(SerializableAttribute), false)) || (t.Namespace ?? "").StartsWith("System"))
            {
                return value;
            }
            object clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, clone, map, depth + 1);
            (clone as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return clone;
        }
    }
}
