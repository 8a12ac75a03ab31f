/*
 * WWWForm whose uuid setter also adds a uuid form field, mapping null to an empty string.
 */
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    public class PingForm : WWWForm
    {
        private string _uuid;

        public string uuid
        {
            get => _uuid;
            set
            {
                var str = value ?? string.Empty;
                _uuid = str;
                AddField("uuid", str);
            }
        }
    }
}
