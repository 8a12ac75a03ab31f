/*
 * Closed, serializable form of the weighted option for audio clips.
 */
using CALVAREN.RandomChoice.Data;
using UnityEngine;

namespace Moonfrost.Items.Components {
    [System.Serializable]
    public class WeightedAudioOption : WeightedIntOption<AudioClip> {
    }
}
