/*
 * Two save containers with text formats. MapSaveData writes key:value pairs joined by '$', and
 * ProfileSaveData writes the profile string, then '$', then the position. Each ToString writes the
 * format its DeserializeFromString reads.
 */
using Moonfrost.Serialization.Helpers;
using System;
using CALVAREN.Serialisation.Helpers;

namespace Moonfrost.SaveSystem
{
    namespace SaveDataTypes
    {
        [Serializable]
        public class MapSaveData
        {
            public StringStringDictionaryArray mapData;
            public MapSaveData()
            {
                mapData = new StringStringDictionaryArray();
            }

            public void DeserializeFromString(string data)
            {
                // An empty string leaves the existing entries untouched.
                if (string.IsNullOrEmpty(data)) return;

                string[] cachedMapArrays = data.Split('$');
                foreach (string m in cachedMapArrays)
                {
                    string[] cachedMap = m.Split(':');
                    // Appends to mapData without clearing it: "a:1$b:2" adds (a, 1) and then (b,
                    // 2).
                    this.mapData.Add(cachedMap[0], cachedMap[1]);
                }
            }

            public override string ToString()
            {
                string serializedData = "";
                for (int i = 0; i < this.mapData.items.Length; i++)
                {
                    serializedData = serializedData +
                        mapData.items[i].key +
                        ":" +
                        mapData.items[i].value;

                    // The separator goes only between entries, so two entries give "a:1$b:2" and
                    // no entries give "".
                    if (i != this.mapData.items.Length - 1)
                        serializedData += "$";
                }

                return serializedData;
            }
        }

        [Serializable]
        public class ProfileSaveData
        {
            public string playerProfile;
            public SerializableVector3 playerPosition;
            /// <summary>
            /// Excluded from serialization; it is set to true only after a successful parse or a
            /// gathered save.
            /// </summary>
            [NonSerialized] public bool isFilled;

            public void DeserializeFromString(string data)
            {
                if (string.IsNullOrEmpty(data)) return;

                string[] cachedData = data.Split('$');
                playerProfile = cachedData[0];
                // The second '$'-separated segment is parsed by SerializableVector3 into the
                // position.
                playerPosition = new SerializableVector3(cachedData[1]);
                isFilled = true;
            }

            public override string ToString()
            {
                return playerProfile + "$" + playerPosition.ToString();
            }
        }
    }


}
