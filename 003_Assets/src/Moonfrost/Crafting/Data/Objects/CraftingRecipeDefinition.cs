/*
 * ScriptableObject describing one crafting recipe: ID, order, localized name and description,
 * input and output components, crafting time, selling flag and an optional variant parent and
 * sprite. Unfold loads the variant sprite from Addressables and resolves every component's item
 * accessor, after which Unfolded is true. The name and description fall back to the first output
 * item's definition, which needs that unfolding.
 */
using System;

using Cysharp.Threading.Tasks;

using MFAttributes;

using CALVAREN.Items.Data;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;

using Moonfrost.Data;
using Moonfrost.Items.Data;
using Moonfrost.Serialization.Helpers;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.Crafting.Data.Objects
{
	[Serializable]
	[StaticDataGroup("CraftingRecipe")]
	[JsonObject(MemberSerialization.OptIn)]
	public class CraftingRecipeDefinition : ScriptableObject, IIdentifiable<string>, IOrderable, ICopyable<CraftingRecipeDefinition>
	{
		#region Variables

		[FormerlySerializedAs("m_name")]
		[SerializeField][JsonProperty] private string             _id;
		[SerializeField]               private int                m_orderIndex;
		[FormerlySerializedAs("m_name")]
		[SerializeField] private LocalizedString _nameLocalisationKey;
		[SerializeField] private LocalizedString _descriptionLocalisationKey;
		[SerializeField][JsonProperty] private CraftingRecipeComponent[] m_inputs;
		[SerializeField][JsonProperty] private CraftingRecipeComponent[] m_outputs;
		[SerializeField][JsonProperty] private int                m_craftingTime;
		[SerializeField][StaticDataId(typeof(CraftingRecipeDefinition))] private string _variantParent;
		[SerializeField] private AssetReferenceT<Sprite> _variantSprite;
        /// <summary>
        /// Filled only by Unfold, so VariantSprite is null before it runs or when no sprite
        /// reference is set.
        /// </summary>
        private Sprite _variantSpriteAsset;
		[SerializeField] private bool _isSelling;

        /// <summary>
        /// Not serialized, so it is false until Unfold completes on this instance.
        /// </summary>
        private bool _unfolded;

		#endregion // Variables

		#region Properties

		public string Id => _id;

		public LocalizedString RecipeName {
			get {
                // Uses the explicit key when it is set and non-empty, or when there are no outputs
                // (then it may be null or empty); otherwise converts the first output item's
                // serialized name, which needs Unfold to have run. For example, an empty key with
                // outputs [plank, bark] shows the plank item's name.
                if ((_nameLocalisationKey != null && !_nameLocalisationKey.IsEmpty) || m_outputs.Length <= 0) {
                    return _nameLocalisationKey;
                }
                return LocalizedStringSerializer.Deserialize(m_outputs[0].ItemAccessor.Definition.Name);
			}
		}

		public LocalizedString Description {
			get {
                // Same fallback rule as RecipeName, using the first output item's description.
                if ((_descriptionLocalisationKey != null && !_descriptionLocalisationKey.IsEmpty) || m_outputs.Length <= 0) {
                    return _descriptionLocalisationKey;
                }
                return LocalizedStringSerializer.Deserialize(m_outputs[0].ItemAccessor.Definition.Description);
			}
		}

		public CraftingRecipeComponent[] Inputs => m_inputs;

		public CraftingRecipeComponent[] Outputs => m_outputs;

		public int CraftingTime => m_craftingTime;

		public int OrderIndex => m_orderIndex;

		public bool IsSellingRecipe => _isSelling;

		public bool Unfolded => _unfolded;
		public string VariantParent => _variantParent;

        public Sprite VariantSprite => _variantSpriteAsset;

		#endregion // Properties

		#region IOrderable

		public async UniTask Unfold(IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
		{
            // The sprite is loaded only for a valid runtime key with a non-empty GUID; otherwise
            // the cached sprite is left unchanged.
            if (_variantSprite != null && _variantSprite.RuntimeKeyIsValid() && !string.IsNullOrEmpty(_variantSprite.AssetGUID)) {
                _variantSpriteAsset = await Addressables.LoadAssetAsync<Sprite>(_variantSprite);
            }

            // Components are resolved one at a time, inputs first and then outputs; if any await
            // throws, _unfolded stays false.
            await UnfoldComponents(m_inputs, itemAccessorLoader);
			await UnfoldComponents(m_outputs, itemAccessorLoader);

			_unfolded = true;
		}

		private async UniTask UnfoldComponents(CraftingRecipeComponent[] components, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
		{
			// Null component arrays are skipped rather than treated as errors.
			if (components != null)
			{
				foreach (var component in components)
				{
					await component.Unfold(itemAccessorLoader);
				}
			}
		}

        #endregion // IOrderable


		#region ICopyable

		public void CopyFrom(CraftingRecipeDefinition craftingRecipe)
		{

        }

        #endregion // ICopyable
    }
}
