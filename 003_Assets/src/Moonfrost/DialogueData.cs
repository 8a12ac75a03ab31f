/*
 * Records which dialogue keys have been seen and the game timestamp stored for each, and
 * round-trips that record as JSON through a serializable dictionary wrapper. The constructor
 * restores from a string, RecordDialogue and ClearDialogue edit the map, and the query methods
 * read it.
 */
using System.Collections.Generic;
using UnityEngine;
using CALVAREN.Serialisation;
using CALVAREN.Serialisation.Helpers;

namespace Moonfrost
{
    [System.Serializable]
    public class DialogueData : ISerializable
    {
        public DialogueData(string serialised)
        {
            // A null or empty string leaves the map empty instead of parsing.
            if (string.IsNullOrEmpty(serialised))
            {
                return;
            }

            PopulateFromJSON(serialised);
        }

        /// <summary>
        /// Recording an existing key overwrites its timestamp; omitting the timestamp stores the
        /// default value.
        /// </summary>
        public void RecordDialogue(string key, GameTimestamp timestamp = default(GameTimestamp))
        {
            if (_diaglogueTimestamps.ContainsKey(key))
            {
                _diaglogueTimestamps[key] = timestamp;
                return;
            }

            _diaglogueTimestamps.Add(key, timestamp);
        }

        public void ClearDialogue(string key)
        {
            _diaglogueTimestamps.Remove(key);
        }

        public bool HasSeenDialogue(string key)
        {
            return _diaglogueTimestamps.ContainsKey(key);
        }

        public bool IsDialogueExpired(string key, GameTimestamp timestamp = default(GameTimestamp))
        {
            // Expired when the key was never recorded or its stored timestamp is earlier than the
            // one given; an equal timestamp is not expired.
            return !_diaglogueTimestamps.ContainsKey(key) || _diaglogueTimestamps[key] < timestamp;
        }

        public GameTimestamp GetTimestampForDialogue(string key)
        {
            if (!_diaglogueTimestamps.ContainsKey(key))
            {
                // Unknown keys return the same default an omitted-timestamp record stores, so this
                // cannot tell the two apart; HasSeenDialogue can.
                return default(GameTimestamp);
            }

            return _diaglogueTimestamps[key];
        }

        public string SerializeJSON()
        {
            GenericSerializableDictionary<string, GameTimestamp> serialisableDictionary = new GenericSerializableDictionary<string, GameTimestamp>();
            serialisableDictionary.PopulateFromDictionary(_diaglogueTimestamps);
            return JsonUtility.ToJson(serialisableDictionary);
        }

        private void PopulateFromJSON(string serialised)
        {
            GenericSerializableDictionary<string, GameTimestamp> serialisableDictionary = JsonUtility.FromJson<GenericSerializableDictionary<string, GameTimestamp>>(serialised);
            // Replaces the whole map with the parsed contents.
            _diaglogueTimestamps = serialisableDictionary.RetreaveDictionary();
        }

        private Dictionary<string, GameTimestamp> _diaglogueTimestamps = new Dictionary<string, GameTimestamp>();
    }
}
