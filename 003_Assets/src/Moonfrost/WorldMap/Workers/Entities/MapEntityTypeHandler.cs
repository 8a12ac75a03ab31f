/*
 * Base for handlers that turn a list of data records into spawned world entities and keep the two
 * in step. RefreshData is the main path: it stores the list, edits entities whose Id already
 * exists, has the subclass create the rest, waits for all of them together and then destroys
 * entities whose Id is missing from the new list. Spawned entities are indexed by the Id of their
 * serialisable model. RegisterEntity and UnregisterEntity update both that index and the stored
 * data list for entities added or removed outside a refresh.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Data;
using CALVAREN.Serialisation;
using Moonfrost.WorldMap;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers.Entities
{
    public abstract class MapEntityTypeHandler<TData, TEntity>
        : IMapEntityDataProvider<TEntity>
        where TData : IIdentifiable<string>
        where TEntity : IModelSerializable<TData>, IWorldObject
    {
        /// <summary>
        /// Holds the very list passed to RefreshData, so additions and removals here show up in the
        /// caller's list.
        /// </summary>
        private List<TData> _entityData = new List<TData>();
        private Dictionary<string, TEntity> _spawnedEntities = new Dictionary<string, TEntity>();
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action<TEntity> OnPlaced = x => { };
        public abstract string Serialised { get; }

        protected abstract UniTask<TEntity> CreateNewObject(TData data);
        protected abstract UniTask EditExistingObject(TData data, TEntity existingObject);
        protected abstract void DestroyObject(TEntity objectToDestroy);

        /// <summary>
        /// Yields lazily from the dictionary, so changing the spawned set while a caller enumerates
        /// makes the enumeration throw.
        /// </summary>
        public IEnumerable<TEntity> Instances
        {
            get
            {
                foreach (var entity in _spawnedEntities.Values)
                {
                    yield return entity;
                }
            }
        }

        public virtual void RegisterEntity(TEntity spawnedEntity)
        {
            var spawnedEntityModel = spawnedEntity.GetSerializableModel();
            // Dictionary.Add throws if an entity with this Id is already registered.
            _spawnedEntities.Add(spawnedEntityModel.Id, spawnedEntity);
            _entityData?.Add(spawnedEntityModel);
            OnPlaced(spawnedEntity);
        }

        public virtual void UnregisterEntity(TEntity entity)
        {
            var spawnedEntityModel = entity.GetSerializableModel();
            _spawnedEntities.Remove(spawnedEntityModel.Id);

            if (_entityData != null)
            {
                for (int i = 0; i < _entityData.Count; i++)
                {
                    if (_entityData[i].Id == spawnedEntityModel.Id)
                    {
                        _entityData?.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        public async UniTask RefreshData(List<TData> dataList)
        {
            _entityData = dataList;
            // Ids still left in this list after the loop have no record in the new data.
            var oldIds = new List<string>(_spawnedEntities.Keys);
            var tasks = new List<UniTask>();
            // Iterates a copy because CreateAndSetObject removes records whose creation failed
            // from dataList.
            foreach (var data in dataList.ToArray())
            {
                if (_spawnedEntities.TryGetValue(data.Id, out var existingObject))
                {
                    tasks.Add(EditExistingObject(data, existingObject));
                }
                else
                {
                    tasks.Add(CreateAndSetObject(dataList, data));
                }

                if (oldIds.Contains(data.Id))
                {
                    oldIds.Remove(data.Id);
                }
            }

            // Edits and creations run together; stale entities are destroyed only once all of them
            // have finished.
            await UniTask.WhenAll(tasks);

            //Clean up extra items
            foreach (var oldId in oldIds)
            {
                if (_spawnedEntities.TryGetValue(oldId, out var staleInstance))
                {
                    DestroyObject(staleInstance);
                }
            }
        }

        private async UniTask CreateAndSetObject(List<TData> dataList, TData dataItem)
        {
            var item = await CreateNewObject(dataItem);
            if (item is not null)
            {
                var itemModel = item.GetSerializableModel();
                
                // When two records produce the same Id, the first to finish is kept and the later
                // one is destroyed.
                if (!_spawnedEntities.ContainsKey(itemModel.Id))
                {
                    _spawnedEntities.Add(itemModel.Id, item);
                }
                else
                {
                    Debug.LogError($"Found overlapping entity in map. Removing entity: {item}");
                    DestroyObject(item);
                }
            }
            else
            {
                // Drops the record of an entity that could not be created, so the stored list only
                // holds what actually spawned.
                dataList.Remove(dataItem);
            }
        }

        public void CleanUp()
        {
            // Copies the values first so DestroyObject may change the dictionary without breaking
            // the loop.
            foreach (var entity in new List<TEntity>(_spawnedEntities.Values))
            {
                DestroyObject(entity);
            }
        }
    }
}
