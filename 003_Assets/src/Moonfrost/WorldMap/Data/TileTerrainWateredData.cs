/*
 * Extends the shared status data for the watered state with a footstep sound config and a footstep
 * VFX asset reference, both exposed through read-only getters.
 */
using System;
using UnityEngine;
using CALVAREN.WorldMap;
using UnityEngine.AddressableAssets;
using Moonfrost.Audio.Data;
using Moonfrost.WorldMap.Data;
using Moonfrost.VFX;
using MFAttributes;
using Timer = Moonfrost.Timer;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class TileTerrainWateredData : TileTerrainStatusData
    {
        [SerializeField]
        private AudioSFXConfigBase _footstepSFX;
        public AudioSFXConfigBase FootstepSFX => _footstepSFX;
        
        [SerializeField]
        private VFXAssetReference _footstepVFX;
        public VFXAssetReference FootstepVFX => _footstepVFX;
    }
}
