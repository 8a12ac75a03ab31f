/*
 * Keeps door items on the world map in step with a list of door records and cuts openings into the
 * walls around each door. A record becomes a door by loading the item accessor for its item id,
 * rotating the area shape, checking fit and placing at the bottom-left position through the
 * injected delegates; a moved door is lifted out and placed again. Whenever a door enters or
 * leaves a Space container, a cut built from its bounds is added to or removed from every wall of
 * that space through the wall manager. The cut is stored on the door so that the same cut can be
 * removed later.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cysharp.Threading.Tasks;
using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.Items.Data;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers.Entities
{
    using Moonfrost.Items;
    using Moonfrost.Items.Data;
    using Moonfrost.WorldMap.Grid;

    public class MapDoorItemHandler : MapEntityTypeHandler<DoorData, global::Moonfrost.Items.DoorItem>
    {
        public delegate bool CanFitObjectInMap(AreaShape shape, Vector3 worldPosition);

        public delegate IContainer PlaceObjectOnMap(IWorldObject worldObject, Vector3 worldPosition);

        private IItemAccessorLoader<ClientItemAccessor> _itemDataLoader;
        private readonly CanFitObjectInMap _canFitObjectInMap;
        private readonly PlaceObjectOnMap _placeObjectOnMap;
        private MapWallManager _mapWallManager;

        /// <summary>
        /// Joins the custom serialisation of each door that currently sits in a container with '|',
        /// so two placed doors give "a|b" and none gives an empty string; doors without a container
        /// are left out.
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

        public MapDoorItemHandler(PlaceObjectOnMap placeObjectOnMap, CanFitObjectInMap canFitObjectInMap,
            IItemAccessorLoader<ClientItemAccessor> itemDataLoader, MapWallManager mapWallManager)
        {
            _placeObjectOnMap = placeObjectOnMap;
            _canFitObjectInMap = canFitObjectInMap;
            _itemDataLoader = itemDataLoader;
            _mapWallManager = mapWallManager;
        }

        /// <summary>
        /// Only doors whose container is a Space get a cut; any other container, or none, is
        /// ignored.
        /// </summary>
        private void AddDoorWallCut(global::Moonfrost.Items.DoorItem doorItem)
        {
            var originSpace = doorItem.Container as Space;

            if (originSpace is not null)
                AddDoorWallCut(doorItem, originSpace);
        }

        private void RemoveDoorWallCut(global::Moonfrost.Items.DoorItem doorItem)
        {
            var originSpace = doorItem.Container as Space;

            if (originSpace is not null)
                RemoveDoorWallCut(doorItem, originSpace);
        }

        /// <summary>
        /// Does nothing when the door reports no bounds or the space has no walls. Every wall
        /// position in the space receives the same cut, and the door keeps it so RemoveDoorWallCut
        /// can pass the identical cut back.
        /// </summary>
        public void AddDoorWallCut(global::Moonfrost.Items.DoorItem doorItem, Space space)
        {
            if (space is null) return;
            if (doorItem.TryGetDoorBounds(out var doorBounds))
            {
                var walls = space.GetAllWalls();
                if (walls is not null)
                {
                    var doorCut = CreateDoorWallCut(doorItem.transform, doorBounds);
                    var wallPos = new List<DataWallSegmentPosition>();
                    foreach (var wallTile in walls)
                    {
                        wallPos.Add(wallTile.WallSegment.Position);
                    }

                    _mapWallManager.AddWallCut(wallPos, doorCut);
                    doorItem.SetDoorWallCutData(doorCut);
                }
            }
        }

        public void RemoveDoorWallCut(global::Moonfrost.Items.DoorItem doorItem, Space space)
        {
            if (space is null) return;
            // Without stored cut data there is nothing to remove. The stored data is cleared even
            // when the space has no walls.
            if (doorItem.HasCutWallData)
            {
                var doorCut = doorItem.DoorCutWallData;
                var walls = space.GetAllWalls();
                if (walls is not null)
                {
                    var wallPos = new List<DataWallSegmentPosition>();
                    foreach (var wallTile in walls)
                    {
                        wallPos.Add(wallTile.WallSegment.Position);
                    }

                    _mapWallManager.RemoveWallCut(wallPos, doorCut);
                }
                doorItem.ClearDoorWallCutData();
            }
        }

        /// <summary>
        /// Returns null, which makes the base handler drop the record, when the item id is unknown
        /// or the rotated shape does not fit at the computed position.
        /// </summary>
        protected override async UniTask<global::Moonfrost.Items.DoorItem> CreateNewObject(DoorData dataItem)
        {
            var itemAccessor = await _itemDataLoader.GetItemAccessor(dataItem.itemId);
            if (itemAccessor == null)
            {
                Debug.LogError($"Door with id {dataItem.itemId} not found");
                return null;
            }

            var rotatedShape = itemAccessor.AreaShape.Rotate(dataItem.rotation);
            var posBotLeft = MapItemHelper.GetBottomLeftItemPosition(rotatedShape, dataItem.posworld);
            if (!_canFitObjectInMap.Invoke(rotatedShape, posBotLeft)) return null;

            var doorItem = itemAccessor.GetInstanceForDoorItem(dataItem.guid);
            // Open state and rotation are set before the door is placed.
            doorItem.SetIsOpen(dataItem.open);
            doorItem.SetRotation(dataItem.rotation);
            _ = _placeObjectOnMap.Invoke(doorItem, posBotLeft);
            
            // Runs after placement because a cut is only made once the door's container is a
            // Space.
            AddDoorWallCut(doorItem);
            return doorItem;
        }

        /// <summary>
        /// Doors registered directly, rather than created from data, also get their wall cut.
        /// </summary>
        public override void RegisterEntity(global::Moonfrost.Items.DoorItem doorItem)
        {
            base.RegisterEntity(doorItem);
            AddDoorWallCut(doorItem);
        }

        public override void UnregisterEntity(global::Moonfrost.Items.DoorItem entity)
        {
            base.UnregisterEntity(entity);
            // The cut is found through the door's current container, so it is only removed while
            // the door still sits in a Space.
            RemoveDoorWallCut(entity);
        }

        protected override void DestroyObject(global::Moonfrost.Items.DoorItem objectToDestroy)
        {
            objectToDestroy.Release();
        }

        protected override async UniTask EditExistingObject(DoorData data, global::Moonfrost.Items.DoorItem existingObject)
        {
            Vector3 itemPos = data.posworld;
            // Only a change of position leads to a move; the transform is compared against the
            // record's world position.
            if (existingObject.transform.position != itemPos)
            {
                // The cut is removed while the door is still in its old container, since
                // RemoveDoorWallCut finds the space through Container.
                RemoveDoorWallCut(existingObject);
                existingObject.Container.Remove(existingObject);
                var itemData = await _itemDataLoader.GetItemAccessor(data.itemId);
                var posBotLeft = MapItemHelper.GetBottomLeftItemPosition(itemData.AreaShape.Rotate(data.rotation), itemPos);
                _ = _placeObjectOnMap.Invoke(existingObject, posBotLeft);
                // Cuts the walls of whichever Space the door now sits in.
                AddDoorWallCut(existingObject);
            }
        }
        
        private DataWallCut CreateDoorWallCut(Transform doorTransform, Bounds doorBounds)
        {
            var size = doorBounds.size;
            // The cut's position is the door's pivot shifted back by half the bound size on x and
            // z, with y unchanged: a door at (10, 0, 4) with size (2, 3, 1) gives a cut at (9, 0,
            // 3.5) of size (2, 3, 1).
            var doorWallPosition = doorTransform.position - new Vector3(size.x / 2, 0, size.z / 2);
            var wallCut = new DataWallCut()
            {
                Size = size,
                Position = doorWallPosition,
            };
         
            return wallCut;
        }
    }
}
