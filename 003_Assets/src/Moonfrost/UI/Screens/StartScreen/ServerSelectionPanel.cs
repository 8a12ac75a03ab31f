/*
 * Fetches the list of server environments, draws one selectable row per entry in a popup, and
 * restores the last choice from PlayerPrefs. Choosing an entry, by click or on load, shows its
 * name, enables the enter button and saves the index. It also hands that config to the network
 * service and activates it. Initialization must run before the popup is opened, since
 * OnServerSelectionClick reads the parsed list.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;
using Moonfrost.Network;
using Moonfrost.Services;
using Moonfrost.Network.DataStructures;

namespace Moonfrost.UI.Screens.StartScreen
{
    public class ServerSelectionPanel : MonoBehaviour
    {
        public UnityEngine.UI.Button EnterButton => _enterButton;

        /// <summary>
        /// The PlayerPrefs key that holds the index of the last chosen environment.
        /// </summary>
        public const string SELECTED_INDEX_KEY = "SELECTED_ENVIRONMENT";

        [SerializeField] private TMP_Text _environmentText;
        [SerializeField] private Button _enterButton;
        [SerializeField] private GameObject _selectionPopup;
        [SerializeField] private RectTransform _selectionContainer;
        [SerializeField] private GameObject _serverEntry;
        [SerializeField] private LoadingIcon _loadingIcon;
        [SerializeField] private Button _signOutButton;

        private const int ENTRY_SIZE = 200;
        private const int ENTRY_PADDING = 20;

        private MainConfigList _configList;
        private int _configSelected = 0;

        /// <summary>
        /// Rows currently in the popup, kept in the same order as the config list so that a row's
        /// index matches the config it shows.
        /// </summary>
        private List<ServerSelectEntry> _entryList = new List<ServerSelectEntry>();

        private const string WORLD_KEY = "World : ";

        /// <summary>
        /// Does nothing while the list is empty. The sign-out button is hidden while the popup is
        /// open and restored by ClosePopup.
        /// </summary>
        public void OnServerSelectionClick()
        {
            if(_configList.list.Length == 0)
            {
                return;
            }
            _selectionPopup.SetActive(true);
            _signOutButton.gameObject.SetActive(false);
        }

        public void ClosePopup()
        {
            _selectionPopup.SetActive(false);
            _signOutButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// The enter button stays disabled until a config is selected. The method is async void, so
        /// the caller does not wait for the configs to load.
        /// </summary>
        public async void Initialization()
        {
            _enterButton.interactable = false;
            _environmentText.text = "%_Loading_%";

            var networkService = ServiceLocator.Active.Get<NetworkService>();

            var values = await networkService.NetworkAccount.LoadMainConfigs();
            ProcessAndSetConfig(values);

            _loadingIcon.StopLoading();
        }

        /// <summary>
        /// Also reached from rows through ServerSelectEntry.OnClick, and id must be a valid index
        /// into the list. Each call starts a new network activation without waiting for it.
        /// </summary>
        public void SelectConfig(int id)
        {
            _environmentText.text = WORLD_KEY + _configList.list[id].environment;
            _enterButton.interactable = true;

            for (int i = 0; i < _entryList.Count; i++)
            {
                _entryList[i].SetSelected(i == id);
            }
            _configSelected = id;
            SaveSelectedId();

            var networkService = ServiceLocator.Active.Get<NetworkService>();

            networkService.MainConfigMediator.MainConfigData = _configList.list[id];
            networkService.Activate().Forget();
        }

        /// <summary>
        /// An empty list leaves the enter button disabled and keeps any existing rows.
        /// </summary>
        private void ProcessAndSetConfig(string json)
        {
           _configList = JsonUtility.FromJson<MainConfigList>(json);

            if (_configList.list.Length == 0)
            {
                _environmentText.text = "Not Available";
                _enterButton.interactable = false;
                return;
            }

            ClearOldEntries();

            DrawPopupUI();

            LoadId();
            SelectConfig(_configSelected);
        }

        private void ClearOldEntries()
        {
            if (_entryList.Count == 0)
            {
                return;
            }

            foreach (var entry in _entryList)
            {
                Destroy(entry.gameObject);
            }
            _entryList.Clear();
        }

        /// <summary>
        /// Stacks rows top-down 220 units apart, which is the 200 size plus 20 padding. With 3
        /// configs the container is 660 high and the rows sit at y 0, -220 and -440.
        /// </summary>
        private void DrawPopupUI()
        {
            int contentHeight = _configList.list.Length * (ENTRY_SIZE + ENTRY_PADDING); ;
            _selectionContainer.sizeDelta = new Vector2(_selectionContainer.sizeDelta.x, contentHeight);

            for (int i = 0; i < _configList.list.Length; i++)
            {
                var entry = Instantiate(_serverEntry);
                var entryRect = entry.GetComponent<RectTransform>();
                entryRect.SetParent(_selectionContainer);
                entryRect.anchoredPosition = new Vector2(0, -i * (ENTRY_SIZE + ENTRY_PADDING));
                // Aligns the row's right edge with its right anchor and resets the scale to 1
                // after re-parenting.
                entryRect.offsetMax = new Vector2(0, entryRect.offsetMax.y);
                entryRect.localScale = new Vector3(1, 1, 1);

                var entryScript = entry.GetComponent<ServerSelectEntry>();
                entryScript.SetContext(this, i);
                entryScript.SetName(_configList.list[i].environment);
                _entryList.Add(entryScript);
            }
        }

        private void SaveSelectedId()
        {
            PlayerPrefs.SetInt(SELECTED_INDEX_KEY, _configSelected);
        }

        /// <summary>
        /// A missing key reads as 0 from GetInt. A saved index at or beyond the list length falls
        /// back to 0; for example, 4 with 3 configs becomes 0.
        /// </summary>
        private void LoadId()
        {
            if(!PlayerPrefs.HasKey(SELECTED_INDEX_KEY))
            {
                _configSelected = 0;
            }
            var selected = PlayerPrefs.GetInt(SELECTED_INDEX_KEY);

            if (selected >= _configList.list.Length)
            {
                _configSelected = 0;
                return;
            }

            _configSelected = selected;
        }
    }
}
