/*
 * JSON body for the waitlist check, holding the key and the key type name. The type field is named
 * keytype, with no underscore, unlike the login forms.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class WaitlistCheckForm
    {
        public string keytype;
        public string key;

        public WaitlistCheckForm(string keytype, string key)
        {
            this.keytype = keytype;
            this.key = key;
        }

        public override string ToString()
        {

            return JsonUtility.ToJson(this);
        }
    }
}
