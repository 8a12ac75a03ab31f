/*
 * Screen view type that adds nothing to UIScreenView's behaviour.
 */
using UnityEngine;

namespace Moonfrost.UI.Screens.Debug
{
    public class UIDebugInfoView : UIScreenView
    {
    }
}
