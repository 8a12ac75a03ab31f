/*
 * Serializable holder that exposes, read-only, the UI screen definitions for the starting screen
 * and the loading screen.
 */
using Moonfrost.UI;
using UnityEngine;

namespace Moonfrost.Services.Boot
{
	[System.Serializable]
	public class BootConfig
	{
		public UIScreenDefinition StartingUIScreen => _startingUIScreen;
		public UIScreenDefinition LoadingScreen => _loadingScreen;

        [SerializeField] UIScreenDefinition _startingUIScreen;
		[SerializeField] UIScreenDefinition _loadingScreen;
	}
}
