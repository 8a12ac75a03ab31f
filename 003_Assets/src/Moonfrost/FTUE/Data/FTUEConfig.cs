/*
 * Asset of UI screen definitions for the first-time flow, loaded by FTUEManager from the
 * "Moonfrost/Config/FTUEConfig" path.
 */
using Moonfrost.UI;
using UnityEngine;

namespace Moonfrost.FTUE.Data
{
    [CreateAssetMenu(fileName = "FTUEConfig", menuName = "Moonfrost/Config/FTUEConfig")]
    public class FTUEConfig : ScriptableObject
    {
        public UIScreenDefinition FTUEInfographicScreen;

        public UIScreenDefinition CharacterSelectionScreen;
    }
}
