/*
 * Strong signup body without a password: only the key type name and the key, serialized to JSON by
 * ToString.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class SignupStrongNoPassForm
    {
        public string type;
        public string key;

        public SignupStrongNoPassForm(string type, string key)
        {
            this.type = type;
            this.key = key;
        }

        public override string ToString()
        {
             return JsonUtility.ToJson(this);
        }
    }
}
