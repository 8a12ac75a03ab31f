/*
 * Places one kind of item on random empty map tiles during a weather, keeping spawns apart. Enable
 * builds a list of candidate tiles: flat ground without excluded tags, empty, and not too close to
 * this element's spawns. If any candidates carry a preferred tag, only those are used. Each Spawn
 * call passes a percentage roll and a cooldown, picks a tile, places a new item and removes nearby
 * tiles from the candidates. The tile lists are static, so every spawning element shares them, and
 * each Enable replaces them.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Items;
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Tiling;
using MFAttributes;
using CALVAREN.RandomChoice;
using UnityEngine;
using Space = Moonfrost.WorldMap.Space;

namespace Moonfrost.Climates
{
    public class SpawningWeatherElement : WeatherElement
    {
        [SerializeField, ItemDefinitionID] private string m_spawnItemDef;
        [SerializeField, Tooltip("Chance for a spawn attempt to be successful, in percent"), Range(0, 100)] private float m_spawnChance = 100;
        [SerializeField, Tooltip("Time between spawn attempts")] private float m_spawnCooldownMin = 1;
        [SerializeField, Tooltip("Time between spawn attempts")] private float m_spawnCooldownMax = 1;
        [SerializeField, Tooltip("Minimum distance from existing weather spawns, including the ones produced by this component")] private int m_minDistanceApart = 1;
        [SerializeField, Tooltip("Tiles with this tag will be prioritised over everything else")] private List<Tag> m_preferableTags = new List<Tag>();
        [SerializeField, Tooltip("Tiles with this tag will never be selected")] private List<Tag> m_excludedTags = new List<Tag>();

        /// <summary>
        /// Compared with time since level load; set only after an item is placed.
        /// </summary>
        private float _nextSpawnTime = 0;
        
        private List<StaticItem> _instances = new List<StaticItem>();
        public int InstanceCount
        {
            get
            {
                // Drops destroyed items first, so the count covers only living spawns.
                _instances.RemoveAll((x) => !x);
                return _instances.Count;
            }
        }

        public override void Enable()
        {
            base.Enable();
            // The tiles of the map this weather now runs on (the static caches outlived the last map's).
            _allTilesCache = new List<Space>();
            _preferredTilesCache = new List<Space>();
            CacheValidTiles();
        }

        public override void Disable()
        {
            
        }

        static List<Space> _allTilesCache = new List<Space>();
        static List<Space> _preferredTilesCache = new List<Space>();
        
        public async UniTaskVoid Spawn()
        {
            // With a chance of 25 the threshold is 0.25, and the attempt goes on only when the
            // random value is below it.
            if (SeededRandom.GetNext() >= m_spawnChance * 0.01f) return;
            if (_nextSpawnTime > Time.timeSinceLevelLoad) return;
            
            // A tile can be occupied after it was cached, so the emptiness check is repeated here.
            IContainer space = ChooseSingleTile();
            if (space == null || space.IsEmpty == false)
                return;
            
            // The item data lookup is awaited, so the rest of this method may finish on a later
            // frame.
            StaticItem instance = (await ServiceLocator.Active.Get<Items.Data.ItemDataService>().GetItemAccessor(m_spawnItemDef)).GetInstanceForWorld(null);
            space.Place(instance);
            _instances.Add(instance);
            // Container is read after Place, so distances are measured from the tile the item went
            // into; with a distance of 3, a tile 2 units away on both x and z is removed, and one
            // 3 units away on either axis stays.
            _allTilesCache.RemoveAll((t) => Mathf.Abs(instance.Container.Position.x - t.Position.x) < m_minDistanceApart
                && Mathf.Abs(instance.Container.Position.z - t.Position.z) < m_minDistanceApart);
            // The next cooldown is drawn from the min to max range, for example 2 to 5 seconds
            // after this spawn.
            _nextSpawnTime = Time.timeSinceLevelLoad + SeededRandom.GetRange(m_spawnCooldownMin, m_spawnCooldownMax);
        }

        private void CacheValidTiles()
        {
            // Returns early when the list already has tiles; Enable empties it before calling.
            if (_allTilesCache?.Count > 0)
            {
                // means we've been cached already
                return;
            }
            
            // Flat ground with none of the excluded tags.
            foreach (var tile in ServiceLocator.Active.Get<MapLoader>().MapToUse
                .GetGround((x)=> x.IsGroundFlatAround && m_excludedTags.FindIndex((t)=>x.HasTag(t)) < 0))
            {
                // Check if location already has weather on it
                if (_instances.FindIndex((i) => Mathf.Abs(i.Container.Position.x - tile.Position.x) < m_minDistanceApart
                        && Mathf.Abs(i.Container.Position.z - tile.Position.z) < m_minDistanceApart)
                    >= 0) continue;
                
                if (tile.IsEmpty == false) continue; // check occupation, again need this early before also adding preferred tags
                
                // Every valid tile goes into the full list, and tagged ones also go into the
                // preferred list.
                _allTilesCache.Add(tile);
                
                ITerrainTagContainer terrainTagContainer = tile;
                if (m_preferableTags.FindIndex((t)=>terrainTagContainer.HasTag(t)) >= 0)
                    _preferredTilesCache.Add(tile);
            }
            
            if (_preferredTilesCache.Count > 0)
                _allTilesCache = _preferredTilesCache;
        }

        private IContainer ChooseSingleTile()
        {
            return _allTilesCache.RandomItem();
        }
    }
}
