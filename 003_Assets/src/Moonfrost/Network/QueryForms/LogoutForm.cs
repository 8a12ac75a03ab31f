/*
 * Serializable body carrying only the session token, turned into JSON by ToString for the logout
 * request.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class LogoutForm
    {
        public string token;

        public LogoutForm(string token)
        {
            this.token = token;
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
