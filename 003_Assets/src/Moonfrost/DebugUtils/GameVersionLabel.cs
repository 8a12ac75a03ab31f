/*
 * Writes Application.version into the label when Start runs.
 */
using Moonfrost.Network;
using Moonfrost.Services;
using TMPro;
using UnityEngine;

namespace Moonfrost.DebugUtils
{
    public class GameVersionLabel : DebugUIElement
    {
        public TextMeshProUGUI txtBuildInfo;
        
        protected void Start()
        {
            txtBuildInfo.text = Application.version;
        }
    }
}
