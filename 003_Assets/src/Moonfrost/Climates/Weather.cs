/*
 * Holds one weather state: its visual elements, spawners, tag rules and global lighting and wind
 * values. Enable builds the state's tags and creates each element prefab under the map's weather
 * host. It picks one weighted spawn list, creates its spawners, works out the spawn cap and starts
 * the tag and spawn coroutines on the weather machine, since an asset cannot run coroutines
 * itself. SetStrength passes strength to the elements and also gates spawning and tag providers.
 * Disable stops both coroutines, disables and releases every instance and resets strength. The
 * runtime lists are stored on the asset itself, so each Enable needs a matching Disable.
 */
using DevLocker.References;
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.WorldMap;
using CALVAREN.RandomChoice.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using Cysharp.Threading.Tasks;
using CALVAREN.RandomChoice;
using Object = UnityEngine.Object;

namespace Moonfrost.Climates
{
    [CreateAssetMenu(fileName = "Weather", menuName = "Moonfrost/Weather/Weather State")]
    public class Weather : ScriptableObject, IWeatherTagContainer
    {
        [SerializeField] private List<AssetReferenceT<WeatherElement>> m_weatherElementPrefabs;
        [SerializeField] private List<WeightedSpawnList> m_spawnLists = new List<WeightedSpawnList>();

        /// <summary>
        /// One weighted choice of spawner prefabs; Enable draws one list per run.
        /// </summary>
        [Serializable]
        public class WeightedSpawnList: WeightedIntOption<List<AssetReferenceT<SpawningWeatherElement>>>
        { }

        /// <summary>
        /// Seconds between spawn rounds in CoSpawn.
        /// </summary>
        [SerializeField, Tooltip("Time between spawn attempts")] private float m_spawnTiming;

        [field: SerializeField] public TransitionSettings Transition { get; private set; }
        
        [Serializable]
        public struct TransitionSettings
        {
            public float MinFadeIn;
            public float MaxFadeIn;
            public float MinFadeOut;
            public float MaxFadeOut;
        }
        
        [field: Header("Global parameters")]
        [field: SerializeField] public float LightingModifier { get; private set; }
        [field: SerializeField] public float WindStrengthModifier { get; private set; }
        [field: SerializeField] public Vector2 WindDirectionModifier { get; private set; }
        [field: SerializeField] public float SpecularModifier { get; private set; }
        [field: SerializeField] public float CloudDensity { get; private set; }
        /// <summary>
        /// Public field with no getter; it is not read in this class.
        /// </summary>
        public int WeatherZoomLevel;

        /// <summary>
        /// Runtime state is not serialized, so it starts fresh when the asset is loaded, but it is
        /// shared by all users of the asset.
        /// </summary>
        [NonSerialized] private List<AssetReferenceT<SpawningWeatherElement>> _selectedSpawnList;
        [NonSerialized] private List<WeatherElement> _weatherElementInstances = new List<WeatherElement>();
        [NonSerialized] private List<SpawningWeatherElement> _weatherSpawnInstances = new List<SpawningWeatherElement>();
        [NonSerialized] private float _strength;
        [NonSerialized] private int _spawnCap;
        [NonSerialized] private Coroutine _applyTagsCoroutine;
        [NonSerialized] private Coroutine _spawnCoroutine;

        [Header("Tag distribution")]
        [SerializeField, Tooltip("How often to apply tags. Lower values lead to higher performance cost of searching for valid recipients")]
        private float m_tagApplicationPauseDuration = 0.2f;
        [SerializeField, Tooltip("How many targets to apply tags to, per application")]
        private int m_numberOfTagTargets = 10;
        [SerializeField, Tooltip("Physical state tags that characterise this weather")]
        private List<Tag> _ownTags;
        [SerializeField, Tooltip("Tags to give to entities on the map based on their own tags")]
        private List<FilteredTagList> _tagProviders = new List<FilteredTagList>();
        /// <summary>
        /// Built in Enable from the pause duration and reused on every tag cycle.
        /// </summary>
        private WaitForSeconds _tagApplicationPause;

        [Header("Spawn settings")]
        [SerializeField, Tooltip("Maximum number of weather spawns this weather supports, -1 for unlimited")]
        private int m_maximumSpawnLimit = -1;

        private WeatherMachine _weatherMachineService;
        /// <summary>
        /// Resolved on first use and then cached.
        /// </summary>
        private WeatherMachine weatherMachine => _weatherMachineService == null ? (_weatherMachineService = ServiceLocator.Active.Get<WeatherMachine>()) : _weatherMachineService;

        protected Tags.PhysicalStateCollection _physicalStates;
        protected Tags.TagCollection<Tags.WeatherStateTag> _weatherStateTags;

        Tags.PhysicalStateCollection Tags.ITagContainer<Tags.PhysicalStateTag, Tags.PhysicalStateCollection>.Tags => _physicalStates;
        Tags.TagCollection<Tags.WeatherStateTag> Tags.ITagContainer<Tags.WeatherStateTag, Tags.TagCollection<Tags.WeatherStateTag>>.Tags => _weatherStateTags;

        /// <summary>
        /// Creates new collections on each call, then adds each of the weather's own tags that fits
        /// and is not already present, so a repeated tag is added once.
        /// </summary>
        public void InitialiseTags()
        {
            _physicalStates = new Tags.PhysicalStateCollection(this);
            _weatherStateTags = new Tags.TagCollection<Tags.WeatherStateTag>();
            IWeatherTagContainer tagContainer = this;
            foreach (Tag tag in _ownTags)
            {
                if (tagContainer.CompatibleWith(tag) && !tagContainer.HasTag(tag))
                {
                    tagContainer.AddTag(tag);
                }
            }
        }
        
        /// <summary>
        /// Get tags from all TagProviders. Note - tags provided are not auto-tracked, so are not automatically removed from the item.
        /// </summary>
        /// <param name="tagged"></param>
        /// <param name="acquiredTagCollection"></param>
        /// <returns>True if all providers meet their filters, activation thresholds.</returns>
        public bool AddCompatibleTags(Tags.ITagContainer tagged, System.Collections.Generic.List<Tag> acquiredTagCollection)
        {
            // Providers below their strength threshold make the result false but do not stop the
            // others; at strength 0.5 with thresholds 0.3 and 0.8, only the first adds tags and
            // the method returns false.
            bool success = true;
            foreach (var tagProvider in _tagProviders)
            {
                if (_strength < tagProvider.StrengthThreshold)
                {
                    success = false;
                    continue;
                }

                var tags = tagProvider.GetTagsFor(tagged);
                if (tags != null)
                    acquiredTagCollection.AddRange(tags);
            }

            return success;
        }

        public void Enable()
        {
            // Tags are built before anything else so that elements and coroutines see them.
            InitialiseTags();

            var map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            // Created before the tag coroutine starts, because that loop waits on it.
            _tagApplicationPause = new WaitForSeconds(m_tagApplicationPauseDuration);
            
            foreach (var weatherElementPrefab in m_weatherElementPrefabs)
            {
                var instance = weatherElementPrefab.InstantiateAs<WeatherElement>(map.MapObjectHosts.WeatherEffects);
                _weatherElementInstances.Add(instance);
                instance.Enable();
            }

            if (m_spawnLists.Count > 0)
            {
                _selectedSpawnList = m_spawnLists.RandomElementSmart()?.Option;
                foreach (var weatherSpawn in _selectedSpawnList)
                {
                    var instance = weatherSpawn.InstantiateAs<SpawningWeatherElement>(map.MapObjectHosts.WeatherEffects);
                    _weatherSpawnInstances.Add(instance);
                    instance.Enable();
                }
            }
            
            // Any negative cap means no limit; with a map cap of -1 and a weather limit of 5, the
            // cap is min(5, int.MaxValue) = 5.
            int mapCap = map.InfoMap.WeatherSpawnCap >= 0 ? map.InfoMap.WeatherSpawnCap : int.MaxValue;
            int thisWeatherCap = m_maximumSpawnLimit >= 0 ? m_maximumSpawnLimit : int.MaxValue;
            _spawnCap = Mathf.Min(thisWeatherCap, mapCap);
            
            // Started last, after instances and the cap exist, because both loops read them.
            _applyTagsCoroutine = weatherMachine.StartCoroutine(CoApplyTags());
            _spawnCoroutine = weatherMachine.StartCoroutine(CoSpawn());
        }

        public void WeatherScale(int m_zoomLevel) 
        {
            foreach (var instance in _weatherElementInstances)
            {
                instance.WeatherScaleZoom(m_zoomLevel);
            }
        }

        public void Disable()
        {
            // Coroutines are stopped first so they no longer touch instances while those are
            // released.
            if (_applyTagsCoroutine != null) weatherMachine.StopCoroutine(_applyTagsCoroutine);
            if (_spawnCoroutine != null) weatherMachine.StopCoroutine(_spawnCoroutine);
            _applyTagsCoroutine = null;
            _spawnCoroutine = null;
            
            foreach (var instance in _weatherElementInstances)
            {
                instance.Disable();
                // Each element gets its own Disable call before its instance goes back to
                // Addressables.
                Addressables.ReleaseInstance(instance.gameObject);
            }
            _weatherElementInstances.Clear();
            
            foreach (var instance in _weatherSpawnInstances)
            {
                instance.Disable();
                Addressables.ReleaseInstance(instance.gameObject);
            }
            _weatherSpawnInstances.Clear();
            
            // Zero strength puts spawning and tag providers back below their thresholds.
            _strength = 0;
        }

        private IEnumerator CoApplyTags()
        {
            if (_tagProviders.Count == 0) yield break; // Nothing to do
            
            // Only providers marked as active are applied by this loop.
            List<FilteredTagList> activeProviders = new List<FilteredTagList>(_tagProviders.Count);
            foreach (var tagProvider in _tagProviders)
            {
                if (tagProvider.ApplyActively) activeProviders.Add(tagProvider);
            }
            if (activeProviders.Count == 0) yield break;  // Nothing to do
            
            while (true)
            {
                // The map is read again each cycle rather than kept from Enable.
                var map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
                foreach (var tagProvider in activeProviders)
                {
                    // Checked each cycle, so a provider turns on or off as strength crosses its
                    // threshold.
                    if (_strength < tagProvider.StrengthThreshold) continue;
                    
                    foreach (var recepient in map.GetTaggedRandom(m_numberOfTagTargets))
                    {
                        // Skips a recipient when the random value is above the provider's chance.
                        if (SeededRandom.GetNext() > tagProvider.ChanceToApply) continue; // Failed due do random chance
                        var tags = tagProvider.GetTagsFor(recepient);
                        if (tags != null)
                        {
                            foreach (var tag in tags)
                            {
                                recepient.AddTag(tag);
                                // One tag per frame spreads the work of adding many tags.
                                yield return new WaitForEndOfFrame();
                            }
                        }
                    }
                }
                yield return _tagApplicationPause;
            }
        }

        private IEnumerator CoSpawn()
        {
            // Spawning does not begin until the weather reaches full strength.
            while (_strength < 1)
            {
                yield return null;
            }
            
            // When strength drops below 1, this coroutine ends and starts again only on the next
            // Enable.
            while (_strength >= 1)
            {
                yield return new WaitForSeconds(m_spawnTiming);
                int count = 0;
                // Adds up the live spawns of all spawners.
                foreach (var spawner in _weatherSpawnInstances) count += spawner.InstanceCount;
                if (count < _spawnCap)
                {
                    foreach (var spawner in _weatherSpawnInstances)
                    {
                        // Every spawner makes one attempt per round; each attempt still has to
                        // pass its own chance and cooldown.
                        spawner.Spawn().Forget();
                    }
                }
            }
        }
        
        public void SetStrength(float value)
        {
            _strength = value;
            _weatherElementInstances.ForEach(x => x.SetStrength(value));
        }
        
        /// <summary>
        /// The Vector4 converts to Vector2, so z and w are dropped.
        /// </summary>
        public void SetWindDirection(Vector4 value)
        {
            _weatherElementInstances.ForEach(x => x.SetWindDirection(value));
        }
    }
}
