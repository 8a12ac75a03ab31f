/*
 * Holds the definitions of one storage type keyed by id. Definitions come from a JSON model via
 * ApplyModel and are edited through add/update and remove. Lookups behave differently in play
 * mode: GetDefinition then hands out deep copies so runtime changes don't touch stored data, while
 * outside play mode callers get the stored instances. The group can be written as
 * newline-separated custom strings or as an indented JSON model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALVAREN.EntryPoints;
using CALVAREN.Serialisation;
using Newtonsoft.Json;

namespace CALVAREN.Items.Data
{
    /// <summary>
    /// Stores basic info about a certain item like what prefab it has, it's name, description (in format suited for easy access) as well as a more complex set of properties which
    /// may or may not be present in the data for the item - those are stored in ReferencedProperty objects.
    /// </summary>
    public class ItemDataStorageGroup : ICustomSerializable, IModelSerializable<ItemDataStorageGroupModel>
    {
        /// <summary>
        /// Keyed by ItemDefinition.Id; ApplyModel swaps in a new dictionary instead of clearing
        /// this one.
        /// </summary>
        Dictionary<string, ItemDefinition> _itemDefinitions;

        const char SERIALIZATION_SEPARATOR = '\n';

        public Dictionary<string, ItemDefinition> ItemDefinitions => _itemDefinitions;
        private string _serializedData;

        public ItemDataStorageGroup()
        {
            _itemDefinitions = new Dictionary<string, ItemDefinition>();
        }

        /// <summary>
        /// Replaces all current definitions. Every created definition gets the given storage type
        /// because the model does not carry one.
        /// </summary>
        public void ApplyModel(ItemDataStorageGroupModel model, ItemDataStorage.StorageType st)
        {
            _itemDefinitions = new Dictionary<string, ItemDefinition>();
            foreach (var itemDefinitionModel in model.items)
            {
                var definition = new ItemDefinition(st);
                itemDefinitionModel.PopulateDefinition(ref definition);
                // Duplicate ids within one model make Add throw.
                _itemDefinitions.Add(definition.Id, definition);
            }
        }

        public ItemDefinition GetDefinition(string id)
        {
            // In play mode the definition is round-tripped through JSON via its model, including
            // each ElementWrapper, so the result shares no objects with the stored one.
            if (ApplicationContext.IsPlaying)
            {
                if (!_itemDefinitions.ContainsKey(id)) return null;

                var copiedModel =
                    JsonConvert.DeserializeObject<ItemDefinitionModel>(
                        JsonConvert.SerializeObject(
                            _itemDefinitions[id].GetSerializableModel()));
                
                var def = new ItemDefinition(_itemDefinitions[id].StorageType);
                copiedModel.PopulateDefinition(ref def);
                return def;
            }
            else
            {
                // Outside play mode the stored instance itself is returned, so edits to it change
                // this group directly.
                if (!_itemDefinitions.ContainsKey(id))
                    return null;
                return _itemDefinitions[id];
            }
        }



        public void AddOrUpdateDefinition(ItemDefinition definition)
        {
            _itemDefinitions[definition.Id] = definition;
        }

        public void RemoveDefinition(string id)
        {
            _itemDefinitions.Remove(id);
        }

        /// <summary>
        /// Returns stored instances even in play mode, unlike GetDefinition.
        /// </summary>
        public ItemDefinition[] GetAllDefinitions()
        {
            return _itemDefinitions.Values.ToArray();
        }

        public string SerializeCustom()
        {
            // An empty group serializes to an empty string rather than a lone separator.
            if (_itemDefinitions.Count == 0) return string.Empty;
            var builder = new StringBuilder();
            
            var ordered = new List<ItemDefinition>();
            foreach (var tp in _itemDefinitions)
            {
                ordered.Add(tp.Value);
            }

            // Sorting by PrefabName makes the output independent of dictionary order.
            ordered = ordered.OrderBy(def => def.PrefabName).ToList();
            
            foreach (var def in ordered)
            {
                builder.Append(def.SerializeCustom());
                builder.Append(SERIALIZATION_SEPARATOR);
            }

            // Drops the final '\n' so lines are only between definitions: two items give "A\nB".
            if(builder.Length > 0)
                builder.Remove(builder.Length - 1, 1);
            return builder.ToString();
        }

        public ItemDataStorageGroupModel GetSerializableModel()
        {
            var model = new ItemDataStorageGroupModel();
            var items = new List<ItemDefinitionModel>();
            // Items follow dictionary enumeration order, not the sorted order used by
            // SerializeCustom.
            foreach (var definition in _itemDefinitions)
            {
                items.Add(definition.Value.GetSerializableModel());
            }

            model.items = items.ToArray();
            return model;
        }

        public string SerializeJSON()
        {
            return JsonConvert
                .SerializeObject(GetSerializableModel(), Formatting.Indented);
        }
    }
}
