// The map's regrowable plants (wild bushes, trees that grow back) come from a CSV text asset next to the map's data:
// address "Moonfrost/Map/<InfoMap id>_Regrowables.csv", one row per plant: item id,tile x,tile z (terrain grid; lines
// starting with '#' and a header row "itemId,x,z" are skipped). Each row's plant is placed on the ground of that tile
// unless the tile is already taken; a map without the CSV has no regrowables.
using System;
using System.Collections.Generic;
using System.Globalization;
using Cysharp.Threading.Tasks;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap
{
    public class RegrowablesImport
    {
        private const string kAddressFormat = "Moonfrost/Map/{0}_Regrowables.csv";

        public async UniTask ReadObjectsFromCSVFile(Map map)
        {
            // Spaces are removed from the map id before it is put into the address.
            string address = string.Format(kAddressFormat, map.InfoMap.Id.Replace(" ", ""));
            // Checking locations first means a map without the CSV returns quietly, rather than
            // LoadAssetAsync failing on an unknown key.
            var locations = await Addressables.LoadResourceLocationsAsync(address, typeof(TextAsset));
            if (locations == null || locations.Count == 0)
            {
                return;
            }

            var csv = await Addressables.LoadAssetAsync<TextAsset>(address);
            var itemDataService = ServiceLocator.Active.Get<ItemDataService>();
            foreach (var (itemId, tile) in ReadRows(csv.text))
            {
                // Items are resolved one row at a time, each awaited before the next.
                var accessor = await itemDataService.GetItemAccessor(itemId);
                if (accessor == null || accessor.Plant == null)
                {
                    UnityEngine.Debug.LogWarning($"RegrowablesImport: {itemId} is not a plant ({address})");
                    continue;
                }

                // Rows always have y = 0, so the plant goes at the tile centre at world height 0.
                Vector3 worldPos = MapTransforms.TerrainGridToWorld(tile);
                // Taken tiles and tiles without an area are skipped without a warning, unlike rows
                // that are not plants.
                if (!map.ShapeIsUnoccupiedAt(accessor.AreaShape, worldPos))
                {
                    continue;
                }

                var area = map.FindAreaAt(worldPos);
                if (area == null)
                {
                    continue;
                }

                Plant plant = await accessor.GetInstanceForPlantAsync(null);
                map.PlaceObject(plant, worldPos);
                plant.SetAreaStatus(area);
                // Every imported plant starts with its full harvest count.
                plant.HarvestsRemaining = plant.PlantDefinition.MaxHarvests;
            }
        }

        private static IEnumerable<(string, GridTerrainCoordinate)> ReadRows(string text)
        {
            foreach (var rawLine in text.Split('\n'))
            {
                // Trim also drops the '\r' left by CRLF line ends after splitting on '\n'.
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                var cells = line.Split(',');
                // The header row fails to parse "x" and is skipped this way. Cells beyond the
                // third are ignored. The invariant culture keeps parsing independent of the device
                // locale.
                if (cells.Length < 3 || !int.TryParse(cells[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int x)
                    || !int.TryParse(cells[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int z))
                {
                    continue;
                }

                yield return (cells[0].Trim(), new GridTerrainCoordinate(x, 0, z));
            }
        }
    }
}
