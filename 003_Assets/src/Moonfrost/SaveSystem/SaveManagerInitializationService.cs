/*
 * Game service that saves profile, map and FTUE data as files through FileSaveHandler and, when
 * online, sends them to the cloud through NetworkService. Other systems inject the data sources.
 * GatherSaveData pulls from each source that is present and writes the files, and SaveToCloud then
 * sends the cached profile and map. LoadSaveData must run first: it enables saving and reads local
 * files, and when online it replaces them with the cloud copies and takes the save interval and
 * pepper from the server config. A coroutine repeats SaveToCloud on that interval, and quitting or
 * Destroy triggers a final ForceSave.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.FTUE;
using Moonfrost.Network;
using Moonfrost.PlayerData;
using Moonfrost.Serialization.Helpers;
using Moonfrost.SaveSystem.SaveDataTypes;
using Moonfrost.Services;
using Moonfrost.Character;
using Moonfrost.WorldMap.Serialization;
using CALVAREN.Serialisation.Helpers;
using System.Collections;
using UnityEngine;
using System;

namespace Moonfrost.SaveSystem
{
    public class SaveManager : IGameService
    {
        public string Name => "SaveSystem";

        private const string FORMAT = ".moonsave";
        private FileSaveHandler _saveHandler;
        /// <summary>
        /// Static so that the static Clear methods build handlers with the current value;
        /// LoadSaveData can replace it with the server value.
        /// </summary>
        private static string PEPPER = "default0";
        public static string Pepper => PEPPER;

        #region Save Data
        private ProfileSaveData _profileSaveData;
        private MapSaveData _mapSaveData;
        #endregion

        #region Save Data Sources
        private MapSerialization _mapSerialization;
        private PlayerProfile _playerProfile;
        private IInputDataMediatorInfo _playerCharacterInfo;
        private FTUESaveHandler _ftueSaveHandler;
        #endregion

        private NetworkService _networkService;
        private CoroutineManager _coroutineManager;

        private bool _isServiceDestroying;
        private bool _isSaveActive;
        private bool _saveLoopActive;
        private Coroutine _saveLoopRoutine;
        /// <summary>
        /// Default interval, which LoadSaveData overrides from the server config when online.
        /// </summary>
        private float _saveLoopSeconds = 5f;

        #region Public Properties
        /// <summary>
        /// False until a profile file is read or a profile is gathered.
        /// </summary>
        public bool IsPlayerProfileLoaded => _profileSaveData.isFilled;
        public string PlayerProfile => _profileSaveData.playerProfile;
        public Vector3 PlayerPosition => _profileSaveData.playerPosition;
        public StringStringDictionaryArray MapSavedData => _mapSaveData.mapData;
        public ProfileSaveData ProfileSaveData => _profileSaveData;
        public MapSaveData MapSaveData => _mapSaveData;
        #endregion

        #region Initializer Methods
        public SaveManager()
        {
            _saveHandler = new FileSaveHandler(Application.persistentDataPath, PEPPER);
            _profileSaveData = new ProfileSaveData();
            _mapSaveData = new MapSaveData();
        }

        public void Initialize(Action<bool> callback)
        {
            _networkService = ServiceLocator.Active.Get<NetworkService>();
            _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();

            Application.focusChanged += OnFocusChanged;
            // A wantsToQuit handler that returns false cancels quitting; ForceSave always returns
            // true, so it saves but never blocks the quit.
            Application.wantsToQuit += ForceSave;

            callback?.Invoke(true);
        }

        private void OnFocusChanged(bool hasFocus)
        {
        }
        #endregion

        #region Public Save Methods
        public void LoadSaveData()
        {
            // Set before loading so that later GatherSaveData and SaveToCloud calls are not
            // skipped.
            _isSaveActive = true;

            LoadProfile();
            LoadMap();

            // Local files are still read first, then the cloud copies replace them. An empty cloud
            // string leaves the new containers empty because DeserializeFromString returns early.
            if (_networkService.Enabled && !_networkService.IsPlayingOffline)
            {

                Debug.LogWarning("Save Merge in Progress, branch:1.2 taking cloud as main save");
                _mapSaveData = new MapSaveData();
                _mapSaveData.DeserializeFromString(_networkService.CharacterData.mapData);

                _profileSaveData = new ProfileSaveData();
                _profileSaveData.DeserializeFromString(_networkService.CharacterData.profile);
                _saveLoopSeconds = _networkService.MainConfigMediator.MainConfigData.pingseconds;
                PEPPER = _networkService.MainConfigMediator.MainConfigData.pepper;
                // The handler is updated so later file reads and writes use the server pepper.
                _saveHandler.SetPepper(PEPPER);
            }

            // If no FTUE handler is injected yet, InjectFTUESaveHandler loads it later, because
            // _saveLoopActive is set just below.
            LoadFTUE();

            _saveLoopActive = true;
        }

        public void StartSaveLoop()
        {
            // Needs Initialize to have fetched the coroutine manager first.
            _saveLoopRoutine = _coroutineManager.StartCoroutine(SaveLoop());
        }

        public void StopSaveLoop()
        {
            _coroutineManager.StopCoroutine(_saveLoopRoutine);
        }

        public void DisableSaveAndErase()
        {
            _isSaveActive = false;
            ClearPlayerProfile();
            ClearMapData();
            ClearFTUEData();
        }

        public void GatherSaveData()
        {
            if (!_isSaveActive) return;
            SaveFTUE();
            SetPlayerProfile();
            SetMapData();
        }

        public void SaveToCloud()
        {
            if (!_isSaveActive) return;

            GatherSaveData();

            NetworkService ns = ServiceLocator.Active.Get<NetworkService>();
            if (ns.Enabled && !ns.IsPlayingOffline)
            {
                // Sends the containers just refreshed by GatherSaveData.
                ns.NetworkCharacter.SaveCharacterData(_profileSaveData, _mapSaveData);
            }
        }

        #region Current Source Injectors


        public void InjectMapSerialization(MapSerialization current)
        {
            _mapSerialization = current;
        }

        public void InjectPlayerProfile(PlayerProfile current)
        {
            _playerProfile = current;
        }

        public void InjectCharacterData(IInputDataMediatorInfo current)
        {
            _playerCharacterInfo = current;
        }

        public void InjectFTUESaveHandler(FTUESaveHandler ftueSaveHandler)
        {
            _ftueSaveHandler = ftueSaveHandler;
            // Lets a handler injected after LoadSaveData still receive its saved data.
            if (_saveLoopActive)
                LoadFTUE();
        }
        #endregion

        #endregion
        #region Private Save Manager CRUD

        private void LoadFTUE()
        {
            if (_ftueSaveHandler != null)
            {
                string saveTag = "FTUE" + FORMAT;

                if (_saveHandler.TryLoadData(saveTag, out string data))
                    _ftueSaveHandler.LoadSaveData(data);
            }
        }

        private void LoadMap()
        {
            string dataTag = "mapData" + FORMAT;
            if (_saveHandler.TryLoadData(dataTag, out string data))
                _mapSaveData.DeserializeFromString(data);
        }

        private void LoadProfile()
        {
            string playerProfileTag = "playerProfile" + FORMAT;
            if (_saveHandler.TryLoadData(playerProfileTag, out string data))
            {
                _profileSaveData.DeserializeFromString(data);
                _profileSaveData.isFilled = true;
            }
            else
            {
                // The empty profile string makes PlayerProfile.LoadSave start from its configured
                // starting profile.
                _profileSaveData.playerProfile = "";
                _profileSaveData.playerPosition = new SerializableVector3(0f, 0f, 0f);
                _profileSaveData.isFilled = false;
            }
        }

        private void SetPlayerProfile()
        {
            // Needs both the profile and the character position; otherwise the previously cached
            // profile data stays.
            if (_playerProfile == null || _playerCharacterInfo?.CharacterInformation == null) return;

            var pjson = _playerProfile.SerializeJSON();
            var pposition = _playerCharacterInfo.CharacterInformation.position;

            _profileSaveData.playerProfile = pjson;
            _profileSaveData.playerPosition = new SerializableVector3(pposition);
            _profileSaveData.isFilled = true;

            SaveProfile();
        }

        private void SetMapData()
        {
            if (_mapSerialization == null) return;

            var mapName = _mapSerialization.MapName;
            var serializedMap = _mapSerialization.Serialize();

            // Adds only the current map under its name; entries already in mapData stay, and
            // SaveMap writes all of them into one file.
            _mapSaveData.mapData.Add(mapName, serializedMap);

            SaveMap();
        }

        private void SaveProfile()
        {
            string tag = "playerProfile" + FORMAT;
            string data = _profileSaveData.ToString();

            _saveHandler.SaveData(tag, data);
        }

        private void SaveMap()
        {
            string tag = "mapData" + FORMAT;
            string data = _mapSaveData.ToString();

            _saveHandler.SaveData(tag, data);
        }

        private void SaveFTUE()
        {
            if (_ftueSaveHandler != null)
            {
                string tag = "FTUE" + FORMAT;
                string data = _ftueSaveHandler.GetSaveData();

                _saveHandler.SaveData(tag, data);
            }
        }

        public static void ClearPlayerProfile()
        {
            // Uses the current static pepper, so the handler matches what LoadSaveData last set.
            FileSaveHandler fsh = new FileSaveHandler(Application.persistentDataPath, PEPPER);

            string tag = "playerProfile" + FORMAT;
            fsh.DeleteData(tag);
        }

        public static void ClearMapData()
        {
            FileSaveHandler fsh = new FileSaveHandler(Application.persistentDataPath, PEPPER);

            string tag = "mapData" + FORMAT;
            fsh.DeleteData(tag);
        }

        public static void ClearFTUEData()
        {
            FileSaveHandler fsh = new FileSaveHandler(Application.persistentDataPath, PEPPER);

            string tag = "FTUE" + FORMAT;
            fsh.DeleteData(tag);
        }
        #endregion
        #region Private Save Loop Methods
        // Coroutines cannot serve a void nor Task as a return, so Enumerator must be returned.
        IEnumerator SaveLoop()
        {
            // The flag is checked only after each wait, and the interval is read again on every
            // pass.
            while (_saveLoopActive)
            {
                yield return new WaitForSecondsRealtime(_saveLoopSeconds);
                // SaveToCloud itself returns early while saving is inactive.
                SaveToCloud();
            }
        }
        #endregion

        private bool ForceSave()
        {
            // Returns true even when skipped, so quitting proceeds.
            if (!_isSaveActive) return true;

            GatherSaveData();

            NetworkService ns = ServiceLocator.Active.Get<NetworkService>();
            if (ns.Enabled && !ns.IsPlayingOffline)
            {
                ns.NetworkCharacter.SaveCharacterData(_profileSaveData, _mapSaveData, true);
            }

            return true;
        }

        public void Destroy()
        {
            _isServiceDestroying = true;
            // Unsubscribes first so that a later quit does not run ForceSave on a destroyed
            // service; the call below still makes one final save.
            Application.wantsToQuit -= ForceSave;
            ForceSave();
        }
    }
}
