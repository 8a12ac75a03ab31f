/*
 * Stores an ordered list of goals as a ScriptableObject asset and unfolds them one at a time,
 * sharing a single NPC loader across all goals.
 */
using CALVAREN.Items.Data;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Moonfrost.Items.Data;
using Moonfrost.Tags.Data;
using Moonfrost.Creatures.Data;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Moonfrost.PlayerData.Goals
{
    [CreateAssetMenu(fileName = "PlayerGoalTrack", menuName = "Moonfrost/Progression/Player Goal Track")]
    public class PlayerGoalTrack : ScriptableObject
    {
        [JsonIgnore]
        public IReadOnlyList<PlayerGoal> Goals { get { return _goals; } }
        [SerializeField]
        [DataMember(Name = "Goals")]
        List<PlayerGoal> _goals;

        public async UniTask Unfold(IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, ITagDataLoader tagDataLoader)
        {
            NPCSODataLoader npcLoader = new NPCSODataLoader();
            foreach (var goal in _goals)
            {
                // Each goal is awaited in turn, so goals unfold in list order and an exception
                // stops the rest.
                await goal.Unfold(itemAccessorLoader, tagDataLoader, npcLoader);
            }
        }
    }
}
