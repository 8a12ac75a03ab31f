/*
 * Weak signup body with the key type name and key; same JSON shape as SignupStrongNoPassForm, but
 * posted to the weak signup endpoint.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class SignupWeakForm
    {
        public string type;
        public string key;

        public SignupWeakForm(string type, string key)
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
