/*
 * Spawns and moves static items on the world map from static item records, on top of the shared
 * refresh logic of its base handler. Creation loads the item accessor for the record's item id,
 * rotates its area shape, checks that it fits at the bottom-left position and places a world
 * instance there with the record's rotation. Later refreshes only move an item when its world
 * position has changed. Serialisation joins placed items with '|'.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cysharp.Threading.Tasks;
using CALVAREN;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers.Entities
{
    using Moonfrost.Items;
    using Moonfrost.Items.Data;

    public class MapStaticItemHandler
        : MapEntityTypeHandler<DataStaticItem, global::Moonfrost.Items.StaticItem>
    {
        public delegate bool CanFitObjectInMap(AreaShape shape, Vector3 worldPosition);

        public delegate IContainer PlaceObjectOnMap(IWorldObject worldObject, Vector3 worldPosition);

        private IItemAccessorLoader<ClientItemAccessor> _itemDataLoader;
        private readonly CanFitObjectInMap _canFitObjectInMap;
        private readonly PlaceObjectOnMap _placeObjectOnMap;

        /// <summary>
        /// Items without a container are left out; two placed items give "a|b" and none gives an
        /// empty string.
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

        public MapStaticItemHandler(PlaceObjectOnMap placeObjectOnMap, CanFitObjectInMap canFitObjectInMap,
            IItemAccessorLoader<ClientItemAccessor> itemDataLoader)
        {
            _placeObjectOnMap = placeObjectOnMap;
            _canFitObjectInMap = canFitObjectInMap;
            _itemDataLoader = itemDataLoader;
        }

        /// <summary>
        /// An unknown item id is logged and returns null, as does a shape that does not fit; the
        /// base handler then drops the record.
        /// </summary>
        protected override async UniTask<global::Moonfrost.Items.StaticItem> CreateNewObject(DataStaticItem dataItem)
        {
            var itemAccessor = await _itemDataLoader.GetItemAccessor(dataItem.itemId);
            if (itemAccessor == null)
            {
                Debug.LogError($"Item with id {dataItem.itemId} not found");
                return null;
            }

            var rotatedShape = itemAccessor.AreaShape.Rotate(dataItem.rotation);
            var posBotLeft = MapItemHelper.GetBottomLeftItemPosition(rotatedShape, dataItem.posworld);
            if (!_canFitObjectInMap.Invoke(rotatedShape, posBotLeft)) return null;

            var item = itemAccessor.GetInstanceForWorld(dataItem.guid);
            // Rotation is applied before placement so the item is placed already turned.
            item.SetRotation(dataItem.rotation);

            // The container returned by the delegate is discarded.
            _ = _placeObjectOnMap.Invoke(item, posBotLeft);

            return item;
        }

        protected override void DestroyObject(global::Moonfrost.Items.StaticItem objectToDestroy)
        {
            objectToDestroy.Release();
        }

        /// <summary>
        /// Only the position is compared; the record's rotation is used just to compute the new
        /// bottom-left corner.
        /// </summary>
        protected override async UniTask EditExistingObject(DataStaticItem data, global::Moonfrost.Items.StaticItem existingObject)
        {
            Vector3 itemPos = data.posworld;
            if (existingObject.transform.position != itemPos)
            {
                // The item leaves its current container before being placed at the new bottom-left
                // position.
                existingObject.Container.Remove(existingObject);
                var itemData = await _itemDataLoader.GetItemAccessor(data.itemId);
                var posBotLeft = MapItemHelper.GetBottomLeftItemPosition(itemData.AreaShape.Rotate(data.rotation), itemPos);
                _ = _placeObjectOnMap.Invoke(existingObject, posBotLeft);
            }
        }
    }
}
