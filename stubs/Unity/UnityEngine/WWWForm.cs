// Stand-in for UnityEngine.WWWForm: keeps the fields the game adds.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value)
        {
            _fields[fieldName] = value;
        }
    }
}
