/*
 * Game service that owns first-time-experience state: the infographic flag, an FTUEItemManager and
 * the FTUEConfig asset. Initialize creates the item manager first and then registers an
 * FTUESaveHandler with the SaveManager. That handler reads state from this service and loads saved
 * data back into it.
 */
using System;
using CALVAREN;
using Moonfrost.Data.DataLoading;
using Moonfrost.FTUE.Data;
using Moonfrost.Services;
using Moonfrost.SaveSystem;
using UnityEngine;

namespace Moonfrost.FTUE
{
	public class FTUEManager : IGameService
	{
		public string Name
		{
			get { return "FTUE"; }
		}

		public FTUEItemManager FTUEItemManager
		{
			get { return _ftueItemManager; }
		}

		public FTUEConfig FTUEConfig
		{
			get { return _ftueConfig; }
		}

		public bool InfographicSeen
		{
			get { return _infographicSeen; }
		}


		private const string kFTUEConfigPath = "Moonfrost/Config/FTUEConfig";

		private FTUEItemManager _ftueItemManager;

		private FTUEConfig _ftueConfig;

		private bool _infographicSeen;

		public void Initialize(Action<bool> callback)
		{
			// Created before the save handler is registered, so LoadData never reaches a null item
			// manager.
			_ftueItemManager = new FTUEItemManager();

			SimpleConfigSODataLoader<FTUEConfig> configLoader =
				new SimpleConfigSODataLoader<FTUEConfig>();
			_ftueConfig = configLoader.Get(kFTUEConfigPath);

			SaveManager saveManager = ServiceLocator.Active.Get<SaveManager>();

			FTUESaveHandler saveHanderl = new FTUESaveHandler(this);
			saveManager.InjectFTUESaveHandler(saveHanderl);

			// Reports success unconditionally once setup completes.
			callback?.Invoke(true);
		}

		public void Destroy()
		{
		}

		public void LoadData(FTUEData ftueData)
		{
			_infographicSeen = ftueData.InfographicSeen;
			_ftueItemManager.LoadData(ftueData.ItemSaveData);
		}

		/// <summary>
		/// Changes only the in-memory value, which is persisted when the save handler next builds
		/// its JSON.
		/// </summary>
		public void SetInfographicSeen(bool seen)
		{
			_infographicSeen = seen;
		}
	}

}
