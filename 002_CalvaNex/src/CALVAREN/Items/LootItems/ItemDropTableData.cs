/*
 * Item drop table: an array of weighted item options, with a Clone that returns this concrete
 * type.
 */
using System;
using CALVAREN.RandomChoice.Data;
using Newtonsoft.Json;

namespace CALVAREN.Items.LootItems
{
	[Serializable]
	public class ItemDropTableData : RandomChoiceCollection<ItemWeightedCollectionOption, DropItemElement>
	{
		public ItemDropTableData()
		{
		}

		[JsonConstructor]
		public ItemDropTableData(ItemWeightedCollectionOption[] _choiceTable) : base(_choiceTable)
		{
		}
		
		public ItemDropTableData Clone()
		{
			var clone = new ItemDropTableData();
			// A null table stays null on the clone. Otherwise each option is cloned, and that
			// clone in turn clones its elements, so the copy shares no entries.
			if (_choiceTable != null)
			{
				clone._choiceTable = new ItemWeightedCollectionOption[_choiceTable.Length];
				for (int i = 0; i < _choiceTable.Length; i++)
				{
					clone._choiceTable[i] = _choiceTable[i].Clone();
				}
			}

			return clone;
		}
	}
}
