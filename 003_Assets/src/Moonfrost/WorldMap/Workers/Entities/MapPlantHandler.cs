/*
 * Keeps plants on the world map in step with stored plant records. For each record it looks up the
 * plant's item accessor and rotates its shape, works out the bottom-left placement point, asks the
 * map whether the shape fits there, and asks the space owner for the area status of that tile
 * before placing the plant. Moving an existing plant goes through the same checks and puts the
 * plant back where it was when a check fails. Placement, fit checks and item lookup are passed
 * into the constructor, so this handler only decides the order of the calls.
 */
using System.Collections.Generic;
using System.Text;
using Cysharp.Threading.Tasks;
using CALVAREN;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using UnityEngine;
using Moonfrost.WorldMap.Grid;

namespace Moonfrost.WorldMap.Workers.Entities
{
    using Moonfrost.Items;
    using Moonfrost.Items.Data;

    public class MapPlantHandler
        : MapEntityTypeHandler<PlantData, Plant>
    {
        public delegate bool CanFitObjectInMap(AreaShape shape, Vector3 worldPosition);

        public delegate IContainer PlaceObjectOnMap(IWorldObject worldObject, Vector3 worldPosition);

        private readonly CanFitObjectInMap _canFitObjectInMap;
        private readonly PlaceObjectOnMap _placeObjectOnMap;
        private readonly ISpaceOwner _spaceOwner;
        private readonly IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;

        /// <summary>
        /// Only plants that are currently in a container are written out. Each one is serialised
        /// and the results are joined with '|'.
        /// </summary>
        public override string Serialised
        {
            get
            {
                List<string> serializedEntities = new List<string>();
                foreach (var instance in Instances)
                {
                    if (instance != null && instance.Container != null)
                    {
                        serializedEntities.Add(instance.GetSerializableModel().SerializeCustom());
                    }
                }

                return new StringBuilder().AppendJoin('|', serializedEntities).ToString();
            }
        }

        public MapPlantHandler(PlaceObjectOnMap placeObjectOnMap, CanFitObjectInMap canFitObjectInMap,
            ISpaceOwner spaceOwner, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
        {
            _placeObjectOnMap = placeObjectOnMap;
            _canFitObjectInMap = canFitObjectInMap;
            _spaceOwner = spaceOwner;
            _itemAccessorLoader = itemAccessorLoader;
        }

        /// <summary>
        /// Returns null and places nothing in three cases: when no item accessor is found, when the
        /// rotated shape does not fit, or when there is no area status at the target tile.
        /// </summary>
        protected override async UniTask<Plant> CreateNewObject(PlantData plantData)
        {
            var itemAccessor = await _itemAccessorLoader.GetItemAccessor(plantData.databaseId);
            if (itemAccessor == null)
            {
                return null;
            }

            // The footprint is rotated first because the bottom-left position depends on the
            // rotated shape, not the unrotated one.
            var rotatedShape = itemAccessor.AreaShape.Rotate(plantData.rotation);
            var posBotLeft = MapItemHelper.GetBottomLeftItemPosition(rotatedShape, plantData.posworld);
            if (!_canFitObjectInMap.Invoke(rotatedShape, posBotLeft)) return null;

            var plantAreaStatus = GetPlantAreaStatus(posBotLeft, itemAccessor);
            if (plantAreaStatus is null) return null;

            var plant = await itemAccessor.GetInstanceForPlantAsync(plantData.guid);
            // The plant is placed before its area status, growth time and harvests are set on it.
            _placeObjectOnMap.Invoke(plant, posBotLeft);
            plant.SetAreaStatus(plantAreaStatus);
            plant.GrowthTime = plantData.growthTime;
            
            // A stored value of 0 is taken to mean "not set". For example, a stored 0 with
            // MaxHarvests of 3 becomes 3, while a stored 2 stays 2.
            plant.HarvestsRemaining =
                plantData.HarvestsRemaining == 0 ? plant.PlantDefinition.MaxHarvests : plantData.HarvestsRemaining;

            return plant;
        }

        protected override void DestroyObject(Plant objectToDestroy)
        {
            objectToDestroy.Release();
        }

        /// <summary>
        /// Only a change of position is handled here; if the position matches, any other difference
        /// in the data is ignored.
        /// </summary>
        protected override async UniTask EditExistingObject(PlantData data, Plant existingObject)
        {
            Vector3 plantPos = data.posworld;
            if (existingObject.transform.position != plantPos)
            {
                // The old bottom-left position is read before the plant is removed, so it can be
                // restored if either check below fails.
                var oldPosBotLeft = existingObject.Container.Position;
                existingObject.Container.Remove(existingObject);
                var itemData = await _itemAccessorLoader.GetItemAccessor(data.databaseId);
                var posBotLeft = MapItemHelper.GetBottomLeftItemPosition(itemData.AreaShape.Rotate(data.rotation), plantPos);
                // A plant that can't stand at the new position goes back where it stood.
                if (!_canFitObjectInMap.Invoke(itemData.AreaShape.Rotate(data.rotation), posBotLeft))
                {
                    _placeObjectOnMap.Invoke(existingObject, oldPosBotLeft);
                    return;
                }

                var plantAreaStatus = GetPlantAreaStatus(posBotLeft, itemData);
                if (plantAreaStatus is null)
                {
                    _placeObjectOnMap.Invoke(existingObject, oldPosBotLeft);
                    return;
                }

                _placeObjectOnMap.Invoke(existingObject, posBotLeft);
                existingObject.SetAreaStatus(plantAreaStatus);
            }
        }

        /// <summary>
        /// Converts the bottom-left world position to tile-entity grid coordinates and snaps them
        /// to the terrain grid when the shape asks for it. It then looks up the area there. A
        /// missing area is logged and returned as null, and both callers treat null as a refusal to
        /// plant.
        /// </summary>
        private IAreaStatus GetPlantAreaStatus(Vector3 posBotLeft, ItemAccessor defToPlant)
        {
            var gridPos = MapTransforms.WorldToTileEntityGrid(posBotLeft);

            if (defToPlant.AreaShape.ShouldSnapToTerrainGrid)
            {
                gridPos = MapTransforms.SnapToTerrainGrid(gridPos);
            }

            var areaStatus = _spaceOwner.GetAreaAt(gridPos);

            if (areaStatus is null)
            {
                Debug.LogError(
                    $"MapPlantHandler: Trying to plant a plant, but couldnt find AreaStatus for it." +
                    $"Plant: {defToPlant}; Position: {posBotLeft}; TileCoordinates: {gridPos}");
                return null;
            }

            return areaStatus;
        }
    }
}
