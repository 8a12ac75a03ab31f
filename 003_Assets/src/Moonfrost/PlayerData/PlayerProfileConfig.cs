/*
 * Asset that supplies the hotbar size and the starting profile; PlayerProfile clones it before
 * reading, and the starting profile is used only when no save exists.
 */
using CALVAREN.PlayerData;
using Moonfrost.PlayerData.Data;
using UnityEngine;

namespace Moonfrost.PlayerData
{
    [CreateAssetMenu(fileName = "PlayerInventoryConfig", menuName = "Moonfrost/Player/Inventory Config", order = 1)]
    public class PlayerProfileConfig : ScriptableObject
    {
        [SerializeField] 
        private int _hotbarSize;
        [SerializeField]
        private PlayerProfileData _startingPlayerProfile;

        public int HotbarSize => _hotbarSize;
        public PlayerProfileData StartingPlayerProfile => _startingPlayerProfile;
    }
}
