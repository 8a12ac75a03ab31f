/*
 * JSON body for strong signup. The type field receives the KeyType name and password receives the
 * hex digest from SetPassword.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class SignupStrongForm
    {
        public string type;
        public string key;
        public string password;

        public SignupStrongForm(string type, string key, string password)
        {
            this.type = type;
            this.key = key;
            this.password = password;
        }

        public override string ToString()
        {
             return JsonUtility.ToJson(this);
        }
    }
}
