/*
 * Shows an item's rarity as a row of star copies cloned from a template into a container; stars
 * are only created when more are needed and otherwise reused by toggling which ones are active.
 */
using System.Collections.Generic;

using Moonfrost.Items.Data;

using UnityEngine;

namespace Moonfrost.UI.Components
{
    public class UIItemRarityView : MonoBehaviour
    {
        [SerializeField] private RectTransform _starContainer;
        [SerializeField] private RectTransform _starInstance;
        
        private List<RectTransform> _stars = new List<RectTransform>();
        
        private void Start()
        {
            // Hides the template itself so it does not count as a visible star.
            _starInstance.gameObject.SetActive(false);
        }

        public void RefreshView(RarityDefinition rarityDefinition)
        {
            int starCount = rarityDefinition.RarityStarCount;
            
            //No need to destroy objects if we already have enough spawned stars
            if (_stars.Count < starCount)
            {
                // Grows the list up to the star count: with 2 stars spawned and a count of 5,
                // indices 2 to 4 are cloned.
                for (int i = _stars.Count; i < starCount; i++)
                {
                    RectTransform newStar = Instantiate(_starInstance, _starContainer);
                    _stars.Add(newStar);
                }
            }
            
            //Enable stars for this rarity amount, disable the rest
            for(int i = 0; i < _stars.Count; i++)
            {
                RectTransform star = _stars[i];
                bool shouldEnable = i < starCount;
                star.gameObject.SetActive(shouldEnable);
            }
        }

        public void ClearRarityView()
        {
            foreach (RectTransform star in _stars)
            {
                star.gameObject.SetActive(false);
            }
            
            // The deactivated stars are dropped from the list, so a later RefreshView clones new
            // ones.
            _stars.Clear();
        }
    }
}
