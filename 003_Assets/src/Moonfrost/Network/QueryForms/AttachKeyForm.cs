/*
 * Serializable request body naming two keys with their types. ToString writes it as JSON through
 * JsonUtility, using the field names as keys. NetworkAccount.AttachKey puts the current key in the
 * first pair.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class AttachKeyForm
    {
        public string first_type;
        public string first_key;
        public string second_type;
        public string second_key;

        public AttachKeyForm(string first_type, string first_key, string second_type, string second_key)
        {
            this.first_type = first_type;
            this.first_key = first_key;
            this.second_type = second_type;
            this.second_key = second_key;
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
