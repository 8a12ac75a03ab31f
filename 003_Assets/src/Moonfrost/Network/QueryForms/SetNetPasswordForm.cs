/*
 * JSON body of email and password. NetworkAccount fills email with its current key and password
 * with the stored digest.
 */
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    public class SetNetPasswordForm
    {
        public string email;
        public string password;

        public SetNetPasswordForm(string email, string password)
        {
            this.email = email;
            this.password = password;
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
