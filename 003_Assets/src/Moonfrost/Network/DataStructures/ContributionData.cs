/*
 * Collects contribution amounts in a dictionary keyed by action type, item and group. Repeated
 * commits for the same key add to one entry instead of creating a new one. GetEntries returns the
 * totals as an array. ToString serializes the same totals as JSON under an "entries" field, and
 * Clear empties them, for example after a send.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.Network.DataStructures
{
    public class ContributionData 
    {
        public bool isEmpty => keyValuePairs.Count == 0;

        public void Commit(string type, string itemId, string groupId, int amount)
        {
            if (groupId == null)
            {
                groupId = string.Empty;
            }
            // The key is built from the raw, case-sensitive strings, so "Wood" and "wood" create
            // separate entries even though both are stored lowercased as "wood".
            string key = type + itemId + groupId;
            if (!keyValuePairs.ContainsKey(key))
            {
                // The first commit for a key stores lowercased copies and the starting amount.
                // type and itemId must not be null, because ToLower would throw, while a null
                // groupId has already been replaced by an empty string above.
                keyValuePairs.Add(key, new ContributionEntry() { actionType = type.ToLower(), actionItemId = itemId.ToLower(), actionItemGroupId = groupId.ToLower(), value = amount});
                return;
            }
            // Later commits add to the stored value, so committing ("Build","Wall",null,2) and
            // then the same key with 3 leaves value 5.
            keyValuePairs[key].value += amount;
        }

        public void Clear()
        {
            keyValuePairs.Clear();
        }

        public ContributionEntry[] GetEntries()
        {
            return keyValuePairs.Values.ToArray();
        }

        public override string ToString()
        {

            // Produces JSON of the form {"entries":[...]}, with each entry's four fields in the
            // order that Dictionary enumeration gives.
            return JsonUtility.ToJson(new ContributionModelData() { entries = keyValuePairs.Values.ToArray() });
        }

        private Dictionary<string, ContributionEntry> keyValuePairs = new Dictionary<string, ContributionEntry>();

        private class ContributionModelData
        {
            public ContributionEntry[] entries;
        }

        [System.Serializable]
        public class ContributionEntry
        {
            public string actionType;
            public string actionItemId;
            public string actionItemGroupId;
            public int value;
        }
    }


}
