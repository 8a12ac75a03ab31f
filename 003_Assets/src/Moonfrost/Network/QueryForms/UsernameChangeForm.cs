/*
 * Serializable body holding only the new username, turned into JSON by ToString for the username
 * update.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{

    [Serializable]
    public class UsernameChangeForm
    {
        public string username;
        public UsernameChangeForm(string username)
        {
            this.username = username;
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
