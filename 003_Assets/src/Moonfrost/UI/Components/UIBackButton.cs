/*
 * Forwards a UI back press to the input manager's UI map, doing nothing when no input manager is
 * found.
 */
using Moonfrost.Input;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.UI.Components {

public class UIBackButton : MonoBehaviour {

	public void OnBackPressed() {
		InputManager inputManager = ServiceLocator.Active?.Get<InputManager>();
		if (inputManager == null) {
			return;
		}

		inputManager.UIInputMap.OnUIBackButton();
	}
}

}
