/*
 * Builds a gameplay world for item-use tests. It creates a fresh ServiceLocator and installs
 * services in a fixed order with the network set offline, then instantiates WorldState and loads
 * the Farm map through MapLoader. Each asynchronous step is run to completion with EngineLoop.Run
 * before the next starts, so a later service can find an earlier one already registered. Tests
 * then fetch tiles with TileAt, equip items with Equip, fire a UseCommand through Use and advance
 * time with RunSeconds. Dispose tears down the services and the world object.
 */
using System;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Game;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.Network;
using Moonfrost.SaveSystem;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.AddressableAssets;
using CALVAREN.WorldMap.Grid;

namespace Moonfrost.Tests
{
    /// <summary>The boot's services and the Farm map loaded through MapLoader; a user that only records its commands.</summary>
    internal sealed class ItemUseWorld : IDisposable
    {
        private readonly GameObject _worldObject;

        public ItemUseWorld()
        {
            ServiceLocator.Create();
            ClientApplicationContext.Run();
            ItemDataService.InsertClientTypes();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            var network = new NetworkService();
            EngineLoop.Run(ServiceLocator.Active.Register(network));
            network.SetGameOffline();
            EngineLoop.Run(ServiceLocator.Active.Register(new EventBus()));
            EngineLoop.Run(ServiceLocator.Active.Register(new SaveManager()));
            EngineLoop.Run(new DataLoaderInitializer().InstallServices());
            // WaitForCompletion blocks until the addressable prefab is loaded; the instance is
            // kept rather than the prefab so Dispose can destroy it.
            _worldObject = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Gameplay/WorldState").WaitForCompletion());
            World = _worldObject.GetComponent<WorldState>();
            EngineLoop.Run(ServiceLocator.Active.Register(World));
            var loader = new MapLoader();
            EngineLoop.Run(ServiceLocator.Active.Register(loader));
            // The handler is attached before StartLoadFirstMap runs, so Map is set by the time the
            // constructor returns, provided the loader raises OnMapLoaded during that run.
            loader.OnMapLoaded += m => Map = m;
            EngineLoop.Run(loader.StartLoadFirstMap(Addressables.LoadAssetAsync<InfoMap>("Moonfrost/Map/Farm_Map").WaitForCompletion(), null, null));
        }

        public Map Map { get; private set; }
        public WorldState World { get; }
        public ICharacterCommandExecutor User { get; } = new RecordingUser();

        /// <summary>
        /// Looks up the terrain tile at grid (x, 0, z), always at height 0, and wraps it with the
        /// map in a Space; a coordinate with no tile makes Assert throw InvalidOperationException.
        /// </summary>
        public Space TileAt(int x, int z)
        {
            Assert(Map.GridTerrain.TryGetTileTerrain(new GridTerrainCoordinate(x, 0, z), out var tile));
            return new Space(Map, tile);
        }

        /// <summary>
        /// Resolves the definition through ItemDataService, puts one of it into a new slot and
        /// equips a character instance in that slot, so the returned item is backed by a slot
        /// holding quantity 1.
        /// </summary>
        public EquippableItem Equip(string itemId)
        {
            var accessor = EngineLoop.Run(ServiceLocator.Active.Get<ItemDataService>().GetItemAccessor(itemId));
            var slot = new CALVAREN.Items.Container.ItemSlot();
            slot.SetItem(accessor, 1);
            var item = accessor.GetInstanceForCharacter();
            item.Equip(slot);
            return item;
        }

        /// <summary>
        /// Returns whatever UseCommand.Execute reports, with the RecordingUser as the executor.
        /// </summary>
        public bool Use(EquippableItem item, ITarget target) => new UseCommand(target, item).Execute(User);

        /// <summary>
        /// Runs fixed 0.25-second frames: 2 seconds gives 8 frames, and 0.3 seconds truncates to 1
        /// frame; the previous frame step is restored in finally even if a frame throws.
        /// </summary>
        public void RunSeconds(float seconds)
        {
            float step = PlayerLoopRunner.FrameStep;
            PlayerLoopRunner.FrameStep = 0.25f;
            try
            {
                EngineLoop.Frames((int)(seconds / 0.25f));
            }
            finally
            {
                PlayerLoopRunner.FrameStep = step;
            }
        }

        public void Dispose()
        {
            // Services go first, then the world object; the single frame lets Unity carry out the
            // deferred Object.Destroy.
            ServiceLocator.Active.DestroyAll();
            UnityEngine.Object.Destroy(_worldObject);
            EngineLoop.Frames(1);
        }

        private static void Assert(bool condition)
        {
            if (!condition)
            {
                throw new InvalidOperationException("no such tile");
            }
        }

        /// <summary>
        /// Executor that refuses every pickup and ignores seating, animation callbacks and command
        /// notifications, so item use runs without a real character.
        /// </summary>
        private sealed class RecordingUser : ICharacterCommandExecutor
        {
            public bool CanPickupItem(ClientItemAccessor itemDefinition, int quantity) => false;
            public bool PickUpItem(ClientItemAccessor itemDefinition, int quantity) => false;
            public void TakeSeat(Transform attachmentPoint) { }
            public void SubscribeAnimationCallback(Action<string> callback) { }
            public void UnsubscribeAnimationCallback(Action<string> callback) { }
            public void NotifyCommandExecuted(Command command) { }
            public void NotifyCommandFinished(Command command) { }
        }
    }
}
