/*
 * Fills the info section of the recipe view: the name, the thumbnail of the first output, the
 * crafting duration, the description, and how many of the first output the inventory holds. Every
 * field is optional. Name and description labels are hidden, not blanked, when their localized
 * source is empty. ToDisplayFormat turns a duration in seconds into a compact string built from a
 * TimeSpan custom format.
 */
namespace Moonfrost.UI.Crafting.Components
{
    using System;
    using Moonfrost.Crafting.Data.Objects;
    using Moonfrost.UI.Utils;
    using Moonfrost.Items.Data;
    using UnityEngine;
    using UnityEngine.Serialization;
    using TMPro;
    using Cysharp.Threading.Tasks;
    using CALVAREN.PlayerData;
    using CALVAREN.Items.Data;
    using UnityEngine.Localization;

    public class UICraftingRecipeInfoPanel : MonoBehaviour
    {
        [FormerlySerializedAs("m_recipeName")]
        [SerializeField]
        private TextMeshProUGUI _recipeName;

        [FormerlySerializedAs("m_recipeImage")]
        [SerializeField]
        private UnityEngine.UI.Image _recipeImage;
        
        [FormerlySerializedAs("m_recipeCraftingTime")]
        [SerializeField] private TextMeshProUGUI _recipeCraftingTime;

        [FormerlySerializedAs("m_recipeDescription")]
        [SerializeField] 
        private TextMeshProUGUI _recipeDescription;

        [SerializeField]
        private TextMeshProUGUI _ownedItemText;



        [SerializeField] 
        private LocalizedString _instantLabel;
        /// <summary>
        /// Does nothing when definition is null. inputInventory must be non-null whenever the
        /// owned-count label is assigned and the recipe has outputs.
        /// </summary>
        public async UniTask Setup(CraftingRecipeDefinition definition, Inventory inputInventory, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
        {
            if (definition != null) 
            {
                if (_recipeName != null)
                {
                    bool isSet = !definition.RecipeName.IsEmpty;
                    _recipeName.gameObject.SetActive(isSet);
                    if (isSet)
                    {
                        _recipeName.text = definition.RecipeName.GetLocalizedString();
                    }
                }

                if (_recipeImage != null)
                {
                    bool isSet = definition.Outputs != null && definition.Outputs.Length > 0;
                    _recipeImage.gameObject.SetActive(isSet);
                    if (isSet)
                    {
                        // Only the first output represents the recipe, both in the image and in
                        // the owned count.
                        CraftingRecipeComponent firstOutput = definition.Outputs[0];
                        ClientItemAccessor itemAccessor = firstOutput.ItemAccessor;
                        _recipeImage.sprite = itemAccessor.Thumbnail;
                    }
                }

                if (_recipeCraftingTime != null)
                {
                    _recipeCraftingTime.text = ToDisplayFormat(definition.CraftingTime) ?? "";
                }

                if (_recipeDescription != null)
                {
                    bool isSet = !definition.Description.IsEmpty;
                    _recipeDescription.gameObject.SetActive(isSet);
                    if (isSet)
                    {
                        _recipeDescription.text = definition.Description.GetLocalizedString();
                    }
                }

                if (_ownedItemText != null)
                {
                    bool showOwned = definition.Outputs != null && definition.Outputs.Length > 0;
                    _ownedItemText.gameObject.SetActive(showOwned);
                    if (showOwned)
                    {
                        CraftingRecipeComponent firstOutput = definition.Outputs[0];
                        ClientItemAccessor itemAccessor = firstOutput.ItemAccessor;
                        int ownedCount = inputInventory.GetItemQuantityInInventory(itemAccessor.Id);
                        _ownedItemText.text = "Owned: " + NumberShortener.ShortenNumber(ownedCount);
                    }
                }
            }
        }

        /// <summary>
        /// Each component is added only when it is non-zero, and its padding follows the total
        /// seconds, not the component. For example, 3725 splits into hours 1, minutes 2 and seconds
        /// 5. That builds the template %h'h 'mm'm 'ss's', which gives "1h 02m 05s". Likewise 45
        /// gives "45s" and 5 gives "5s".
        /// </summary>
        private string ToDisplayFormat(int seconds)
        {
            // Zero seconds shows the localized instant label instead of a duration.
            if (seconds == 0)
                return _instantLabel.GetLocalizedString();
            
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            
            System.Text.StringBuilder template = new System.Text.StringBuilder();
            
            if (time.Days > 0)
                template.Append((seconds >= 86400) ? "d'd '" : null);
                            
            if (time.Hours > 0)
                template.Append(seconds >= 3600 ? seconds >= 36000 ? "hh'h '" : @"%h'h '" : null);
                            
                            
            if (time.Minutes > 0)
                template.Append(seconds >= 60 ? seconds >= 600 ? "mm'm '" : @"%m'm '" : null);
                
                
            if (time.Seconds > 0)
                template.Append(seconds < 10 ? @"%s's'" : @"ss's'");

            // Quoted text in the template is copied literally, so a value made only of hours or
            // minutes ends in a trailing space. For example, 3600 gives "1h ".
            return time.ToString(template.ToString());
        }
    }
}
