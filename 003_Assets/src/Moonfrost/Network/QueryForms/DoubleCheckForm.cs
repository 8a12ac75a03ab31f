/*
 * Serializable body holding two typed keys, written by ToString as JSON with key_type_1, key_1,
 * key_type_2 and key_2. NetworkAccount sends the current key first and a Steam key second.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class DoubleCheckForm
    {
        public string key_type_1;
        public string key_1;
        public string key_type_2;
        public string key_2;

        public DoubleCheckForm(string key_type_1, string key_1, string key_type_2, string key_2)
        {
            this.key_type_1 = key_type_1;
            this.key_type_2 = key_type_2;
            this.key_1 = key_1;
            this.key_2 = key_2;
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
