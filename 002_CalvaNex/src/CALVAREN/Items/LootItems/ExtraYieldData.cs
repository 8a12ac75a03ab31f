/*
 * Holds per-item extra-yield settings and a serializable collection of them. Each entry has a
 * weight multiplier, applied to drop options that contain the item, and a percentage chance of
 * bonus copies of it. Entries for the same item are merged through Add, which combines their
 * values.
 */
using System;
using CALVAREN.RandomChoice.Data;
using Newtonsoft.Json;
using MFAttributes;
using UnityEngine;

namespace CALVAREN.Items.LootItems
{
	[Serializable, JsonObject(MemberSerialization.OptIn)]
	public class ItemExtraYieldData : IExtraYieldData
	{
		[SerializeField, JsonProperty, ItemDefinitionID] 
		private string _item = default;
		[SerializeField, JsonProperty, Tooltip("Multiplies weight values on drops that contain this item")] 
		private float _weightMultiplier = 1;
		[SerializeField, JsonProperty, Tooltip("Chance to get an extra yield of this item. Expressed in percentage, 100 = 100% chance.")] 
		private float _extraYieldChance = 100;
		/// <summary>
		/// This field has no serialization attributes, so it always starts at 1 and changes only
		/// through Add.
		/// </summary>
		private float _dropMultiplier = 1;

		public ItemExtraYieldData()
		{
		}

		[JsonConstructor]
		public ItemExtraYieldData(string _item, float _weightMultiplier, float _extraYieldChance)
		{
			this._item = _item;
			this._weightMultiplier = _weightMultiplier;
			this._extraYieldChance = _extraYieldChance;
		}
		
		/// <inheritdoc/>
		public string Object
		{
			get { return _item; }
		}

		/// <inheritdoc/>
		public float WeightMultiplier
		{
			get { return _weightMultiplier; }
		}

		/// <inheritdoc/>
		public float ExtraYieldChance
		{
			get { return _extraYieldChance; }
		}

		public float DropMultiplier => _dropMultiplier;

		/// <inheritdoc/>
		public void Add(IExtraYieldData yieldData)
		{
			// Example of merging one entry into another: weight multipliers 1.5 and 2 give 3,
			// chances 150 and 50 give 150 × 0.5 = 75, and drop multipliers 1.2 and 1.5 give 1.2 +
			// 0.5 = 1.7.
			_weightMultiplier *= yieldData.WeightMultiplier;
			_extraYieldChance *= yieldData.ExtraYieldChance / 100f;
			_dropMultiplier += yieldData.DropMultiplier - 1;
		}
		
		/// <inheritdoc/>
		public IExtraYieldData Clone()
		{
			return new ItemExtraYieldData(_item, _weightMultiplier, _extraYieldChance);
		}
	}
	
	[Serializable]
	public class ItemExtraYieldDataCollection : ExtraYieldDataCollection<ItemExtraYieldData>
	{
		public ItemExtraYieldDataCollection()
		{
		}

		[JsonConstructor]
		public ItemExtraYieldDataCollection(ItemExtraYieldData[] _extraYieldDataArray) : base(_extraYieldDataArray)
		{
		}
	}
}
