/*
 * Defines the item drop data used by the weighted random choice system. DropItemElement is a
 * serialized item id and quantity entry inside a weighted option. ItemWeightedCollectionOption
 * groups such entries under one weight. DropItemResult is what a selection produces: the drawn
 * quantity plus any extra-yield quantity. Elements and results compare by value and each has a
 * Clone method, so tables can be copied without sharing entries.
 */
using System;
using System.Collections.Generic;
using CALVAREN.RandomChoice;
using CALVAREN.RandomChoice.Data;
using CALVAREN.Serialisation;
using MFAttributes;
using UnityEngine;
using Newtonsoft.Json;

namespace CALVAREN.Items.LootItems
{
	/// <summary>
	/// With OptIn serialization, Json.NET writes only the members marked JsonProperty, which here
	/// are the two fields.
	/// </summary>
	[Serializable, JsonObject(MemberSerialization.OptIn)]
	public class DropItemElement : IWeightedOptionElement<DropItemElement>
	{
		[SerializeField, ItemDefinitionID, JsonProperty] public string _itemId;
		[SerializeField, JsonProperty] private int _quantity;

		public DropItemElement()
		{
		}

		/// <summary>
		/// The parameter names match the field names, so Json.NET can bind the serialized _itemId
		/// and _quantity values to this constructor.
		/// </summary>
		[JsonConstructor]
		public DropItemElement(string _itemId, int _quantity)
		{
			this._itemId = _itemId;
			this._quantity = _quantity;
		}

		public string Object
		{
			get { return _itemId; }
		}

		public int Quantity
		{
			get { return _quantity; }
			set { _quantity = value; }
		}
		
		/// <summary>
		/// Equality is by value on id and quantity, so two entries for the same item with different
		/// quantities are not equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is not DropItemElement)
			{
				return false;
			}

			var that = (DropItemElement) obj;
			return _itemId == that._itemId && _quantity == that._quantity;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(_itemId.GetHashCode(), _quantity.GetHashCode());
		}

		public DropItemElement Clone()
		{
			return new DropItemElement(_itemId, _quantity);
		}
	}

	/// <summary>
	/// This type is not serializable; results are built at draw time. ExtraYieldQuantity is kept as
	/// a count separate from Quantity.
	/// </summary>
	public class DropItemResult : IRandomChoiceResultElement
	{
		private string _itemId;
		private int _quantity;
		private int _extraYieldQuantity;

		public DropItemResult()
		{
		}

		public DropItemResult(string itemID, int quantity, int extraYieldQuantity)
		{
			_itemId = itemID;
			_quantity = quantity;
			_extraYieldQuantity = extraYieldQuantity;
		}

		public string Object
		{
			get { return _itemId; }
		}

		public int Quantity
		{
			get { return _quantity; }
			set { _quantity = value; }
		}

		public int ExtraYieldQuantity
		{
			get { return _extraYieldQuantity; }
			set { _extraYieldQuantity = value; }
		}
		
		public override bool Equals(object obj)
		{
			if (obj is not DropItemResult)
			{
				return false;
			}

			var that = (DropItemResult) obj;
			return _itemId == that._itemId && _quantity == that._quantity && _extraYieldQuantity == that._extraYieldQuantity;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(_itemId.GetHashCode(), _quantity.GetHashCode(), _extraYieldQuantity.GetHashCode());
		}

		public DropItemResult Clone()
		{
			return new DropItemResult(_itemId, _quantity, _extraYieldQuantity);
		}
	}
	
	[Serializable]
	public class ItemWeightedCollectionOption : WeightedCollectionOption<ItemWeightedCollectionOption, DropItemElement>
	{
		public ItemWeightedCollectionOption()
		{
		}

		public ItemWeightedCollectionOption(int weight, List<DropItemElement> elements) : base(weight, elements)
		{
		}
	}
}
