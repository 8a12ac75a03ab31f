/*
 * Holds inspector-set audio settings: mixer groups for music, sound effects and ambience, an SFX
 * concurrency limit, and cutoff, duration and curves for the ambient low- and high-pass filters.
 * It also holds per-mode music mixer groups, fade curves and playlists. The properties are
 * serialized through their backing fields, so they can be edited in the inspector but are
 * read-only to other code.
 */
using System.Collections.Generic;
using Moonfrost.AudioSystem;
using CALVAREN;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace Moonfrost.AudioSystem
{
    public class AudioConfig : MonoBehaviour
    {
        [field: SerializeField] public AudioMixerGroup MusicMixerGroup { get; private set; }

        [field: SerializeField] public AudioMixerGroup SFXMixerGroup { get; private set; }

        [field: SerializeField] public AudioMixerGroup AmbientMixerGroup { get; private set; }
        
        [field: SerializeField] public float DSPTime { get; private set; }
        
        /// <summary>
        /// Unlike the properties, this is a public field that any code can change; it defaults to
        /// 1.
        /// </summary>
        [SerializeField] public int MaxConcurrentSFX = 1;
        
        /// <summary>
        /// The Header attribute targets the backing field, so the inspector groups the filter
        /// settings under a heading.
        /// </summary>
        [field: Header("Ambient Low Pass Filter")]
        [field: SerializeField] public bool TriggerLowPassFilter { get; private set; } = true;
        /// <summary>
        /// Defaults to a cutoff of 3000 and a duration of 0.3; separate curves shape enabling and
        /// disabling.
        /// </summary>
        [field: SerializeField] public float LowPassFilterCutoff { get; private set; } = 3000f;
        [field: SerializeField] public float LowPassFilterCutoffDuration { get; private set; } = 0.3f;
        [field: SerializeField] public AnimationCurve LowPassFilterCutoffEnableCurve { get; private set; }
        [field: SerializeField] public AnimationCurve LowPassFilterCutoffDisableCurve { get; private set; }
        
        [field: Header("Ambient High Pass Filter")]
        [field: SerializeField] public bool TriggerHighPassFilter { get; private set; } = true;
        /// <summary>
        /// High-pass counterpart, defaulting to a cutoff of 13000 with the same 0.3 duration.
        /// </summary>
        [field: SerializeField] public float HighPassFilterCutoff { get; private set; } = 13000f;
        [field: SerializeField] public float HighPassFilterCutoffDuration { get; private set; } = 0.3f;
        [field: SerializeField] public AnimationCurve HighPassFilterCutoffEnableCurve { get; private set; }
        [field: SerializeField] public AnimationCurve HighPassFilterCutoffDisableCurve { get; private set; }
        
        [field: Header("BackgroundMusic")]
        [field: SerializeField] public AudioMixerGroup FarmModeMixerGroup { get; private set; }
        [field: SerializeField] public AnimationCurve FarmModeFadeCurve { get; private set; }
        [field: SerializeField] public List<MusicTrack> Playlist { get; private set; }

        [field: SerializeField] public AudioMixerGroup BuildModeMixerGroup { get; private set; }
        [field: SerializeField] public AnimationCurve BuildModeFadeCurve { get; private set; }
        /// <summary>
        /// Build mode keeps separate day and night playlists, while farm mode uses the single
        /// Playlist.
        /// </summary>
        [field: SerializeField] public List<MusicTrack> BuildModeDayPlaylist { get; private set; }
        [field: SerializeField] public List<MusicTrack> BuildModeNightPlaylist { get; private set; }
    }   
}
