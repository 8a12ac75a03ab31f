/*
 * One recipe ingredient or product: a serialized item definition ID and quantity, resolved by
 * Unfold into a ClientItemAccessor that stays null until that call completes.
 */
using Cysharp.Threading.Tasks;

using MFAttributes;

using CALVAREN.Items.Data;

using Moonfrost.Items.Data;

using Newtonsoft.Json;

using UnityEngine;

namespace Moonfrost.Crafting.Data.Objects
{
	[System.Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class CraftingRecipeComponent
	{
		#region Variables

		[SerializeField][ItemDefinitionID][JsonProperty] private string _itemId;
		[SerializeField][JsonProperty]   private int    _quantity;

		#endregion // Variables

		#region Properties

		public int Quantity => _quantity;

		public ClientItemAccessor ItemAccessor => _itemAccessor;

		/// <summary>
		/// Not serialized, so it has to be rebuilt by Unfold after each load.
		/// </summary>
		private ClientItemAccessor _itemAccessor;

		#endregion // Properties

		public async UniTask Unfold(IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
		{
			_itemAccessor = await itemAccessorLoader.GetItemAccessor(_itemId);
		}
	}
}
