/*
 * Spawns wild creatures on random free tiles and can despawn and respawn them. Each non-null map
 * load spawns one instance per definition the creature loader returns. CacheAllAndDespawn
 * remembers the definitions of all registered creatures and destroys them; RestoreFromCache spawns
 * them again on the current map and then clears the cache.
 */
using CALVAREN.RandomChoice;

using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Tiling;

using System.Collections.Generic;

namespace Moonfrost.Creatures
{
    public class WildlifeService : IGameService
    {
        private List<Creature> _creatures = new List<Creature>();

        private List<CreatureDefinition> _cachedDespawned = new List<CreatureDefinition>();

        void IGameService.Initialize(System.Action<bool> callback)
        {
            ServiceLocator.Active.Get<MapLoader>().OnMapLoaded += map => { if (map != null) SpawnRandomlyOn(map, new List<CreatureDefinition>(new Data.CreatureSODataLoader().GetAll())); };
            callback(true);
        }

        void IGameService.Destroy()
        {

        }

        public void Register(Creature creature)
        {
            _creatures.Add(creature);
        }

        public void CacheAllAndDespawn()
        {
            Map map = ServiceLocator.Active.Get<MapLoader>().MapToUse;

            foreach (var creature in _creatures)
            {
                // Positions are not kept: restoring picks fresh random tiles for the cached
                // definitions.
                _cachedDespawned.Add(creature.Definition);
                map.RemoveObject(creature);
                UnityEngine.Object.Destroy(creature.gameObject);
            }

            // Tracking is cleared here; restored creatures register again as SpawnRandomlyOn
            // places them.
            _creatures.Clear();
        }

        public void RestoreFromCache()
        {

            SpawnRandomlyOn(
                ServiceLocator.Active.Get<MapLoader>().MapToUse,
                _cachedDespawned
                );

            _cachedDespawned.Clear();
        }

        public void SpawnRandomlyOn(Map map, List<CreatureDefinition> creatures, params Tag[] tagsToAvoid)
        {
            // Works on a copy of the map's terrain tiles. Tiles are drawn without replacement, so
            // each is tested at most once across all definitions.
            List<TileTerrain> allTiles = new List<TileTerrain>(map.GridTerrain);

            foreach (var creature in creatures)
            {
                // A definition gets no instance when the tile pool runs out, and any later
                // definitions then find the pool empty too.
                while (allTiles.Count > 0)
                {
                    TileTerrain tile = allTiles.RandomItem();
                    allTiles.Remove(tile);

                    // A tile qualifies when the ground around it is flat, the creature's shape
                    // fits unoccupied there, and it carries none of tagsToAvoid; an empty
                    // tagsToAvoid passes every tile.
                    if (tile.IsGroundFlatAround &&
                        map.ShapeIsUnoccupiedAt(creature.AreaShape, tile.WorldPos) &&
                        System.Array.TrueForAll(tagsToAvoid, x => !tile.HasTag(x)))
                    {
                        // remove all surrounding tiles so that there isn't another option for spawning on the same tile
                        new List<TileTerrain>(tile.AllNeighboursPerDir).ForEach(x => allTiles.Remove(x));

                        Creature inst = creature.GetInstanceForWorld();

                        inst.transform.position = tile.WorldPos;

                        inst.Initialise(creature);
                        Register(inst);

                        map.PlaceObject(inst, tile.WorldPos);
                        break;
                    }
                }
            }
        }
	}
}
