// Stand-in for Unity's asset deserialization: builds ScriptableObjects and prefabs from the JSON files of Addressables/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine.AddressableAssets
{
    internal sealed class SerializedJsonReader
    {
        private static readonly Dictionary<Type, Dictionary<string, MemberInfo>> _members = new Dictionary<Type, Dictionary<string, MemberInfo>>();

        private readonly string _address;
        private readonly Action<Object> _register;
        private GameObject _root;

        public SerializedJsonReader(string address, Action<Object> register)
        {
            _address = address;
            _register = register;
        }

        /// <summary>A prefab ("components"/"children") or an object of the file's "$type" (else the requested type).</summary>
        public Object ReadAsset(JObject json, Type requested, string name)
        {
            if (json["components"] != null || json["children"] != null)
            {
                return ReadPrefab(json, name);
            }
            Type type = json["$type"] != null ? TypeOf(json["$type"]) : requested;
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
            {
                throw new InvalidKeyException(_address, requested, "the file names no concrete \"$type\"");
            }
            Object asset = (Object)Create(type);
            asset.name = name;
            _register(asset);
            Populate(asset, json);
            return asset;
        }

        private GameObject ReadPrefab(JObject json, string name)
        {
            var fill = new List<(object target, JObject json)>();
            var inactive = new List<GameObject>();
            _root = Build(json, null, name, fill, inactive);
            _register(_root);
            foreach ((object target, JObject fields) in fill)
            {
                Populate(target, fields);
            }
            inactive.ForEach(go => go.SetActive(false));
            return _root;
        }

        private GameObject Build(JObject json, Transform parent, string name, List<(object, JObject)> fill, List<GameObject> inactive)
        {
            GameObject go = GameObject.CreateAsset((string)json["name"] ?? name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (json["tag"] != null)
            {
                go.tag = (string)json["tag"];
            }
            if (json["layer"] != null)
            {
                go.layer = (int)json["layer"];
            }
            var listed = new HashSet<Component>();
            foreach (JObject entry in json["components"] ?? new JArray())
            {
                Type type = TypeOf(entry["$type"]);
                Component component = go.GetComponents(type).FirstOrDefault(c => c.GetType() == type && !listed.Contains(c)) ?? go.AddComponent(type);
                listed.Add(component);
                fill.Add((component, entry));
            }
            foreach (JObject child in json["children"] ?? new JArray())
            {
                Build(child, go.transform, "GameObject", fill, inactive);
            }
            if (json["active"] != null && !(bool)json["active"])
            {
                inactive.Add(go);
            }
            return go;
        }

        private Type TypeOf(JToken typeName) =>
            AddressablesFolder.FindType((string)typeName) ?? throw new InvalidKeyException(_address, null, $"no type {typeName}");

        private void Populate(object target, JObject json)
        {
            Dictionary<string, MemberInfo> members = MembersOf(target.GetType());
            foreach (JProperty property in json.Properties())
            {
                if (property.Name == "$type")
                {
                    continue;
                }
                // Falling back to the plain name (no m_ or leading underscore, no backing-field
                // wrapper, lower case) is leniency that Unity's deserializer lacks. Unity matches
                // serialized names exactly, or through FormerlySerializedAs.
                if (!members.TryGetValue(property.Name, out MemberInfo member) && !members.TryGetValue(Plain(property.Name), out member))
                {
                    // Unity skips unknown serialized names silently, while this stub logs a
                    // warning for each one.
                    Debug.LogWarning($"{_address}: {target.GetType().FullName} has no serialized field '{property.Name}'");
                    continue;
                }
                try
                {
                    if (member is FieldInfo field)
                    {
                        bool byReference = field.IsDefined(typeof(SerializeReference), true);
                        field.SetValue(target, Read(property.Value, field.FieldType, byReference, field.GetValue(target)));
                    }
                    else
                    {
                        var setter = (PropertyInfo)member;
                        setter.SetValue(target, Read(property.Value, setter.PropertyType, false, setter.GetValue(target)));
                    }
                }
                catch (Exception e) when (!(e is InvalidKeyException))
                {
                    Debug.LogWarning($"{_address}: {target.GetType().Name}.{property.Name}: {e.Message}");
                }
            }
            FillDefaults(target, 0);
        }

        private object Read(JToken token, Type type, bool byReference, object existing)
        {
            if (token.Type == JTokenType.Null)
            {
                return type.IsValueType ? existing ?? Activator.CreateInstance(type) : null;
            }
            if (typeof(AssetReference).IsAssignableFrom(type))
            {
                string guid = token is JObject o ? (string)o["m_AssetGUID"] : (string)token;
                return Activator.CreateInstance(type, guid ?? "");
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Resolve((string)token, type);
            }
            if (type.IsEnum)
            {
                return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (long)token);
            }
            if (type.IsArray && token is JArray items)
            {
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Read(items[i], element, byReference, null), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && token is JArray listItems)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in listItems)
                {
                    list.Add(Read(item, type.GetGenericArguments()[0], byReference, null));
                }
                return list;
            }
            if (token is JObject fields && !type.IsPrimitive && type != typeof(string))
            {
                Type concrete = fields["$type"] != null ? TypeOf(fields["$type"]) : type;
                object target = type.IsValueType && existing != null ? existing : Create(concrete);
                Populate(target, fields);
                return target;
            }
            if (token is JValue value && value.Value != null && !type.IsPrimitive && type != typeof(string))
            {
                MethodInfo implicitOp = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsPrimitive);
                if (implicitOp != null)
                {
                    return implicitOp.Invoke(null, new[] { value.ToObject(implicitOp.GetParameters()[0].ParameterType) });
                }
            }
            return token.ToObject(type);
        }

        /// <summary>An object field's value: "#Child/Grandchild" inside this prefab ("#" = root), else another asset's address.</summary>
        private object Resolve(string key, Type type)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            if (!key.StartsWith("#"))
            {
                try
                {
                    return AddressablesFolder.Load(key, type);
                }
                catch (InvalidKeyException e)
                {
                    Debug.LogWarning($"{_address}: {e.Message}");
                    return null;
                }
            }
            string path = key.Substring(1).Trim('/');
            Transform found = _root == null ? null : path.Length == 0 ? _root.transform : _root.transform.Find(path);
            if (found == null)
            {
                Debug.LogWarning($"{_address}: no object at {key}");
                return null;
            }
            if (type.IsInstanceOfType(found.gameObject))
            {
                return found.gameObject;
            }
            return type.IsInstanceOfType(found) ? found : found.GetComponent(type);
        }

        private static object Create(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return ScriptableObject.CreateInstance(type);
            }
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>Unity leaves no serialized string, array, list or [Serializable] object null after loading.</summary>
        private static void FillDefaults(object target, int depth)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo field in UnitySerialization.SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                if (field.IsDefined(typeof(SerializeReference), true) || typeof(Object).IsAssignableFrom(type))
                {
                    continue;
                }
                object value = field.GetValue(target);
                if (value == null)
                {
                    value = type == typeof(string) ? ""
                        : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0)
                        : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type)
                        : IsSerializableClass(type) ? Create(type)
                        : null;
                    if (value == null)
                    {
                        continue;
                    }
                    field.SetValue(target, value);
                }
                if (IsSerializableClass(type))
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        private static bool IsSerializableClass(Type type) =>
            type.IsClass && !type.IsArray && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) && UnitySerialization.IsSerializableType(type) && type != typeof(string) && !type.IsAbstract;

        /// <summary>The fields Unity serializes, by name and by plain name (most derived first); engine types also by settable property.</summary>
        private static Dictionary<string, MemberInfo> MembersOf(Type type)
        {
            if (_members.TryGetValue(type, out Dictionary<string, MemberInfo> members))
            {
                return members;
            }
            members = new Dictionary<string, MemberInfo>();
            FieldInfo[] fields = UnitySerialization.SerializedFields(type).Reverse().ToArray();
            foreach (FieldInfo field in fields)
            {
                members.TryAdd(field.Name, field);
            }
            foreach (FieldInfo field in fields)
            {
                members.TryAdd(Plain(field.Name), field);
            }
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly)
                {
                    foreach (PropertyInfo property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        if (property.CanWrite && property.GetIndexParameters().Length == 0)
                        {
                            members.TryAdd(property.Name, property);
                            members.TryAdd(Plain(property.Name), property);
                        }
                    }
                }
            }
            return _members[type] = members;
        }

        private static string Plain(string name)
        {
            if (name.StartsWith("<") && name.EndsWith(">k__BackingField"))
            {
                name = name.Substring(1, name.Length - 17);
            }
            return name.StartsWith("m_") ? name.Substring(2).ToLowerInvariant() : name.TrimStart('_').ToLowerInvariant();
        }
    }
}
