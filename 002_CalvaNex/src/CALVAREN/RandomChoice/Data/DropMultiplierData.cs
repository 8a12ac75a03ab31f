/*
 * Quantity multiplier entry for random choices. Only its drop multiplier is serialized; the weight
 * multiplier and extra-yield chance stay at neutral values of 1 and 100. The processor keeps these
 * entries in a separate list and sums their offsets from 1 when scaling drop quantities.
 */
using System;
using CALVAREN.RandomChoice.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.RandomChoice.Data
{
	[Serializable, JsonObject(MemberSerialization.OptIn)]
	public class YieldQuantityMultiplierData : IExtraYieldData
	{
		[SerializeField, JsonProperty, Tooltip("Multiplier to apply on any quantity resulting from a random selection")] 
		private float _dropMultiplier = 1;
		private float _weightMultiplier = 1;
		private float _extraYieldChance = 100;

		public YieldQuantityMultiplierData()
		{
		}

		[JsonConstructor]
		public YieldQuantityMultiplierData(float _dropMultiplier)
		{
			this._dropMultiplier = _dropMultiplier;
		}
		
		/// <inheritdoc/>
		public string Object
		{
			get { return string.Empty; }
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
			// Drop multipliers add as offsets from 1, so 1.5 and 1.2 combine to 1.7, not 1.8.
			_weightMultiplier *= yieldData.WeightMultiplier;
			_extraYieldChance *= yieldData.ExtraYieldChance / 100f;
			_dropMultiplier += yieldData.DropMultiplier - 1;
		}
		
		/// <inheritdoc/>
		public IExtraYieldData Clone()
		{
			return new YieldQuantityMultiplierData(_dropMultiplier);
		}
	}
}
