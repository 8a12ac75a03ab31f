/*
 * A screen view that adds no behaviour beyond UIScreenView.
 */
using TMPro;
using UnityEngine;

namespace Moonfrost.UI
{
    public class GoalTrackCompletePopup : UIScreenView
    {
    }
}
