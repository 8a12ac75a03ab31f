/*
 * Has the same fields as LoginCheckForm and is used by Login when no password is sent. ToString
 * yields JSON with base_type, key_type and key.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class LoginForm
    {
        public string base_type;
        public string key_type;
        public string key;

        public LoginForm(string base_type, string key_type, string key)
        {
            this.base_type = base_type;
            this.key_type = key_type;
            this.key = key;
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
