/*
 * Converts FTUEManager state to and from a JSON string with JsonUtility and leaves storage to the
 * SaveManager it is injected into.
 */
using System;
using Moonfrost.FTUE.Data;
using Moonfrost.SaveSystem;
using UnityEngine;

namespace Moonfrost.FTUE
{
	public class FTUESaveHandler
	{
		public const string kSaveFileName = "FTUE.moonsave";

		private FTUEManager _ftueManager;

		public FTUESaveHandler(FTUEManager ftueManager)
		{
			_ftueManager = ftueManager;
		}

		public string GetSaveData()
		{
			FTUEData ftueData = new FTUEData()
				{
					InfographicSeen = _ftueManager.InfographicSeen,
					ItemSaveData = _ftueManager.FTUEItemManager.GetSaveData(),
				};

			return JsonUtility.ToJson(ftueData);
		}

		/// <summary>
		/// A null parse result leaves the current state untouched. Any exception from parsing or
		/// loading is logged rather than propagated.
		/// </summary>
		public void LoadSaveData(string saveData)
		{
			try
			{
				FTUEData data = JsonUtility.FromJson<FTUEData>(saveData);
				if (data != null)
				{
					_ftueManager.LoadData(data);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
