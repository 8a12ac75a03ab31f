/*
 * Pages through a fixed list of infographic panels, with one selection marker per page.
 * SetupPageSelection runs once, cloning the template into a marker for each content entry, then
 * shows the active page. SetActiveContent shows the panel, title and marker for one index and
 * updates the prev, next and close buttons. GoToNextPage and GoToPrevPage clamp the index to the
 * ends of the list. SetActiveContent indexes the marker list in step with the content array, so
 * setup must run before it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Moonfrost.UI.Screens.Infographic
{
    public class InfographicPageSelector : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _titleText;
        [SerializeField]
        private InfographicContent[] _contentCollection;
        [SerializeField]
        private Transform _pageSelectionContainer;
        [SerializeField]
        private InfographicPageSelection _pageSelectionTemplate;
        [SerializeField]
        private GameObject _prevPageButton;
        [SerializeField]
        private GameObject _nextPageButton;
        [SerializeField]
        private GameObject _closeButton;

        /// <summary>
        /// Makes setup run only once; later calls return early, so markers aren't cloned twice and
        /// the first call's close-button choice stands.
        /// </summary>
        private bool _initialized = false;
        private List<InfographicPageSelection> _pageSelections;
        /// <summary>
        /// Defaults to 0, so setup highlights the first page.
        /// </summary>
        private int _activeIndex;

        public void SetupPageSelection(bool showCloseButton = true)
        {
            if (_initialized)
            {
                return;
            }

            if (_pageSelections == null)
            {
                _pageSelections = new List<InfographicPageSelection>();
            }
            if (_closeButton != null)
            {
                _closeButton.SetActive(showCloseButton);
            }

            int count = _contentCollection.Length;
            // The template is turned on only while cloning so every clone starts active, then
            // hidden again so it doesn't show as an extra marker.
            _pageSelectionTemplate.gameObject.SetActive(true);
            for (int i = 0; i < count; i++)
            {
                InfographicPageSelection newPageSelection = Instantiate(_pageSelectionTemplate, _pageSelectionContainer);
                bool selected = i == _activeIndex;
                newPageSelection.SetSelected(selected);
                _pageSelections.Add(newPageSelection);
            }

            _pageSelectionTemplate.gameObject.SetActive(false);
            SetActiveContent(_activeIndex);
            _initialized = true;
        }

        public void GoToNextPage()
        {
            // Clamped at the last page: with 4 pages at index 3, min(4, 3) stays 3 and the last
            // page is shown again.
            int nextIndex = Mathf.Min(_activeIndex + 1, _contentCollection.Length - 1);
            SetActiveContent(nextIndex);
        }

        public void GoToPrevPage()
        {
            // Clamped at 0, so the first page stays shown.
            int nextIndex = Mathf.Max(_activeIndex - 1, 0);
            SetActiveContent(nextIndex);
        }

        public void SetActiveContent(int index)
        {
            if (_contentCollection == null)
            {
                return;
            }

            for (int i = 0; i < _contentCollection.Length; i++)
            {
                bool selected = i == index;
                InfographicContent content = _contentCollection[i];
                // Relies on SetupPageSelection having created one marker per content entry.
                InfographicPageSelection pageSelection = _pageSelections[i];

                if (selected && _titleText != null)
                {
                    _titleText.text = content.Title;
                }

                if (content.ContentPanel != null)
                {
                    content.ContentPanel.SetActive(selected);
                }

                pageSelection.SetSelected(selected);
            }

            if (_prevPageButton != null)
            {
                _prevPageButton.SetActive(index > 0);
            }

            if (_nextPageButton != null)
            {
                _nextPageButton.SetActive(index < (_contentCollection.Length - 1));
            }

            // The close button is only ever turned on here: reaching the last page (index 2 of 3)
            // reveals it even if setup hid it.
            if ((_closeButton != null) && (!_closeButton.activeSelf) && (index == (_contentCollection.Length - 1)))
            {
                _closeButton.SetActive(true);
            }

            _activeIndex = index;
        }

        [System.Serializable]
        private struct InfographicContent
        {
            public string Title;
            public GameObject ContentPanel;
        }
    }
}
