/*
 * Integration tests of Map and MapLoader on the real map assets, with the same boot as
 * ItemUseWorld plus a GraphicsConfigService. LoadFarm attaches an OnMapLoaded handler and runs
 * StartLoadFirstMap to completion, so each test starts from an initialized Farm. The tests check
 * the Farm's loaded content, occupancy by placed objects, room detection from floors and walls,
 * wall piece counts where walls share a corner, and that a serialized map survives a change to the
 * Cave and back.
 */
using System;
using System.Linq;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.Items.Data;
using Moonfrost.Game;
using Moonfrost.Network;
using Moonfrost.SaveSystem;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class MapTests : IDisposable
    {
        private readonly MapLoader _loader;
        private readonly GameObject _world;

        public MapTests()
        {
            ServiceLocator.Create();
            ClientApplicationContext.Run();
            ItemDataService.InsertClientTypes();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            var network = new NetworkService();
            EngineLoop.Run(ServiceLocator.Active.Register(network));
            network.SetGameOffline();
            EngineLoop.Run(ServiceLocator.Active.Register(new EventBus()));
            EngineLoop.Run(ServiceLocator.Active.Register(new GraphicsConfigService())); // wall pieces' puppets read it
            EngineLoop.Run(ServiceLocator.Active.Register(new SaveManager()));
            EngineLoop.Run(new DataLoaderInitializer().InstallServices());
            _world = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Gameplay/WorldState").WaitForCompletion());
            EngineLoop.Run(ServiceLocator.Active.Register(_world.GetComponent<WorldState>()));
            _loader = new MapLoader();
            EngineLoop.Run(ServiceLocator.Active.Register(_loader));
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            UnityEngine.Object.Destroy(_world);
            EngineLoop.Frames(1);
        }

        /// <summary>
        /// Map assets follow the address pattern Moonfrost/Map/{name}_Map, so Info("Farm") loads
        /// Moonfrost/Map/Farm_Map.
        /// </summary>
        private static InfoMap Info(string name) => Addressables.LoadAssetAsync<InfoMap>($"Moonfrost/Map/{name}_Map").WaitForCompletion();

        private Map LoadFarm()
        {
            Map loaded = null;
            // The handler is attached before loading so the map is captured during EngineLoop.Run;
            // the asserts fail if OnMapLoaded never fired or the map is not initialized.
            _loader.OnMapLoaded += m => loaded = m;
            EngineLoop.Run(_loader.StartLoadFirstMap(Info("Farm"), null, null));
            Assert.NotNull(loaded);
            Assert.True(loaded.Initialized);
            return loaded;
        }

        [Fact]
        public void FirstMapLoadsFromItsDataWithItsRegrowables()
        {
            var map = LoadFarm();

            Assert.Equal("Farm", map.InfoMap.Id);
            Assert.NotNull(map.GetAreaAt(new GridEntitiesCoordinate(4, 0, 4)));
            // The Farm's data places four plant entities, its regrowables.
            Assert.Equal(4, map.Entities.PlantEntities.Instances.Count());
            Assert.True(map.MapObjectHosts.Doodads.childCount > 0); // grass and flowers of the Grass terrain
        }

        [Fact]
        public void PlacedObjectsOccupyTheirTilesUntilRemoved()
        {
            var map = LoadFarm();
            var plant = map.Entities.PlantEntities.Instances.First();
            var position = plant.transform.position;

            // The plant's own shape is occupied at its position, yet free ground exists within 2
            // of it; after RemoveObject the same shape is free.
            Assert.False(map.ShapeIsUnoccupiedAt(plant.Shape, position));
            Assert.NotNull(map.FindUnoccupiedGroundNearby(position, 2));
            map.RemoveObject(plant);
            Assert.True(map.ShapeIsUnoccupiedAt(plant.Shape, position));
        }

        [Fact]
        public void WallsAndACeilingClosingAFloorMakeAnInsideRoomAndOpeningAWallLetsItRunToTheMapEdge()
        {
            var map = LoadFarm();
            int refreshed = 0;
            map.Rooms.OnRoomsRefreshed += () => refreshed++;
            // Floor and ceiling share x and z one level apart, so the floor cell is closed above.
            var floor = new GridFloorCoordinate(2, 0, 2);
            var ceiling = new GridFloorCoordinate(2, 1, 2);
            EngineLoop.Run(map.Floor.AddFloorTilesSaved(new[] { new DataFloorTile(floor, "Wood", "Wood"), new DataFloorTile(ceiling, "Wood", "Wood") }));
            // Every wall adjacent to the floor cell, all in the Straight style.
            var walls = MapTransforms.GetWallsAdjacentToFloor(floor).Select(p => new DataWallSegment(p, "Straight", "BuildMode")).ToArray();
            EngineLoop.Run(map.Walls.AddWallEntitySegments(walls));

            // Adding the walls raised OnRoomsRefreshed at least once.
            Assert.True(refreshed > 0);
            // Each wall segment is built of two wall pieces, chosen by the wall pattern config.
            Assert.Equal(8, map.MapObjectHosts.Walls.GetComponentsInChildren<Moonfrost.Items.WallItem>().Length);
            // The closed cell yields exactly one room, of Inside type, with a building registered
            // under its id.
            var room = Assert.Single(map.Rooms.GetAllRooms());
            Assert.Equal(DataRoomType.Inside, room.Type);
            Assert.True(map.Buildings.TryGetBuildingByRoomId(room.Id, out _));

            // Removing a single segment opens the room, so no room is listed any more.
            EngineLoop.Run(map.Walls.RemoveWallEntitySegments(new[] { walls[0].Position }));
            Assert.Empty(map.Rooms.GetAllRooms());
        }

        [Fact]
        public void FourWallsMeetingAtOneCornerEachGetTheirPieces()
        {
            var map = LoadFarm();
            // A 2×2 block of cells whose adjacent walls overlap on shared edges; Distinct keeps
            // each segment once, and four walls meet at the inner corner.
            var cells = new[] { new GridFloorCoordinate(2, 0, 2), new GridFloorCoordinate(3, 0, 2), new GridFloorCoordinate(2, 0, 3), new GridFloorCoordinate(3, 0, 3) };
            var walls = cells.SelectMany(MapTransforms.GetWallsAdjacentToFloor).Distinct().Select(p => new DataWallSegment(p, "Straight", "BuildMode")).ToArray();
            EngineLoop.Run(map.Walls.AddWallEntitySegments(walls));
            // Every segment, including the four at the shared corner, still gets its two pieces.
            Assert.Equal(walls.Length * 2, map.MapObjectHosts.Walls.GetComponentsInChildren<Moonfrost.Items.WallItem>().Length);
        }

        [Fact]
        public void SavedMapReloadsTheSameWallsAndPlants()
        {
            var map = LoadFarm();
            var walls = MapTransforms.GetWallsAdjacentToFloor(new GridFloorCoordinate(1, 0, 1)).Select(p => new DataWallSegment(p, "Straight", "BuildMode")).ToArray();
            EngineLoop.Run(map.Walls.AddWallEntitySegments(walls));
            string saved = map.MapSerialization.Serialize();

            // The string is stored under the Farm asset's name, so the later change back to the
            // Farm loads from it instead of from the map data.
            ServiceLocator.Active.Get<SaveManager>().MapSavedData.Add(Info("Farm").name, saved);
            // Changing to the Cave and back forces the Farm to be built again from the save.
            EngineLoop.Run(_loader.ChangeMap(Info("Cave")));
            EngineLoop.Run(_loader.ChangeMap(Info("Farm")));

            // The world clock ran on while the maps loaded: the saved timestamp (part 5) is left out.
            Assert.Equal(WithoutTimestamp(saved), WithoutTimestamp(_loader.MapToUse.MapSerialization.Serialize()));
        }

        /// <summary>
        /// Splits at PARENT_SEPARATOR and drops the sixth part, index 5; a string with fewer than
        /// six parts makes RemoveAt throw ArgumentOutOfRangeException.
        /// </summary>
        private static string[] WithoutTimestamp(string serialized)
        {
            var parts = serialized.Split(Moonfrost.WorldMap.Serialization.MapSerialization.PARENT_SEPARATOR).ToList();
            parts.RemoveAt(5);
            return parts.ToArray();
        }
    }
}
