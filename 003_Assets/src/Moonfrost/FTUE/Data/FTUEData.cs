/*
 * Root record that FTUESaveHandler writes to and reads from JSON, so each field name is a JSON
 * key.
 */
using System;
using UnityEngine;

namespace Moonfrost.FTUE.Data
{
	[Serializable]
	public class FTUEData
	{
		public FTUEItemSaveData ItemSaveData;
		public bool InfographicSeen;
	}
}
