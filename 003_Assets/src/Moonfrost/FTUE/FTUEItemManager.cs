/*
 * Tracks which item definition ids have been seen and which have been used, as two in-memory sets
 * that convert to and from FTUEItemSaveData for saving. Setting a flag to true adds the id and
 * setting it to false removes it. Adding an existing id or removing an absent one changes nothing.
 */
using System.Collections.Generic;
using Moonfrost.FTUE.Data;

namespace Moonfrost.FTUE
{
	public class FTUEItemManager
	{
		public bool HasUsedItem(string itemDefinitionId)
		{
			return _itemsUsedCollection.Contains(itemDefinitionId);
		}

		public void SetItemUsed(string itemDefinitionId, bool used)
		{
			if (used)
			{
				_itemsUsedCollection.Add(itemDefinitionId);
			}
			else
			{
				_itemsUsedCollection.Remove(itemDefinitionId);
			}
		}

		public bool HasSeenItem(string itemDefinitionId)
		{
			return _itemsSeenCollection.Contains(itemDefinitionId);
		}

		public void SetItemSeen(string itemDefinitionId, bool seen)
		{
			if (seen)
			{
				_itemsSeenCollection.Add(itemDefinitionId);
			}
			else
			{
				_itemsSeenCollection.Remove(itemDefinitionId);
			}
		}

		public FTUEItemSaveData GetSaveData()
		{
			// The arrays follow HashSet enumeration order, which is unspecified, so the saved
			// order may differ from the order in which ids were added.
			string[] usedItems = new string[_itemsUsedCollection.Count];
			var i = 0;
			foreach (var item in _itemsUsedCollection)
			{
				usedItems[i++] = item;
			}

			string[] seenItems = new string[_itemsSeenCollection.Count];
			i = 0;
			foreach (var item in _itemsSeenCollection)
			{
				seenItems[i++] = item;
			}

			return new FTUEItemSaveData
			{
				ItemsUsed = usedItems,
				ItemsSeen = seenItems
			};
		}

		/// <summary>
		/// Replaces the state rather than merging it: both sets are cleared first and duplicate ids
		/// in the arrays collapse to one. Both arrays are iterated directly, so each must be
		/// non-null.
		/// </summary>
		public void LoadData(FTUEItemSaveData ftueDataItemSaveData)
		{
			_itemsUsedCollection.Clear();
			_itemsSeenCollection.Clear();

			foreach (var item in ftueDataItemSaveData.ItemsUsed)
			{
				_itemsUsedCollection.Add(item);
			}

			foreach (var item in ftueDataItemSaveData.ItemsSeen)
			{
				_itemsSeenCollection.Add(item);
			}
		}

		private HashSet<string> _itemsSeenCollection = new HashSet<string>();

		private HashSet<string> _itemsUsedCollection = new HashSet<string>();
	}
}
