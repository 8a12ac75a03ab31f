/*
 * Per-screen data that UIScreenLoader uses: an optional sort order override, and hooks called when
 * the screen is enabled or disabled.
 */
using UnityEngine;

namespace Moonfrost.UI
{
    public class UIDataDefinition
    {
        /// <summary>
        /// When null, UIManager uses the top layer's screen count as the sort order.
        /// </summary>
        public int? ZOrderOverride;

        public virtual void Disable(GameObject screen)
        {
        }

        public virtual void Enable(GameObject screen)
        {
        }
    }
}
