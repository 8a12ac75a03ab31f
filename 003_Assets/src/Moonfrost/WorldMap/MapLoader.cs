/*
 * Game service that loads maps by opening their scene additively and taking Map.LatestMapCreated
 * as the new map. It gives that map its data services and fills it either from the save string
 * kept by SaveManager or from the map's default addressable data. It then makes that scene active
 * and raises OnMapLoaded. Initialize must run before ChangeMap or StartLoadFirstMap, because it
 * resolves the SaveManager they read. StartLoadFirstMap also covers a map scene that is already
 * open and then replays the offline time taken from network data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Cysharp.Threading.Tasks;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Data.DataLoading;
using Moonfrost.Items.Data;
using Moonfrost.Items.LootItems;
using Moonfrost.Network;
using Moonfrost.Services;
using Moonfrost.SaveSystem;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace Moonfrost.WorldMap
{
    public class MapLoader : IGameService
    {
        public const string kLootConfigPath = "Moonfrost/Config/LootConfig";
        
        private readonly string _name = "MapLoader";
        
        private SaveManager _saveManager;
        private LootItemManager _lootItemManager;
        
        public string Name => _name;

        public Map? MapToUse { get; private set; }

        /// <summary>
        /// True whenever no map is set, including before the first load, while ChangeMap swaps
        /// maps, and after a failed load.
        /// </summary>
        public bool IsLoading => MapToUse == null;

        public LootItemManager LootItemManager => _lootItemManager;

        /// <summary>
        /// The empty default handler lets the event be invoked without a null check.
        /// </summary>
        public event Action<Map?> OnMapLoaded = static m => { };

        /// <summary>
        /// The callback always receives true, and it is invoked only after the loot manager has
        /// been built.
        /// </summary>
        public void Initialize(Action<bool> callback)
        {
            _saveManager = ServiceLocator.Active.Get<SaveManager>();

            ItemDataService itemDataService = ServiceLocator.Active.Get<ItemDataService>();
            
            SimpleConfigSODataLoader<LootConfig> lootDataLoader = new();
            LootConfig config = lootDataLoader.Get(kLootConfigPath);
            _lootItemManager = new LootItemManager(config, itemDataService.RarityDataLoader, itemDataService);
            
            callback?.Invoke(true);
        }

        public async UniTask StartLoadFirstMap(InfoMap firstMap, Action? actionPostLoad, IProgress<float>? progress)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            
            // If a map is already set, loading is skipped and only the time sync runs.
            if(MapToUse == null)
            {
                // In standalone context the scene is already open, so no scene is loaded and the
                // default data is always used, even when save data exists.
                if(MapSceneLoader.LatestMapLoadContext == MapSceneLoader.EnumSceneLoadContext.LoadedInStandalone)
                {
                    Map latestMap = Map.LatestMapCreated;
                    Debug.Log($"[MF][MapLoader] Loading Standalone -> {latestMap.name}");
                    ItemDataService itemDataService = ServiceLocator.Active.Get<ItemDataService>();
                    MapDataLoaderService mapData = ServiceLocator.Active.Get<MapDataLoaderService>();
                    
                    latestMap.SetDependencies(itemDataService, mapData.TileDataLoader, mapData.TerrainDataLoader, mapData.WallSkinAccessor, mapData.FloorSkinAccessor);
                    
                    DataMapSO mapSO = await Addressables.LoadAssetAsync<DataMapSO>(latestMap.InfoMap.DefaultMapData);
                    // A clone is initialised so the addressable handle can be released straight
                    // away.
                    DataMapSO instantiatedMapData = UnityEngine.Object.Instantiate(mapSO);
                    
                    Addressables.Release(mapSO);
                    
                    await latestMap.InitMapAsync(instantiatedMapData.Data);
                    
                    ChangeMapAfterLoaded(latestMap);
                }
                else
                {
                    await ChangeMap(firstMap);
                }
            }
            
            // The load is counted as the first 20% of progress, and SimulateRealtime reports the
            // rest.
            progress?.Report(0.2f);
            
            stopwatch.Stop();
            Debug.Log("Loaded map in " + stopwatch.Elapsed.TotalSeconds.ToString());
            // Restarting the stopwatch lets the time sync be timed on its own.
            stopwatch.Restart();

            await SynchroniseWorldTime(progress);
            
            stopwatch.Stop();
            Debug.Log("Synced map in " + stopwatch.Elapsed.TotalSeconds.ToString());
            
            actionPostLoad?.Invoke();
        }

        public async UniTask ChangeMap(InfoMap iMapToLoad_)
        {
            // Both a null map and the map already in use return without loading anything or
            // raising OnMapLoaded.
            if (iMapToLoad_ == null)
            {
                return;
            }

            if (MapToUse != null)
            {
                if (MapToUse.InfoMap == iMapToLoad_)
                {
                    return;
                }

                if (MapToUse != null)
                {
                    MapToUse.CleanUp();
                    // Unload currentMap files
                    string fromSceneName = MapToUse.InfoMap.InfoScene.ScenePath;

                    // MapToUse is cleared before the unload is awaited, so IsLoading reads true
                    // during the transition.
                    MapToUse = null;
                    await SceneManager.UnloadSceneAsync(fromSceneName);
                }
            }

            // Additive mode keeps the scenes that are already open, for example persistent
            // systems, loaded alongside the map.
            await SceneManager.LoadSceneAsync(iMapToLoad_.InfoScene.ScenePath, LoadSceneMode.Additive);

            Map mapToUse_ = Map.LatestMapCreated;

            if (mapToUse_ == null)
            {
                // On this path MapToUse stays null, so IsLoading stays true and no event fires.
                Debug.LogError("[World] ctrn_LoadMap Couldn't find loaded map from: " + iMapToLoad_);
                return;
            }

            ItemDataService itemDataService = ServiceLocator.Active.Get<ItemDataService>();
            MapDataLoaderService mapData = ServiceLocator.Active.Get<MapDataLoaderService>();
            
            mapToUse_.SetDependencies(itemDataService, mapData.TileDataLoader, mapData.TerrainDataLoader, mapData.WallSkinAccessor, mapData.FloorSkinAccessor);

            // Saved data is looked up by the InfoMap asset name and takes precedence over the
            // default data.
            if (_saveManager.MapSavedData.Contains(iMapToLoad_.name))
            {
                DataMap dataMap = LoadMapFromSave(iMapToLoad_.name);
                await mapToUse_.InitMapAsync(dataMap);
            }
            else
            {
                DataMapSO mapSO = await Addressables.LoadAssetAsync<DataMapSO>(mapToUse_.InfoMap.DefaultMapData);
                DataMapSO instantiatedMapData = UnityEngine.Object.Instantiate(mapSO);
                Addressables.Release(mapSO);
                
                await mapToUse_.InitMapAsync(instantiatedMapData.Data);
            }
            
            ChangeMapAfterLoaded(mapToUse_);
        }

        /// <summary>
        /// Replays the time that passed since the character data was stored. If the server time is
        /// three hours later than the character's timestamp, SimulateRealtime receives a three-hour
        /// TimeSpan. It does nothing when networking is disabled or offline, or when there is no
        /// character data.
        /// </summary>
        private async UniTask SynchroniseWorldTime(IProgress<float>? progress)
        {
            NetworkService networkService = ServiceLocator.Active.Get<NetworkService>();

            if (!networkService.Enabled || networkService.IsPlayingOffline)
            {
                return;
            }
            
            if (networkService.CharacterData.isEmpty)
            {
                return;
            }
            
            DateTime leftServer = networkService.CharacterData.Timestamp;
            DateTime nowOnServer = networkService.NetworkWorld.ServerTimestamp;

            WorldState worldState = ServiceLocator.Active.Get<WorldState>();
            await worldState.SimulateRealtime(nowOnServer - leftServer, progress);
        }

        /// <summary>
        /// Rebuilds DataMap from one save string split on "|_|": 0 min grid, 1 max grid, 2 terrain
        /// tiles, 3 static items, 4 plants, then optional 5 world timestamp, 6 walls, 7 floors, 8
        /// doors, 9 rooms. Fewer than five segments makes the indexing below throw
        /// IndexOutOfRangeException.
        /// </summary>
        private DataMap LoadMapFromSave(string mapName)
        {
            DataMap dataMap = new DataMap();

            string[] segments = _saveManager.MapSavedData.Get(mapName).value.Split("|_|", StringSplitOptions.None);

            dataMap.MinGrid = new GridCoordinate(segments[0]);
            dataMap.MaxGrid = new GridCoordinate(segments[1]);

            dataMap.TerrainGrid = new DataTerrainGrid();
            dataMap.TerrainGrid.TileTerrainData = new List<DataTerrainTile>();
            
            string[] tilesTerrainData = segments[2].Split('|');
            foreach (string s in tilesTerrainData)
            {
                // Reading stops at the first empty entry, so a trailing '|' is harmless: "a|b|"
                // splits into "a", "b" and "" and yields two tiles, but any entries after an empty
                // one are dropped.
                if (string.IsNullOrEmpty(s))
                {
                    break;
                }
                
                dataMap.TerrainGrid.TileTerrainData.Add(new DataTerrainTile(s));
            }

            dataMap.EntityGrid = new DataMapEntities();
            dataMap.EntityGrid.ItemsData = new List<DataStaticItem>();
            
            string[] tilesStructureData = segments[3].Split('|');
            foreach (string t in tilesStructureData)
            {
                if (string.IsNullOrEmpty(t))
                {
                    break;
                }

                dataMap.EntityGrid.ItemsData.Add(new DataStaticItem(t));
            }

            dataMap.EntityGrid.PlantData = new List<PlantData>();
            string[] tilesPlantData = segments[4].Split('|');
            foreach (string t in tilesPlantData)
            {
                if (string.IsNullOrEmpty(t))
                {
                    break;
                }

                dataMap.EntityGrid.PlantData.Add(new PlantData(t));
            }

            // Parsing the save also sets the global world time, before the map itself is
            // initialised.
            if (segments.Length >= 6)
            {
                WorldState worldState = ServiceLocator.Active.Get<WorldState>();
                GameTimestamp timestamp = GameTimestamp.Parse(segments[5]);
                worldState.SetTimestamp(timestamp);
            }

            if (segments.Length >= 7)
            {
                DataGridWallModel wallModel = new DataGridWallModel(segments[6]);
                dataMap.WallGrid = wallModel.GetData();
            }
            else
            {
                // Older saves without this segment get empty lists, so later code never sees a
                // null wall grid.
                dataMap.WallGrid = new DataGridWall();
                dataMap.WallGrid.Segments = new List<DataWallSegment>();
            }

            if (segments.Length >= 8)
            {
                DataGridFloorModel floorModel = new DataGridFloorModel(segments[7]);
                dataMap.FloorGrid = floorModel.GetData();
            }
            else
            {
                dataMap.FloorGrid = new DataGridFloor();
                dataMap.FloorGrid.FloorTiles = new List<DataFloorTile>();
            }

            // The door list is created even when segment 8 is absent, which keeps it non-null.
            dataMap.EntityGrid.DoorData = new List<DoorData>();
            
            if (segments.Length >= 9)
            {
                string[] tilesDoorData = segments[8].Split('|');
                foreach (string s in tilesDoorData)
                {
                    if (string.IsNullOrEmpty(s))
                    {
                        break;
                    }

                    dataMap.EntityGrid.DoorData.Add(new DoorData(s));
                }
            }

            if (segments.Length >= 10)
            {
                DataMapRoomsModel mapRoomsModel = new DataMapRoomsModel(segments[9]);
                dataMap.Rooms = mapRoomsModel.GetData();
            }
            else
            {
                dataMap.Rooms = new DataMapRooms();
                dataMap.Rooms.Rooms = new List<DataMapRoom>();
            }

            return dataMap;
        }

        private void ChangeMapAfterLoaded(Map mapAlreadyLoaded_)
        {
            // MapToUse is set before the event fires, so handlers reading MapToUse see the new
            // map.
            MapToUse = mapAlreadyLoaded_;
            
            // Making the map scene active makes it the scene that newly created objects go into.
            SceneManager.SetActiveScene(SceneManager.GetSceneByPath(MapToUse.InfoMap.InfoScene.ScenePath));

            OnMapLoaded.Invoke(MapToUse);
        }

        /// <summary>
        /// Each cleanup is guarded, so this can run even if Initialize or a map load never
        /// completed.
        /// </summary>
        public void Destroy()
        {
            if(MapToUse != null)
            {
                MapToUse.CleanUp();
            }

            if (_lootItemManager != null)
            {
                _lootItemManager.CleanUp();
            }
        }
    }
}
