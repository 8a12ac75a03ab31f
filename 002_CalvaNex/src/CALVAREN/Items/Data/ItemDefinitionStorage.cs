/*
 * Keeps all item definitions in one ItemDataStorageGroup per StorageType, indexed by the enum's
 * numeric value, plus a map from id to the type that holds it. A constructor fills the groups from
 * stored payloads, from a caller-supplied payload per type, or with empty groups, then invokes the
 * optional callback. Add, set, get and remove keep the groups and the map in step: an id is mapped
 * under one type at a time. SeralizeAndSave writes each group's JSON to a file named after its
 * enum value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace CALVAREN.Items.Data
{
    public class ItemDataStorage
    {
        /// <summary>
        /// Definitions whose Id equals this constant are silently skipped by AddItem.
        /// </summary>
        private const string IGNOR_ID = "00000000000000000000000000000000";
        public List<ItemDataStorageGroup> StorageGroups => _storageGroups;
        public Dictionary<string, StorageType> Map => _map;

        private List<ItemDataStorageGroup> _storageGroups = new List<ItemDataStorageGroup>();
        private Dictionary<string, StorageType> _map = new Dictionary<string, StorageType>();

        private Action _initCallback;

        private FileSystemWatcher _watcher;

        public ItemDataStorage(Action callback = null)
        {
            DefaultInitialization(callback);

            LoadAndDeserialize();
        }

        public ItemDataStorage(bool empty, Action callback = null)
        {
            DefaultInitialization(callback);
            if (!empty)
            {
                LoadAndDeserialize();
            }
            else
            {
                LoadEmpty();
            }
        }

        public ItemDataStorage(Dictionary<StorageType, string> customPayload, Action callback = null)
        {
            DefaultInitialization(callback);
            DeserializePayload(customPayload);
        }

        private void DefaultInitialization(Action callback = null)
        {
            _initCallback = callback;
            // Group count is the highest enum value plus one, so with Misc = 6 there are seven
            // groups and (int)type is always a valid index.
            int length = (int) Enum.GetValues(typeof(StorageType)).Cast<StorageType>().Max() + 1;
            for (int i = 0; i < length; i++)
            {
                _storageGroups.Add(new ItemDataStorageGroup());
            }
        }

        public ItemDataStorageGroup[] GetAllStorageGroups()
        {
            return _storageGroups.ToArray();
        }

        /// <summary>
        /// Does nothing for the skipped id or for an id already present in that type's group.
        /// </summary>
        public void AddItem(ItemDefinition itemDefinition)
        {
            if (itemDefinition.Id == IGNOR_ID)
                return;
            if (GetItem(itemDefinition.Id, itemDefinition.StorageType) != null)
            {
                return;
            }

            _storageGroups[(int)itemDefinition.StorageType].AddOrUpdateDefinition(itemDefinition);
            // Dictionary.Add throws if the id is already mapped under a different type. SetItem
            // handles moves between types.
            _map.Add(itemDefinition.Id, itemDefinition.StorageType);
        }

        public void SetItem(ItemDefinition itemDefinition)
        {
            // When the definition moved to another type, the old entry is removed first so the map
            // can take the new type.
            if (_map.TryGetValue(itemDefinition.Id, out var previousType) && previousType != itemDefinition.StorageType)
            {
                RemoveItem(itemDefinition.Id, previousType);
            }
            // GetItem is used only as a presence test here. In play mode it returns a copy, but
            // the copy is discarded.
            if (GetItem(itemDefinition.Id, itemDefinition.StorageType) == null)
            {
                AddItem(itemDefinition);
                return;
            }

            _storageGroups[(int)itemDefinition.StorageType].AddOrUpdateDefinition(itemDefinition);
            _map[itemDefinition.Id] = itemDefinition.StorageType;
        }

        /// <summary>
        /// Looks in the given type's group only and ignores the map, so an id stored under another
        /// type gives null.
        /// </summary>
        public ItemDefinition GetItem(string id, StorageType type)
        {
            return _storageGroups[(int) type].GetDefinition(id);

        }

        /// <summary>
        /// Null, empty or unmapped ids give null. Otherwise the map picks the group.
        /// </summary>
        public ItemDefinition GetItem(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            else if (!_map.ContainsKey(id))
            {
                return null;
            }
            return GetItem(id, _map[id]);
        }

        public void RemoveItem(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                Logger.LogError("Remove unsuccessfull, id null");
                return;
            }
            if (!_map.ContainsKey(id))
            {
                Logger.LogError("Remove unsuccessfull, id not found in map");
                return;
            }

            RemoveItem(id, _map[id]);
        }

        /// <summary>
        /// Removes from both the group and the map, but only if the group holds the id. Otherwise
        /// it logs and leaves the map alone.
        /// </summary>
        public void RemoveItem(string id, StorageType type)
        {
            if (GetItem(id, type) == null)
            {
                Logger.LogError("[ItemDataStorage] [SetItem] Item Not Found");
                return;
            }

            _storageGroups[(int)type].RemoveDefinition(id);
            _map.Remove(id);
        }

        public void SeralizeAndSave()
        {
            // Switches both the current and the default thread culture to invariant before
            // writing. This setting applies process-wide from then on.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;

            for (int i = 0; i < _storageGroups.Count; i++)
            {
                var data = _storageGroups[i].SerializeJSON();
                // File names come from the enum names, e.g. group 3 is saved as "Gear", the same
                // names the load methods request.
                SerializedFileStorage.SaveData(Enum.GetName(typeof(StorageType), i), data);
            }

            SetupWatcher();
        }

        private void LoadEmpty()
        {
            Logger.Log("LOAD EMPTY");
            _map.Clear();

            for (int i = 0; i < _storageGroups.Count; i++)
            {
                Logger.Log(Enum.GetName(typeof(StorageType), i));
                // Each group gets an empty items array, so the inner loop never runs and the map
                // ends up empty.
                var model = JsonConvert.DeserializeObject<ItemDataStorageGroupModel>("{\"items\": []}");
                _storageGroups[i].ApplyModel(model, (StorageType) i);
                for (int j = 0; j < model.items.Length; j++)
                {
                    Logger.Log($"{j} from {(StorageType) i}");
                    _map.Add(model.items[j].id, (StorageType) i);
                }
            }

            _initCallback?.Invoke();
        }

        private void LoadAndDeserialize()
        {
            Logger.Log("LOAD AND DESERIALIZE");
            _map.Clear();
            for (int i = 0; i < _storageGroups.Count; i++)
            {
                Logger.Log(Enum.GetName(typeof(StorageType), i));
                // The payload for each enum name comes from SerializedFileStorage.LoadData. A null
                // model or items array here fails with an exception.
                var def = JsonConvert.DeserializeObject<ItemDataStorageGroupModel>(
                    SerializedFileStorage.LoadData(Enum.GetName(typeof(StorageType), i)));
                _storageGroups[i].ApplyModel(def, (StorageType) i);
                for(int j = 0; j < def.items.Length; j++)
                {
                    // The same id appearing in two groups, or twice in one, makes Add throw and
                    // stops loading.
                    _map.Add(def.items[j].id, (StorageType) i);
                }
            }

            // The callback runs only after every group and the whole map are filled.
            _initCallback?.Invoke();

            SetupWatcher();
        }

        private void DeserializePayload(Dictionary<StorageType, string> customPayload)
        {
            _map.Clear();
            for (int i = 0; i < _storageGroups.Count; i++)
            {
                Logger.Log(Enum.GetName(typeof(StorageType), i));
                // The payload must hold an entry for every StorageType. A missing one throws
                // KeyNotFoundException.
                var def = JsonConvert.DeserializeObject<ItemDataStorageGroupModel>(customPayload[(StorageType)i]);
                _storageGroups[i].ApplyModel(def, (StorageType) i);
                for(int j = 0; j < def.items.Length; j++)
                {
                    _map.Add(def.items[j].id, (StorageType) i);
                }
            }

            _initCallback?.Invoke();
        }

        private void SetupWatcher()
        {
        }

        private void OnChangesInFileStorageDirectory(object sender, FileSystemEventArgs e)
        {
        }

        public enum StorageType
        {
            Resource,
            Consumable,
            Tool,
            Gear,
            Cosmetics,
            Furniture,
            Misc
        }
    }
}
