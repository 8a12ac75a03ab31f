using System.Collections.Generic;
using CALVAREN.Serialisation;
using CALVAREN.Serialisation.Helpers;
using UnityEngine;
using Newtonsoft.Json;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers.Progress;
    
namespace Moonfrost
{
    /// <summary>
    /// Container for a collection of CraftingProgressObjects indexed by tuple of crafterId and craftingSiteId (key).
    /// Functionality to update dictionary contents and serialize to / from JSON string. Acts as interface between
    /// underlying dictionary and serialization mechanism.
    /// </summary>
    [System.Serializable]
    public class CraftingProgressDictionaryContainer : ICraftingProgressChecker, ICraftingProgressModifier, ISerializable
    {
        //Required for serialisation
        [JsonProperty]
        private Dictionary<(string crafterId, string craftingSideId), CraftingProgress> _craftingProgressDictionary = new();

        public CraftingProgressDictionaryContainer(string serialised)
        {
            // A null or empty string leaves the dictionary empty instead of being handed to the
            // JSON parser.
            if(string.IsNullOrEmpty(serialised)){ return; }

            PopulateFromJSON(serialised);
        }

        /// <summary>
        /// Obtains CraftingProgressObject corresponding to crafterId and craftingSiteId from underlying dictionary.
        /// </summary>
        public CraftingProgress GetCrafterProgress(string crafterId, string craftingSiteId)
        {
            var key = CreateKey(crafterId, craftingSiteId);
            if (_craftingProgressDictionary.TryGetValue(key, out var crafterProgress))
            {
                return crafterProgress;
            }

            //crafter has no progress on the given site
            return null;
        }

        /// <summary>
        /// Obtains recipe progress for the given crafter at the given site, or null if there is none.
        /// </summary>
        public CraftingRecipeProgress GetCrafterRecipeProgress(string crafterId, string craftingSiteId, string recipeID)
        {
            CraftingProgress crafterProgress = GetCrafterProgress(crafterId, craftingSiteId);
            // This gives null both when the crafter has no progress at the site and when that
            // recipe has none.
            return crafterProgress?.GetRecipeProgress(recipeID);
        }

        /// <summary>
        /// Adds recipe progress for the given crafter at the given site.
        /// </summary>
        public void AddCrafterRecipeProgress(string crafterId, string craftingSiteId, CraftingRecipeProgress crafterRecipeProgress)
        {
            CraftingProgress crafterProgress = GetCrafterProgress(crafterId, craftingSiteId);
            if (crafterProgress == null)
            {
                //crafter has no progress on current site, create new container to hold recipeProgress against that
                //site for that crafter
                crafterProgress = new CraftingProgress();
                var key = CreateKey(crafterId, craftingSiteId);
                // Add throws on a duplicate key, but the lookup above has just returned null, so
                // this key is not yet present.
                _craftingProgressDictionary.Add(key, crafterProgress);
            }

            crafterProgress.AddRecipeProgress(crafterRecipeProgress);
        }

        /// <summary>
        /// Removes previously added recipe progress for the given crafter at the given site.
        /// </summary>
        public void RemoveCrafterRecipeProgress(string crafterId, string craftingSiteId, CraftingRecipeProgress crafterRecipeProgress)
        {
            CraftingProgress crafterProgress = GetCrafterProgress(crafterId, craftingSiteId);
            if (crafterProgress != null)
            {
                //remove recipe - if that was the last recipe progress remove the entire container for that crafter's
                //progress on that site.
                crafterProgress.RemoveRecipeProgress(crafterRecipeProgress);
                // Dropping the entry once its last recipe is gone means an empty CraftingProgress
                // is never kept, so a later lookup returns null and nothing empty gets serialised.
                if (crafterProgress.IsEmpty())
                {
                    var key = CreateKey(crafterId, craftingSiteId);
                    _craftingProgressDictionary.Remove(key);
                }
            }
        }

        /// <summary>
        /// Tuple keys compare element by element, so swapping crafterId and craftingSiteId here
        /// would address a different entry.
        /// </summary>
        private (string crafterId, string craftingSiteId) CreateKey(string crafterId, string craftingSiteId) => (crafterId, craftingSiteId);

        #region Serialisation
        public string SerializeJSON()
        {
            // JsonUtility cannot serialise a Dictionary or tuple keys, so the entries are copied
            // into a serialisable wrapper first.
            var serializedDictionary = new GenericTupleKeySerializableDictionary<string, string, CraftingProgress>();
            serializedDictionary.PopulateFromDictionary(_craftingProgressDictionary);
            return JsonUtility.ToJson(serializedDictionary);
        }

        private void PopulateFromJSON(string serialised)
        {
            var serializedDictionary = JsonUtility.FromJson<GenericTupleKeySerializableDictionary<string, string, CraftingProgress>>(serialised);
            // This replaces the whole dictionary, so anything added before this call is discarded.
            _craftingProgressDictionary = serializedDictionary.RetreaveDictionary();
        }
        #endregion
    }
}
