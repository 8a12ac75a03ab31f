/*
 * Spawns, tracks and releases doodad instances on the map. These come from two sources: placed
 * doodads backed by DataDoodad entries in a DataDoodadMap, and doodads generated per terrain tile
 * from InfoMap noise settings. Every spawned doodad goes through AddDoodad, which loads its
 * definition, gets a puppet from DoodadLoader and files it in _doodadCollection under its terrain
 * cell. Placed ones are also keyed by their data in _manuallyPlacedDoodads, and generated ones are
 * listed in _generatedDoodads. SpawnDoodads runs RefreshBakedDoodads before
 * GenerateTerrainDoodads, so cells already holding a placed doodad get no generated ones.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Editing;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Tiling;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers.Doodads
{
    public class MapDoodadManager
    {
        private DoodadLoader _doodadLoader = new DoodadLoader();
        private DoodadSODataLoader _doodadDataLoader = new DoodadSODataLoader();
        
        /// <summary>
        /// Doodad that exist on the world because of a placed doodad entity data. Key is the actual doodad entity/data
        /// </summary>
        private Dictionary<DataDoodad, Doodad> _manuallyPlacedDoodads = new Dictionary<DataDoodad, Doodad>();
        
        /// <summary>
        /// All doodads that exist on the world per terrain where they are placed
        /// </summary>
        private Dictionary<GridTerrainCoordinate, List<Doodad>> _doodadCollection = new Dictionary<GridTerrainCoordinate, List<Doodad>>();

        /// <summary>
        /// Doodads that are generated on the map, not serialized anywhere
        /// </summary>
        private List<Doodad> _generatedDoodads = new List<Doodad>();

        /// <summary>
        /// Until SetupDependencies is called, spawned puppets are parented to null, which places
        /// them at the scene root.
        /// </summary>
        private Transform _doodadsRoot = null;
        /// <summary>
        /// Set only by RefreshBakedDoodads with a non-null map; before that, placing and removing
        /// doodads does not update any saved data.
        /// </summary>
        private DataDoodadMap _dataDoodadMap = null;

        /// <summary>
        /// Counts only generated doodads, so a map with only placed doodads reports false.
        /// </summary>
        public bool DoodadsGenerated => _generatedDoodads.Count > 0;
        private bool _doodadsGenerating = false;
        public bool DoodadsGenerating => _doodadsGenerating;

        public void SetupDependencies(Transform doodadsRoot)
        {
            _doodadsRoot = doodadsRoot;
        }

        /// <summary>
        /// Builds new data for the definition and position, spawns it, tracks it as placed, records
        /// an undo state, then appends the data to the current DataDoodadMap when one is known.
        /// </summary>
        public async UniTask<Doodad> PlaceDoodad(DoodadDefinition doodadDefinition, Vector3 position, IMapEditorUndo mapEditorUndo = null)
        {
            var doodadData = new DataDoodad()
            {
                DefinitionId = doodadDefinition.Id,
                Position = position
            };
            
            var doodadPlaced = await AddDoodad(doodadData);
            _manuallyPlacedDoodads.Add(doodadPlaced.Data, doodadPlaced);
            mapEditorUndo?.RegisterMapUndo();

            //if this manager got the data doodad map, save the placed doodad the data
            if (_dataDoodadMap != null)
            {
                _dataDoodadMap.PlacedDoodads.Add(doodadData);
            }
            
            return doodadPlaced;
        }
        
        public void RemovePlacedDoodad(Doodad doodad, IMapEditorUndo mapEditorUndo = null)
        {
            // Doodads not tracked as placed, such as generated ones, are ignored, and no undo
            // state is recorded for them.
            DataDoodad doodadData = doodad.Data;
            if (_manuallyPlacedDoodads.ContainsKey(doodadData))
            {
                //Add a undo state
                mapEditorUndo?.RegisterMapUndo();
                
                RemoveDoodad(doodad);
                _manuallyPlacedDoodads.Remove(doodadData);

                //if this manager got the data doodad map, remove the doodad from the data placed
                _dataDoodadMap?.PlacedDoodads?.Remove(doodadData);

            }
        }

        /// <summary>
        /// Without terrain or an InfoMap nothing is spawned at all, including placed doodads. The
        /// order matters, because generation skips any cell already present in _doodadCollection.
        /// </summary>
        public async UniTask SpawnDoodads(GridTerrain gridTerrain, GridEntities gridEntities, IGridFloorRead gridFloor, InfoMap infoMap, DataDoodadMap doodadData)
        {
            if (gridTerrain == null || infoMap == null)
            {
                return;
            }
            
            await RefreshBakedDoodads(doodadData);
            
            await GenerateTerrainDoodads(gridTerrain, gridEntities, gridFloor, infoMap);
        }

        /// <summary>
        /// A lazy iterator over every tracked doodad. Adding or removing doodads while it is being
        /// enumerated makes the underlying dictionary or list throw.
        /// </summary>
        public IEnumerable<Doodad> GetDoodads()
        {
            foreach (List<Doodad> v in _doodadCollection.Values)
            {
                foreach (Doodad doodad in v)
                {
                    yield return doodad;
                }
            }
        }

        public void CleanTerrainDoodads(IEnumerable<GridTerrainCoordinate> coordinates)
        {
            if (coordinates == null)
            {
                return;
            }
            
            foreach (GridTerrainCoordinate coord in coordinates)
            {
                CleanTileDoodads(coord);
            }
        }

        /// <summary>
        /// Releases every instance and empties all three collections, but leaves _dataDoodadMap and
        /// its PlacedDoodads untouched, so a later RefreshBakedDoodads spawns them again.
        /// </summary>
        public void CleanAllDoodads()
        {
            if (_doodadCollection == null)
            {
                return;
            }
            
            foreach (List<Doodad> v in _doodadCollection.Values)
            {
                foreach (Doodad doodad in v)
                {
                    // Each instance is handed back to the loader with its definition rather than
                    // destroyed here.
                    _doodadLoader.ReleaseDoodadInstance(doodad.Definition, doodad.BasePuppet);
                }

                v.Clear();
            }
            
            _manuallyPlacedDoodads.Clear();
            
            _generatedDoodads.Clear();
            
            _doodadCollection.Clear();
        }

        /// <summary>
        /// Separate from the instance cleanup; it drops loaded assets and the cached definitions
        /// used by AddDoodad.
        /// </summary>
        public void ReleaseAssets()
        {
            _doodadLoader.ReleaseAssets();
            
            _doodadDataLoader.ClearCache();
        }

        /// <summary>
        /// Brings the placed doodads in line with doodadData.PlacedDoodads. For example, if A and B
        /// are tracked and the data lists B and C, C is spawned, B is kept and A is removed. A null
        /// map leaves everything unchanged.
        /// </summary>
        public async UniTask RefreshBakedDoodads(DataDoodadMap doodadData)
        {
            //grab current map doodad map data
            if (doodadData == null)
            {
                return;
            }
            
            //save the data doodad map for future doodad adds/deletes
            _dataDoodadMap = doodadData;
            
            //Fetch current doodads
            List<DataDoodad> currentDoodads = new List<DataDoodad>(_manuallyPlacedDoodads.Keys);
            
            //Add missing doodads
            List<DataDoodad> missingDoodads = doodadData.PlacedDoodads;
            // Iterating a copy keeps enumeration valid if the list changes during the awaits.
            foreach (DataDoodad data in missingDoodads.ToArray())
            {
                if (!_manuallyPlacedDoodads.ContainsKey(data))
                {
                    Doodad doodad = await AddDoodad(data);
                    _manuallyPlacedDoodads.Add(doodad.Data, doodad);
                }
                
                //this one already built (this is ensure loading this map again in builder if it was already build before, just in case no one forgot to cleanedup all doodad before loading again)
                currentDoodads.Remove(data);
            }
            
            //Remove the extra doodads
            foreach (DataDoodad data in currentDoodads)
            {
                //skip doodads that are no longer tracked as placed
                if (!_manuallyPlacedDoodads.ContainsKey(data))
                {
                    continue;
                }
                
                //Remove
                RemoveDoodad(_manuallyPlacedDoodads[data]);
                _manuallyPlacedDoodads.Remove(data);
            }
        }

        /// <summary>
        /// Removes the cell's doodads from every collection, whether placed or generated. It does
        /// not edit PlacedDoodads, so placed doodads cleared here come back on the next
        /// RefreshBakedDoodads.
        /// </summary>
        public void CleanTileDoodads(GridTerrainCoordinate pos)
        {
            if (_doodadCollection.TryGetValue(pos, out List<Doodad> doodadContainer))
            {
                foreach (Doodad doodad in doodadContainer)
                {
                    _doodadLoader.ReleaseDoodadInstance(doodad.Definition, doodad.BasePuppet);
                    _generatedDoodads.Remove(doodad);
                    _manuallyPlacedDoodads.Remove(doodad.Data);
                }

                doodadContainer.Clear();
            }

            // Removing the key even when it was absent is harmless and leaves the cell open for
            // regeneration.
            _doodadCollection.Remove(pos);
        }

        /// <summary>
        /// DoodadsGenerating is true for the whole run, including its awaits.
        /// </summary>
        public async UniTask GenerateTerrainDoodads(GridTerrain gridTerrain, GridEntities gridEntities, IGridFloorRead gridFloor, InfoMap infoMap)
        {
            _doodadsGenerating = true;
            
            //Add missing doodads
            foreach (TileTerrain tileXY in gridTerrain)
            {
                GridTerrainCoordinate currTilePos = tileXY.GridPos;
                // Cells that already hold any doodad are skipped, so calling this again only fills
                // empty cells.
                if (!_doodadCollection.ContainsKey(currTilePos))
                {
                    GridEntitiesCoordinate currEntityPos = MapTransforms.TerrainGridToEntitiesGrid(currTilePos);
                    GridFloorCoordinate gridFloorPos = MapTransforms.EntitiesGridToFloorGrid(currEntityPos);
                    // A tile is decorated only when its cell has neither a floor tile nor an
                    // entity.
                    if (!gridFloor.TryGetFloorTile(gridFloorPos, out var floorTile) && gridEntities[currEntityPos] == null)
                    {
                        //generate new data for this next doodads to spawn
                        DataDoodad[] doodadsToSpawn = TerrainDoodadGenerator.GenerateDoodadData(tileXY, infoMap);
                        
                        //spawn the doodads
                        var addedDoodads = await SpawnDoodadCollection(doodadsToSpawn);
                        
                        if (addedDoodads != null)
                        {
                            _generatedDoodads.AddRange(addedDoodads);
                        }
                    }
                }
            }

            _doodadsGenerating = false;
        }

        /// <summary>
        /// Placed doodads are untouched. Emptied cells are dropped from _doodadCollection, so the
        /// next GenerateTerrainDoodads regenerates them.
        /// </summary>
        public void ClearGeneratedTerrainDoodads()
        {
            //Remove generated doodads
            foreach (Doodad doodad in _generatedDoodads)
            {
                GridTerrainCoordinate key = doodad.Coordinate;
                _doodadLoader.ReleaseDoodadInstance(doodad.Definition, doodad.BasePuppet);
                if (_doodadCollection.TryGetValue(key, out List<Doodad> doodadContainer))
                {
                    doodadContainer.Remove(doodad);
                    if (doodadContainer.Count <= 0)
                    {
                        _doodadCollection.Remove(key);
                    }
                }
            }
            
            _generatedDoodads.Clear();
        }

        #region Add or Remove Doodad

        /// <summary>
        /// Spawns one doodad at a time, awaiting each before the next, and keeps the input order in
        /// the returned array.
        /// </summary>
        private async UniTask<Doodad[]> SpawnDoodadCollection(IEnumerable<DataDoodad> doodadCollection)
        {
            if (doodadCollection == null)
            {
                return null;
            }

            List<Doodad> doodadsAdded = new List<Doodad>();
            
            //create prefabs for them
            foreach (DataDoodad data in doodadCollection)
            {
                Doodad spawnedDoodad = await AddDoodad(data);
                
                doodadsAdded.Add(spawnedDoodad);
            }

            return doodadsAdded.ToArray();
        }

        /// <summary>
        /// Returns null for null data. Otherwise the doodad is registered under the cell computed
        /// from its own world position in SpawnDoodad.
        /// </summary>
        private async UniTask<Doodad> AddDoodad(DataDoodad dataDoodad)
        {
            if (dataDoodad == null)
            {
                return null;
            }

            Vector3 position = dataDoodad.Position;

            //Get doodad def
            DoodadDefinition doodadDefinition = _doodadDataLoader.Get(dataDoodad.DefinitionId);
            
            Doodad doodad = await SpawnDoodad(doodadDefinition, position);
            doodad.Data = dataDoodad;

            GridTerrainCoordinate terrainPos = doodad.Coordinate;
            RegisterDoodadData(terrainPos, doodad);

            return doodad;
        }

        /// <summary>
        /// Only a doodad whose cell has a list is released and unlinked; otherwise it is left as
        /// is, instance included.
        /// </summary>
        private void RemoveDoodad(Doodad doodad)
        {
            GridTerrainCoordinate key = doodad.Coordinate;
            if (_doodadCollection.TryGetValue(key, out List<Doodad> doodadContainer))
            {
                _doodadLoader.ReleaseDoodadInstance(doodad.Definition, doodad.BasePuppet);
                doodadContainer.Remove(doodad);
                if (doodadContainer.Count <= 0)
                {
                    _doodadCollection.Remove(key);
                }
            }
        }

        private async UniTask<Doodad> SpawnDoodad(DoodadDefinition doodadDefinition,
            Vector3 posSpawn)
        {
            //spawn the puppet based on its definition and do some basic setup
            BasePuppet newPuppet = await _doodadLoader.GetDoodadInstance(doodadDefinition);
            Transform doodadTransform = newPuppet.transform;
            // Parenting with worldPositionStays true and then setting position places the puppet
            // at posSpawn in world space, regardless of the root's transform.
            doodadTransform.SetParent(_doodadsRoot, true);
            doodadTransform.position = posSpawn;
            
            //create the doodad data
            Doodad doodad = new Doodad()
            {
                BasePuppet = newPuppet,
                Definition = doodadDefinition,
                Coordinate = MapTransforms.WorldToTerrainGrid(posSpawn)
            };
            
            //Add the doodad component for interaction if not already there
            DoodadComponent component = newPuppet.gameObject.GetComponent<DoodadComponent>();
            // Instances returned by the loader may already carry the component; reusing it avoids
            // stacking duplicates, and Initialize rebinds it to the new Doodad.
            if (component == null)
            {
                component = newPuppet.gameObject.AddComponent<DoodadComponent>();
            }
            component.Initialize(doodad);

            return doodad;
        }

        /// <summary>
        /// Creates the cell's list on first use. The coordinate passed in overwrites the doodad's
        /// own Coordinate field.
        /// </summary>
        private void RegisterDoodadData(GridTerrainCoordinate terrainCoordinate, Doodad doodad)
        {
            doodad.Coordinate = terrainCoordinate;
            
            //get the list of tile for that part of the map
            if (!_doodadCollection.TryGetValue(terrainCoordinate, out List<Doodad> doodadForTile))
            {
                doodadForTile = new List<Doodad>();
                _doodadCollection.Add(terrainCoordinate, doodadForTile);
            }
            doodadForTile.Add(doodad);
        }

        #endregion
    }
}
