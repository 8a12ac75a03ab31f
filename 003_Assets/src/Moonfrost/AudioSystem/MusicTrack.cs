/*
 * Pairs an intro clip with a loop clip; it is serializable, so playlists of tracks can be edited
 * in the inspector.
 */
using UnityEngine;

namespace Moonfrost.AudioSystem
{
    [System.Serializable]
    public class MusicTrack
    {
        [field: SerializeField]
        public AudioClip IntroClip { get; private set; }
        [field: SerializeField]
        public AudioClip LoopClip { get; private set; }
    }   
}
