// Stand-in for the Addressables catalog: the project's Addressables/ folder, one file per address, labels from labels.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    internal static class AddressablesFolder
    {
        private static readonly string[] ArtTypes =
        {
            "UnityEngine.Sprite", "UnityEngine.Texture", "UnityEngine.Material", "UnityEngine.Mesh", "UnityEngine.AudioClip",
            "UnityEngine.Shader", "UnityEngine.AnimationClip", "UnityEngine.Font", "UnityEngine.RuntimeAnimatorController",
            "UnityEngine.Audio.AudioMixer", "TMPro.TMP_FontAsset", "TMPro.TMP_SpriteAsset"
        };

        /// <summary>
        /// Entries are never evicted, unlike the package, which unloads an asset once its reference
        /// count reaches zero. A failed JSON read is the only thing that removes an entry.
        /// </summary>
        private static readonly Dictionary<string, object> _cache = new Dictionary<string, object>();
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private static string _root;
        private static Dictionary<string, List<string>> _labels;
        private static bool _assembliesLoaded;

        public static string Root => _root ??= FindRoot() ?? "";

        private static string FindRoot()
        {
            string configured = Environment.GetEnvironmentVariable("MOONFROST_ADDRESSABLES");
            if (!string.IsNullOrEmpty(configured))
            {
                return Path.GetFullPath(configured);
            }
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "Moonfrost.csproj")))
                    {
                        return Path.Combine(dir.FullName, "Addressables");
                    }
                }
            }
            return null;
        }

        private static Dictionary<string, List<string>> Labels
        {
            get
            {
                if (_labels == null)
                {
                    string file = Path.Combine(Root, "labels.json");
                    _labels = File.Exists(file)
                        ? JObject.Parse(File.ReadAllText(file)).ToObject<Dictionary<string, List<string>>>()
                        : new Dictionary<string, List<string>>();
                }
                return _labels;
            }
        }

        /// <summary>The file of an address: Addressables/address.json, or Addressables/address when the address has an extension.</summary>
        public static string FileOf(string address)
        {
            if (string.IsNullOrEmpty(address) || Root.Length == 0)
            {
                return null;
            }
            string path = Path.Combine(Root, address);
            return File.Exists(path + ".json") ? path + ".json" : Path.HasExtension(address) && File.Exists(path) ? path : null;
        }

        public static string AddressOf(object key)
        {
            switch (key)
            {
                case IResourceLocation location:
                    return location.PrimaryKey;
                case AssetReference reference:
                    return reference.AssetGUID;
                case string address when FileOf(address) == null && Labels.TryGetValue(address, out List<string> labelled) && labelled.Count > 0:
                    return labelled[0];
                default:
                    return key?.ToString();
            }
        }

        /// <summary>The addresses a key stands for (an address, a label, a location, a reference), of the given type.</summary>
        public static IList<string> AddressesOf(object key, Type type)
        {
            IEnumerable<string> addresses;
            if (key is string s && Labels.TryGetValue(s, out List<string> labelled))
            {
                addresses = labelled;
            }
            else if (key is IEnumerable keys && !(key is string))
            {
                addresses = keys.Cast<object>().SelectMany(k => AddressesOf(k, type));
            }
            else
            {
                string address = AddressOf(key);
                addresses = FileOf(address) != null || (address != null && IsArt(type)) ? new[] { address } : new string[0];
            }
            return addresses.Where(a => Fits(ResourceTypeOf(a), type)).Distinct().ToList();
        }

        private static bool Fits(Type resourceType, Type wanted) =>
            resourceType == null || wanted == null || wanted.IsAssignableFrom(resourceType)
            || (resourceType == typeof(GameObject) && typeof(Component).IsAssignableFrom(wanted));

        /// <summary>The type an address holds, when its file says (a prefab, a "$type", a text file).</summary>
        public static Type ResourceTypeOf(string address)
        {
            if (_cache.TryGetValue(address, out object cached))
            {
                return cached.GetType();
            }
            string file = FileOf(address);
            if (file == null)
            {
                return null;
            }
            if (!file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                return typeof(TextAsset);
            }
            try
            {
                JToken json = JToken.Parse(File.ReadAllText(file));
                if (json is JObject obj)
                {
                    if (obj["components"] != null || obj["children"] != null)
                    {
                        return typeof(GameObject);
                    }
                    if (obj["$type"] != null)
                    {
                        return FindType((string)obj["$type"]);
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static object Load(string address, Type type)
        {
            bool asText = type == typeof(TextAsset);
            string cacheKey = asText ? address + "\0text" : address;
            if (string.IsNullOrEmpty(address))
            {
                throw new InvalidKeyException(address, type);
            }
            if (!_cache.TryGetValue(cacheKey, out object asset))
            {
                asset = Read(address, type, asText, cacheKey);
            }
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) is Component component)
            {
                return component;
            }
            throw new InvalidKeyException(address, type, $"the asset is a {asset.GetType().Name}");
        }

        private static object Read(string address, Type type, bool asText, string cacheKey)
        {
            string name = Path.GetFileNameWithoutExtension(address);
            string file = FileOf(address);
            if (file == null)
            {
                if (!IsArt(type))
                {
                    throw new InvalidKeyException(address, type);
                }
                // A missing file for an art type gives an empty instance named after the address.
                // The package instead fails the load of an unknown key with InvalidKeyException.
                var placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = name;
                _cache[cacheKey] = placeholder;
                return placeholder;
            }
            string text = File.ReadAllText(file);
            bool isJson = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
            if (asText || !isJson)
            {
                var textAsset = new TextAsset(text);
                textAsset.name = name;
                _cache[cacheKey] = textAsset;
                return textAsset;
            }
            var reader = new SerializedJsonReader(address, asset => _cache[cacheKey] = asset);
            bool building = PlayerLoopRunner.BuildingAsset;
            PlayerLoopRunner.BuildingAsset = true;
            try
            {
                return reader.ReadAsset(JObject.Parse(text), type, name);
            }
            catch (Exception)
            {
                _cache.Remove(cacheKey);
                throw;
            }
            finally
            {
                PlayerLoopRunner.BuildingAsset = building;
            }
        }

        public static bool IsArt(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (ArtTypes.Contains(t.FullName))
                {
                    return !type.IsAbstract;
                }
            }
            return false;
        }

        /// <summary>A type by its full name, across the loaded assemblies (nested types with '+' or '.').</summary>
        public static Type FindType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
            {
                return null;
            }
            if (_types.TryGetValue(fullName, out Type found))
            {
                return found;
            }
            string name = fullName.Split(',')[0].Trim();
            found = Search(name);
            if (found == null && !_assembliesLoaded)
            {
                _assembliesLoaded = true;
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try
                    {
                        Assembly.Load(AssemblyName.GetAssemblyName(dll));
                    }
                    catch (Exception)
                    {
                    }
                }
                found = Search(name);
            }
            for (int dot = name.LastIndexOf('.'); found == null && dot > 0; dot = name.LastIndexOf('.', dot - 1))
            {
                name = name.Substring(0, dot) + "+" + name.Substring(dot + 1);
                found = Search(name);
            }
            return _types[fullName] = found;
        }

        private static Type Search(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
    }
}
