/*
 * Plain data holder for a character index, map data, profile and pepper strings.
 */
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    public class SetCharacterForm
    {
        public int characterIndex;
        public string mapData;
        public string profile;
        public string pepper;
    }
}
