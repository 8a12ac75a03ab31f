/*
 * Builds the list of recipe input rows by cloning a template into a container through a Unity
 * ObjectPool. Each Setup first releases every row from the previous call back to the pool. It then
 * takes one row per component, so rows are reused between recipes instead of being recreated.
 */
namespace Moonfrost.UI.Crafting.Components
{
    using Moonfrost.Crafting.Data.Objects;
    using Moonfrost.Items.Data;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Pool;
    using CALVAREN.PlayerData;
    using CALVAREN.Items.Data;
    
    public class UICraftingRecipeInputList : MonoBehaviour
    { 
        [SerializeField]
        private UICraftingRecipeInput m_inputTemplate = null;
        [SerializeField]
        private RectTransform m_container = null;

        private IObjectPool<UICraftingRecipeInput> m_craftingRecipeInputPool;

        private List<UICraftingRecipeInput> m_instancedInputs = new();

        private bool m_initialised = false;
        
        /// <summary>
        /// Hides the template so it never shows itself. Its clones therefore start inactive until
        /// the pool's get callback activates them.
        /// </summary>
        private void Awake()
        {
            if (m_inputTemplate != null)
            {
                m_inputTemplate.gameObject.SetActive(false);
            }
        }

        public void Setup(CraftingRecipeComponent[] craftingRecipeComponentArray, Inventory inputInventory, 
            IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
        {
            // The pool is created on the first Setup and reused on every call after that.
            CheckPoolInitialized();
            ClearInputs();

            if (craftingRecipeComponentArray != null)
            {
                for (int i = 0; i < craftingRecipeComponentArray.Length; i++)
                {
                    CraftingRecipeComponent craftingRecipeComponent = craftingRecipeComponentArray[i];
                    UICraftingRecipeInput craftingRecipeInput = m_craftingRecipeInputPool.Get();
                    // Setting the sibling index to i keeps the row order equal to the array order,
                    // even when pooled rows come back in a different order.
                    craftingRecipeInput.transform.SetSiblingIndex(i);
                    craftingRecipeInput.Setup(craftingRecipeComponent, inputInventory, itemAccessorLoader);
                    m_instancedInputs.Add(craftingRecipeInput);
                }
            }
        }

        private void CheckPoolInitialized()
        {
            if (!m_initialised)
            {
                // Collection check is on, so releasing the same row twice throws. The initial
                // capacity is 5, and at most 10000 inactive rows are kept; any further released
                // rows are destroyed through OnDestroyPoolObject.
                m_craftingRecipeInputPool = new ObjectPool<UICraftingRecipeInput>(
                    CreateUICraftingRecipeInput, OnTakeFromPool, 
                    OnReturnToPool, OnDestroyPoolObject, true, 5, 10000);

                m_initialised = true;
            }
        }

        private void ClearInputs()
        {
            foreach (UICraftingRecipeInput craftingRecipeInput in m_instancedInputs)
            {
                m_craftingRecipeInputPool.Release(craftingRecipeInput);
            }
            // Clearing the list after releasing stops the next Setup from releasing the same rows
            // again.
            m_instancedInputs.Clear();
        }
        
        private UICraftingRecipeInput CreateUICraftingRecipeInput()
        {
            return Instantiate(m_inputTemplate, m_container);
        }

        private void OnTakeFromPool(UICraftingRecipeInput input)
        {
            input.gameObject.SetActive(true);
        }

        private void OnReturnToPool(UICraftingRecipeInput input)
        {
            input.gameObject.SetActive(false);
        }

        private void OnDestroyPoolObject(UICraftingRecipeInput input)
        {
            Destroy(input.gameObject);
        }
    }
}
