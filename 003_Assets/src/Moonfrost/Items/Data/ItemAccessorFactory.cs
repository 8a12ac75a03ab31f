/*
 * Builds a client item accessor for an item id. It looks up the definition in storage, then
 * resolves the keys the definition holds: object type tag, other tags, thumbnail sprite and
 * rarity. Each lookup is awaited in turn, and the definition's additional data is unfolded before
 * the accessor is returned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

using Cysharp.Threading.Tasks;

using CALVAREN.Items.Data;
using Moonfrost.Data.DataLoading;
using Moonfrost.Tags;
using Moonfrost.Tags.Data;

namespace Moonfrost.Items.Data
{
	public class ItemAccessorFactory
	{
		private ItemDataStorage _itemDataStorage;
		private ITagDataLoader _tagDataLoader;
		private IRarityDataLoader _rarityDataLoader;
		
		public ItemAccessorFactory(ItemDataStorage storage, ITagDataLoader tagDataLoader, IRarityDataLoader rarityDataLoader)
		{
			this._itemDataStorage = storage;
			this._tagDataLoader = tagDataLoader;
			this._rarityDataLoader = rarityDataLoader;
		}
		
		public async UniTask<ClientItemAccessor> GetItemAccessor(string itemId)
		{
			// Blank ids and ids not found in storage both give null, not an error.
			if (string.IsNullOrWhiteSpace(itemId))
				return null;
			
			var itemDefinition = _itemDataStorage.GetItem(itemId);
						
			if (itemDefinition == null)
				return null;

			ObjectTypeTag objectTypeTag = null;
			if (!string.IsNullOrWhiteSpace(itemDefinition.ObjectTypeTag))
			{
				// If the loaded tag is not an ObjectTypeTag, the as cast leaves this null.
				objectTypeTag = await _tagDataLoader.GetAsync(itemDefinition.ObjectTypeTag) as ObjectTypeTag;
			}

			List<Tag> tags = new List<Tag>();
			// Tags are loaded one at a time in definition order, and blank entries are skipped.
			foreach (var tag in itemDefinition.AllTags)
			{
				if (string.IsNullOrWhiteSpace(tag))
				{
					continue;
				}
				
				tags.Add(await _tagDataLoader.GetAsync(tag));
			}

			Sprite thumbnail = null;
			if (!string.IsNullOrWhiteSpace(itemDefinition.Thumbnail))
			{
				// A bad thumbnail key is logged with the item's prefab name and leaves the
				// thumbnail null, so the item still loads.
				try
				{
					thumbnail = await Addressables.LoadAssetAsync<Sprite>(itemDefinition.Thumbnail);
				}
				catch (System.Exception e)
				{
					Debug.LogError($"Invalid thumbnail key: {itemDefinition.Thumbnail} for item {itemDefinition.PrefabName}");
					Debug.LogException(e);
				}
			}

			RarityDefinition rarity = null;
			// Unlike the other keys, only null or empty is skipped here, so a whitespace-only
			// rarity is still looked up.
			if (!string.IsNullOrEmpty(itemDefinition.Rarity))
			{
				rarity = await _rarityDataLoader.GetAsync(itemDefinition.Rarity);
			}
			
			var itemAccessor = new ClientItemAccessor(itemDefinition, objectTypeTag, tags.ToArray(), thumbnail, rarity);

			// The accessor already exists here, but it is returned only after the additional data
			// has been unfolded.
			await itemDefinition.AdditionalData.Unfold();

			return itemAccessor;
		}
	}}
