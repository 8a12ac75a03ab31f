/*
 * Holds door settings as an editable asset: the id of the default door, plus the sound effect
 * configs for opening and for closing a door. Each is exposed through a read-only getter.
 */
using UnityEngine;
using Moonfrost.Audio.Data;

namespace Moonfrost.WorldMap.Data
{
    [CreateAssetMenu(fileName = "DoorConfig", menuName = "Moonfrost/WorldMap/DoorConfig")]
    public class DoorConfig : ScriptableObject
    {
        [SerializeField]
        private string _defaultDoorId;
        public string DefaultDoorId => _defaultDoorId;
        
        [SerializeField]
        private AudioSFXConfig _openDoorSfx;
        public AudioSFXConfig OpenDoorSfx => _openDoorSfx;
        
        [SerializeField]
        private AudioSFXConfig _closeDoorSfx;
        public AudioSFXConfig CloseDoorSfx => _closeDoorSfx;
    }
}
