/*
 * Displays one recipe input row. It shows the item's name and thumbnail from its
 * ClientItemAccessor, plus a quantity label that compares what the inventory holds with what the
 * recipe needs. Setup fills nothing when the component or its accessor is null, and each label or
 * image is skipped when it is unassigned.
 */
namespace Moonfrost.UI.Crafting.Components
{
    using Moonfrost.Crafting.Data.Objects;
    using Moonfrost.UI.Utils;
    using Moonfrost.Items.Data;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using UnityEngine.Localization;
    using CALVAREN.PlayerData;
    using CALVAREN.Items.Data;
    
    public class UICraftingRecipeInput : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_itemNameLabel;
        [SerializeField]
        private Image m_itemThumbnailImage;
        [SerializeField]
        private Color m_itemQuantitySufficientColor = Color.white;
        [SerializeField]
        private Color m_itemQuantityInsufficientColor = Color.red;
        [SerializeField]
        private LocalizedString m_freeRequirementKey;
        [SerializeField]
        private TextMeshProUGUI m_itemQuantityLabel;

        /// <summary>
        /// inputInventory is only read when the quantity label is assigned and the required
        /// quantity is above zero, so it may be null otherwise.
        /// </summary>
        public void Setup(CraftingRecipeComponent craftingRecipeComponent, Inventory inputInventory, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
        {
            if (craftingRecipeComponent != null)
            {
                ClientItemAccessor itemAccessor = craftingRecipeComponent.ItemAccessor;
                if (itemAccessor != null)
                {
                    SetupName(itemAccessor);
                    SetupThumbnail(itemAccessor);
                    SetupQuantity(craftingRecipeComponent, inputInventory);
                }
            }
        }

                        
        private void SetupName(ClientItemAccessor itemDefinition)
        {
            if (m_itemNameLabel != null && itemDefinition != null)
            {
                m_itemNameLabel.text = itemDefinition.Name;
            }
        }

        private void SetupThumbnail(ClientItemAccessor itemDefinition)
        {
            if (m_itemThumbnailImage != null && itemDefinition != null)
            {
                m_itemThumbnailImage.sprite = itemDefinition.Thumbnail;
            }
        }

        private void SetupQuantity(CraftingRecipeComponent craftingRecipeComponent, Inventory inputInventory)
        {
            if (m_itemQuantityLabel != null)
            {
                int recipeItemQuantity = craftingRecipeComponent.Quantity;

                string quantityText;
                Color quantityTextColor;
                // A zero or negative requirement counts as free. It shows the localized free text
                // in the sufficient colour and never touches the inventory.
                if (recipeItemQuantity <= 0)
                {
                    quantityTextColor = m_itemQuantitySufficientColor;
                    quantityText = m_freeRequirementKey.GetLocalizedString();
                }
                else
                {
                    int itemQuantityInInventory = inputInventory.GetItemQuantityInInventory(craftingRecipeComponent.ItemAccessor.Id);

                    var shortItemInventoryQuantity = NumberShortener.ShortenNumber(itemQuantityInInventory);
                    var shortItemRecipeQuantity = NumberShortener.ShortenNumber(recipeItemQuantity);
                    // Both numbers go through NumberShortener and are then joined as owned/needed.
                    quantityText = $"{shortItemInventoryQuantity}/{shortItemRecipeQuantity}";
                    // The colour compares the raw counts, not the shortened text. Owning 3 of 5
                    // needed uses the insufficient colour, which is red by default. Owning 5 or
                    // more uses the sufficient colour, which is white by default.
                    quantityTextColor = itemQuantityInInventory >= recipeItemQuantity ? m_itemQuantitySufficientColor : m_itemQuantityInsufficientColor;
                }

                m_itemQuantityLabel.text = quantityText;
                m_itemQuantityLabel.color = quantityTextColor;
            }
        }
    }

}
