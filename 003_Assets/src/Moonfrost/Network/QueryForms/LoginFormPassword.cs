/*
 * Login body that adds a password field to base type, key type and key. NetworkAccount uses it
 * only when a password was set or restored, passing the stored hex SHA-256 digest.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class LoginFormPassword
    {
        public string base_type;
        public string key_type;
        public string key;
        public string password;

        public LoginFormPassword(string base_type, string key_type, string key, string password)
        {
            this.base_type = base_type;
            this.key_type = key_type;
            this.key = key;
            this.password = password;
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this);

        }
    }
}
