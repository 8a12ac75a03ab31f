/*
 * Serializable settings groups edited in the Unity inspector. InfoFootsteps pairs a VFX reference
 * and a weighted SFX list for walking and for running. DayTimeAmbients holds a cross-fade time and
 * a list of ambient tracks, each naming a key with separate weighted audio options for day and
 * night.
 */
using Moonfrost.Audio.Data;
using Moonfrost.VFX;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost
{
    using Items.Components;

    [System.Serializable]
    public class InfoFootsteps
    {
        [field: SerializeField]
        public VFXAssetReference VFXFootstepWalk { get; private set; }
        [field: SerializeField]
        public VFXAssetReference VFXFootstepRun { get; private set; }

        [field: SerializeField]
        public AudioSFXWeightedListConfig SFXFootstepWalkConfig { get; private set; }
        [field: SerializeField]
        public AudioSFXWeightedListConfig SFXFootstepRunConfig { get; private set; }
    }

    [System.Serializable]
    public class DayTimeAmbients
    {
        [field: SerializeField]
        public float CrossFadeTime { get; private set; } = 1.0f;
        [field: SerializeField]
        public List<AmbientTrack> Tracks { get; private set; }

        [System.Serializable]
        public class AmbientTrack
        {
            [field: SerializeField]
            public string TrackKey { get; private set; }
            [field: SerializeField]
            public List<WeightedAudioOption> DayOptions { get; private set; } = new List<WeightedAudioOption>();
            [field: SerializeField]
            public List<WeightedAudioOption> NightOptions { get; private set; } = new List<WeightedAudioOption>();
        }
    }
}
