/*
 * Screen view whose IsOpen always reports the GameObject's own active flag and ignores
 * assignments.
 */
using UnityEngine;

namespace Moonfrost.UI.Screens.EventTime
{
    public class EventTimeView : UIScreenView
    {
        public override bool IsOpen { get => gameObject.activeSelf; set { } }
    }
}
