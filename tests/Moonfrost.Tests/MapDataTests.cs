using System.Linq;
using CALVAREN;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Data.DataLoading;
using Moonfrost.WorldMap.Data;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Moonfrost.Tests
{
    public class MapDataTests
    {
        [Fact]
        public void MapsAndMapConfigsLoadFromTheirAssets()
        {
            var farm = Addressables.LoadAssetAsync<DataMapSO>("Moonfrost/Map/Farm_MapData").WaitForCompletion().Data;
            var cave = Addressables.LoadAssetAsync<DataMapSO>("Moonfrost/Map/Cave_MapData").WaitForCompletion().Data;

            Assert.Equal(64, farm.TerrainGrid.TileTerrainData.Count);
            Assert.Equal(new GridCoordinate(7, 1, 7), farm.MaxGrid);
            Assert.All(farm.TerrainGrid.TileTerrainData, t => Assert.Equal(EnumTileElevationType.Ground, t.typeElevation));
            Assert.Equal(16, cave.TerrainGrid.TileTerrainData.Count);
            Assert.Equal("Dirt", cave.TerrainGrid.TileTerrainData[0].typeTerrainId);
            Assert.Empty(farm.Rooms.Rooms);
            Assert.Equal("Wood", new SimpleConfigSODataLoader<FloorConfig>().Get("Valmedex/FloorConfig").DefaultFloorTileId);
            Assert.Equal("BuildMode", new SimpleConfigSODataLoader<WallSkinConfig>().Get("Moonfrost/WallSkinConfig").DefaultSkinId);
        }

        [Fact]
        public void SavedWallsReadBackFromTheirSaveString()
        {
            var grid = new DataGridWall();
            var position = new DataWallSegmentPosition
            {
                BottomLeftCoordinate = new GridWallCoordinate(0, 0, 0),
                TopRightCoordinate = new GridWallCoordinate(2, 3, 0)
            };
            grid.Segments.Add(new DataWallSegment(position, "Straight", "BuildMode"));

            string saved = grid.GetSerializableModel().Serialize();
            var read = new DataGridWallModel(saved).GetData();

            var segment = Assert.Single(read.Segments);
            Assert.Equal(position, segment.Position);
            Assert.Equal("BuildMode", segment.WallSkin);
        }
    }
}
