/*
 * Wraps a goal's unlocks for saving, serializing fields rather than properties, and passes the
 * empty check on to the unlocks.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Moonfrost.PlayerData.Goals
{
    [JsonObject(MemberSerialization.Fields)]
    [System.Serializable]
    public class GoalRewardCollection
    {
        public GoalUnlockCollection Unlocks => _unlocks;
        public bool IsEmpty => _unlocks.IsEmpty;
    
        [SerializeField] private GoalUnlockCollection _unlocks = default;
    }
}
