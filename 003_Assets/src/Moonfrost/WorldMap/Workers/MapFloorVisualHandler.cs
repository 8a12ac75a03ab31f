/*
 * Keeps spawned floor-tile objects in step with floor data. A local tile is shown only when the
 * combined grid holds that same tile at its position. RefreshVisuals first destroys spawned tiles
 * that fail this test, then spawns missing tiles and rebuilds those whose data changed or were
 * marked dirty. The position-keyed dictionary of spawned components is the shared record that
 * creating, editing, destroying, lookups and CleanUp all read or change. Spawning resolves a
 * definition and a skin, falling back to config defaults, then takes an instance from the loader,
 * clears terrain doodads under the shape and applies material and colliders. Subclasses can change
 * colliders, validity and material through three virtual hooks.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CALVAREN;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers
{
    public class MapFloorVisualHandler
    {
        private FloorConfig _floorConfig;
        private GridFloor _gridFloor;
        private MapEntityManager _mapEntityManager;
        private Transform _floorTileContainer;

        /// <summary>
        /// Decides which local tiles are visible; a local tile whose position holds a different
        /// tile here is neither spawned nor kept.
        /// </summary>
        private GridFloorCombined _combinedGridFloor;
        
        /// <summary>
        /// Holds one component per grid position. An entry appears only after its instance was
        /// built and added, and DestroyFloorTile removes it by the component's own data position.
        /// </summary>
        private readonly Dictionary<GridFloorCoordinate, FloorTileComponent> _spawnedFloorTiles = new();
        
        private FloorTileDefinitionAccessor _floorTileDefinitionAccessor;

        private MapFloorTileLoader _mapFloorTileLoader; 
        private FloorSkinAccessor  _floorSkinAccessor;
        public MapFloorVisualHandler(FloorConfig floorConfig, GridFloor gridFloor, GridFloorCombined combinedGridFloor, MapEntityManager mapEntityManager, Transform floorTileContainer, FloorSkinAccessor  floorSkinAccessor)
        {
            _floorConfig = floorConfig;
            _gridFloor = gridFloor;
            _combinedGridFloor = combinedGridFloor; 
            _mapEntityManager = mapEntityManager;
            _floorTileContainer = floorTileContainer;
            _floorTileDefinitionAccessor = new FloorTileDefinitionAccessor();
            _mapFloorTileLoader = new MapFloorTileLoader(); 
            _floorSkinAccessor = floorSkinAccessor; 
        }

        /// <summary>
        /// Stale components are removed first, so the create pass works from a dictionary that
        /// holds only positions that stay visible.
        /// </summary>
        public async UniTask RefreshVisuals()
        {
            await RefreshVisualsDelete(); 
            await RefreshVisualsCreate();
        }
        
        public async UniTask RefreshVisualsCreate()
        {
            // Find all entities 
            //  That have no entity in combined grid 
            //  And do have an entity in the local grid 
            // => Spawn them 
            List<UniTask> tasks = new List<UniTask>();
            List<DataFloorTile> floorThatToEdit = new List<DataFloorTile>();
            List<DataFloorTile> floorThatToSpawn = new List<DataFloorTile>();

            foreach (var floorTile in _gridFloor.GetAll())
            {
                var floorTilePosition = floorTile.Position;
                // The combined grid's tile at this position is compared with == to the local tile;
                // if another tile sits there, this one is skipped.
                if (_combinedGridFloor.TryGetFloorTile(floorTilePosition, out var floorTileInCombinedGrid) &&
                    floorTileInCombinedGrid == floorTile)
                {
                    // Positions that are already spawned go to the edit list, which rebuilds only
                    // when the data differs or the component is dirty.
                    if (_spawnedFloorTiles.ContainsKey(floorTile.Position)) // refreshing wall that doesn't exist in combined grid 
                    {
                        floorThatToEdit.Add(floorTile);
                    }
                    else
                    {
                        floorThatToSpawn.Add(floorTile);
                    }
                }
            }
            
            // Work starts only after the scan, so a failed spawn that removes its tile from
            // _gridFloor never happens while GetAll is still being walked.
            foreach (var floorTile in floorThatToEdit)
            {
                if (_spawnedFloorTiles.TryGetValue(floorTile.Position, out var spawnedFloor))
                {
                    tasks.Add(EditExistingFloorTile(floorTile, spawnedFloor));
                }
            }

            foreach (var floorTile in floorThatToSpawn)
            {
                var task = CreateAndSetFloorTile(floorTile);

                tasks.Add(task);
            }
            
            // Edits and spawns run together; this resumes once every one of them has finished.
            await tasks;
        }
        
        public async UniTask RefreshVisualsDelete()
        {
            List<UniTask> tasks = new List<UniTask>();

            // Starts from every spawned position and strikes out each one still shown; the rest
            // are destroyed. Example: spawned {A,B} and shown {A,C} leaves only B to destroy, and
            // C is left for the create pass.
            List<GridFloorCoordinate> spawnedFloorTilesToRemove = new List<GridFloorCoordinate>(_spawnedFloorTiles.Keys);
            
            foreach (var floorTile in _gridFloor.GetAll())
            {
                var floorTilePosition = floorTile.Position;
                if (_combinedGridFloor.TryGetFloorTile(floorTilePosition, out var floorTileInCombinedGrid) &&
                    floorTileInCombinedGrid == floorTile)
                {
                    var floorTilePositionKey = floorTile.Position;
                    if (spawnedFloorTilesToRemove.Contains(floorTilePositionKey))
                    {
                        spawnedFloorTilesToRemove.Remove(floorTilePositionKey);
                    }
                }
            }
            foreach (var floorTilePosition in spawnedFloorTilesToRemove)
            {
                if (_spawnedFloorTiles.TryGetValue(floorTilePosition, out var floorTile))
                {
                    // Looping over the copied key list lets DestroyFloorTile remove dictionary
                    // entries during the loop.
                    DestroyFloorTile(floorTile);
                }
            }

            await tasks;
        }

        public bool TryGetFloorTileComponent(GridFloorCoordinate floorCoordinate, out FloorTileComponent floorTileComponent)
        {
            if (_spawnedFloorTiles.TryGetValue(floorCoordinate, out floorTileComponent))
            {
                return true; 
            }
            return false;
        }

        public FloorTileComponent[] GetAllFloorTileComponents()
        {
            // Returns a snapshot, so later spawns or destroys don't change the array.
            var components = new FloorTileComponent[_spawnedFloorTiles.Count];
            _spawnedFloorTiles.Values.CopyTo(components, 0); 
            return components;
        }

        public void SetDirty(GridFloorCoordinate floorTilePosition)
        {
            // Positions with no spawned component are ignored. A dirty component is rebuilt by the
            // next create pass if its tile is still shown.
            if (_spawnedFloorTiles.TryGetValue(floorTilePosition, out var floorTileComponent))
            {
                floorTileComponent.SetDirty(true);
            }
        }

        public void CleanUp()
        {
            // The values are copied first because DestroyFloorTile removes entries while the loop
            // runs; the loader's assets are released only after every instance was handed back.
            var floorTilesToDelete = _spawnedFloorTiles.Values.ToArray();
            foreach (var floorTileToDelete in floorTilesToDelete)
            {
                DestroyFloorTile(floorTileToDelete);
            }
            _spawnedFloorTiles.Clear();

            _mapFloorTileLoader.ReleaseAssets(); 
        }
        
        private async UniTask CreateAndSetFloorTile(DataFloorTile floorTile)
        {
            var floorTilePosition = floorTile.Position;
            var position = MapTransforms.FloorGridToWorld(floorTilePosition);

            var spawnedFloorTile = await CreateNewObject(floorTile, position);
            
            if (spawnedFloorTile != null)
            {
                // The key is checked again after the await, since another spawn for the same
                // position may have registered first; the new instance is then logged and
                // destroyed.
                if (!_spawnedFloorTiles.ContainsKey(floorTilePosition))
                {
                    _spawnedFloorTiles.Add(floorTilePosition, spawnedFloorTile);
                }
                else
                {
                    Debug.LogError("Creating wall that already exists: " + floorTile);
                    DestroyFloorTile(spawnedFloorTile);
                }
            }
            else
            {
                // A tile whose object couldn't be built is dropped from the local grid, so later
                // refreshes don't retry it.
                _gridFloor.RemoveFloorTile(floorTilePosition, out _); 
            }
        }
        
        private async UniTask EditExistingFloorTile(DataFloorTile floorTile, FloorTileComponent spawnedFloor)
        {
            // A rebuild happens when the component holds a different data object or was marked
            // dirty. Destroying it first removes its entry, so CreateAndSetFloorTile can add the
            // position again.
            if (spawnedFloor.Data != floorTile || spawnedFloor.IsDirty)
            {
                DestroyFloorTile(spawnedFloor);

                await CreateAndSetFloorTile(floorTile);
            }
        }

        private void DestroyFloorTile(FloorTileComponent floorTile)
        {
            _mapFloorTileLoader.ReleaseFloorTileInstance(floorTile);

            floorTile.CleanUp();

            // The entry is removed under the component's data position, not under any key the
            // caller looked it up with.
            var floorTilePosition = floorTile.Data.Position;
            _spawnedFloorTiles.Remove(floorTilePosition);
        }
        
        private async UniTask<FloorTileComponent> CreateNewObject(DataFloorTile dataFloorTile, Vector3 position)
        {
            var floorTileId = dataFloorTile.FloorTileId; 
            // A null or empty tile id falls back to the configured default, and the skin id below
            // does the same.
            if (string.IsNullOrEmpty(floorTileId))
            {
                floorTileId = _floorConfig.DefaultFloorTileId;
            }

            var floorTileDefinition = await _floorTileDefinitionAccessor.GetAsync(floorTileId);

            if (floorTileDefinition == null)
            {
                Debug.LogError("Floor tile definition with id " + floorTileId + " not found");
                return null;
            }
            
            var floorTile = await _mapFloorTileLoader.GetFloorTileInstance(floorTileDefinition); 
            if (floorTile == null)
            {
                Debug.LogError("Floor tile prefab with id " + floorTileDefinition.Id + " not found");
                return null;
            }

            // The world position is converted back into the tile-entity grid, so doodads are
            // cleared over the definition's area shape at that spot.
            var gridPosition = MapTransforms.WorldToTileEntityGrid(position);
            _mapEntityManager.ClearTerrainDoodads(floorTileDefinition.AreaShape, gridPosition);
            
            var floorSkinId = dataFloorTile.FloorSkin;
            if (string.IsNullOrEmpty(floorSkinId))
            {
                floorSkinId = _floorConfig.DefaultSkinId;
            }
            
            // Init runs before the validity hook and the material are applied, so both act on an
            // initialised component.
            floorTile.Init(floorTileDefinition, dataFloorTile);

            SetFloorIsValid(floorTile, _mapEntityManager);

            var floorSkin = await _floorSkinAccessor.GetAsync(floorSkinId);
            var material = GetFloorMaterial(floorTile, floorSkin);
            
            floorTile.SetPosition(position, _floorTileContainer);
            floorTile.SetMaterial(material);
            floorTile.SetMaterialTag(floorSkin.MaterialTag);
            var collidersEnabled = IsCollidersEnabled(); 
            floorTile.SetCollidersEnabled(collidersEnabled); 

            return floorTile;
        }

        /// <summary>
        /// By default every floor gets colliders; subclasses can turn them off.
        /// </summary>
        protected virtual bool IsCollidersEnabled()
        {
            return true; 
        }
        
        /// <summary>
        /// By default every floor is marked valid; subclasses can judge validity through the entity
        /// manager.
        /// </summary>
        protected virtual void SetFloorIsValid(FloorTileComponent floorTile, MapEntityManager mapEntityManager)
        {
            floorTile.SetIsValidFloor(true);
        }

        /// <summary>
        /// By default the skin's material is used unchanged.
        /// </summary>
        protected virtual Material GetFloorMaterial(FloorTileComponent floorTile, FloorSkin floorSkin)
        {
            return floorSkin.Material;
        }
    }
}
