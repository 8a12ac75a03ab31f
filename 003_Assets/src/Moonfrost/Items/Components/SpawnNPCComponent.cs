/*
 * When a static item initialises in play mode, waits until the item sits in a container and a map
 * is loaded. It then creates an NPC from _definition and places it on unoccupied ground within
 * _spawnRadius. If ten lookups find no such ground, the NPC is moved to the item's position
 * instead.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Creatures;
using Moonfrost.Services;
using Moonfrost.VFX;
using Moonfrost.WorldMap;
using System;
using UnityEngine;
using Space = Moonfrost.WorldMap.Space;

namespace Moonfrost.Items.Components
{
    public class SpawnNPCComponent : ItemComponent<StaticItem, ITarget>
    {
        [SerializeField] private int _spawnRadius = 3;
        [SerializeField] private NPCDefinition _definition;
        [SerializeField] private GameObject _debugVis;

        private Creature _npc;

        public override void Initialise()
        {
            base.Initialise();

            // Spawning is skipped in edit mode.
            if (Application.isPlaying)
            {
                SpawnNPCWhenPlaced().Forget();
            }
        }

        private async UniTaskVoid SpawnNPCWhenPlaced()
        {
            MapLoader mapLoader = ServiceLocator.Active.Get<MapLoader>();
            // Polls once per frame, so the loop keeps waiting for as long as either condition
            // stays unmet.
            while (_owner.Container == null || mapLoader.MapToUse == null)
            {
                await UniTask.Yield();
            }

            _npc = _definition.GetInstanceForWorld();
            _npc.Initialise(_definition);
            _debugVis.SetActive(false);

            // Up to ten lookups; the first non-null space is used.
            for (int maxAttempts = 10; maxAttempts > 0; maxAttempts--)
            {
                //Check UnoccupiedTiles around item.
                Space randomSpace = mapLoader.MapToUse.FindUnoccupiedGroundNearby(_owner.Container.Position, _spawnRadius);

                //Spawn NPC at random tile location nearby owner, or on Owner if couldnt find anywhere
                if (randomSpace != null)
                {
                    IContainer container = mapLoader.MapToUse.FindOrCreateContainerAtWorldPos(randomSpace.Position, _definition.AreaShape);
                    container.Place(_npc);
                    return; //If spawning at a new pos, dont snap back to owner.
                }
            }
            // Reached only when all ten lookups returned null; the NPC is moved to the owner's
            // position without being placed in a container.
            _npc.transform.position = _owner.Container.Position;
        }
    }
}
