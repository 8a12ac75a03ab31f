/*
 * Asset holding per-environment tracking preferences. GetPreferencesForEnvironment returns the
 * first entry whose Environment exactly matches the key. On a miss it logs an error and retries
 * once with "dev", returning null only if that also fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.Tracking
{
    public class TrackingConfig : ScriptableObject
    {
        [Serializable]
        public class TrackingPreferences
        {
            [field:SerializeField] public string Environment { get; private set; }
            [field:SerializeField] public bool SendAnalytics { get; private set; }
            [field:SerializeField] public bool LogAnalytics { get; private set; }
        }

        private const string FALLBACK_ENVIRONMENT_KEY = "dev"; 
        
        [SerializeField] private List<TrackingPreferences> _preferences;

        public TrackingPreferences GetPreferencesForEnvironment(string environmentKey)
        {
            var lookup = _preferences.Find(x => string.Equals(x.Environment, environmentKey));

            if (lookup == null)
            {
                Debug.LogError($"Failed to locate tracking configuration for the environment \"{environmentKey}\"");

                // This check ends the recursion: a missing "dev" entry returns null instead of
                // looping.
                if (!string.Equals(environmentKey, FALLBACK_ENVIRONMENT_KEY))
                    return GetPreferencesForEnvironment(FALLBACK_ENVIRONMENT_KEY);

                return null;
            }

            return lookup;
        }
    }
}
