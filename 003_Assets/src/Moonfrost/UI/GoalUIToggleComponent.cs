/*
 * Shows a set of UI elements only while the current goal track step matches one of the configured
 * indexes, and hides them otherwise. While enabled it subscribes to GoalService updates. It
 * refreshes immediately on enable and drops the service reference on disable.
 */
using Moonfrost.PlayerData.Goals;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.UI
{
    public class GoalUIToggleComponent : MonoBehaviour
    {
        [SerializeField] private int[] _goalIndexes;
        [SerializeField] private RectTransform[] _uiElementsToToggle;
        
        private GoalService _goalService;

        private void OnEnable()
        {
            _goalService = ServiceLocator.Active.Get<GoalService>();

            if (_goalService != null)
            {
                // Removing the handler before adding it keeps a single subscription even if
                // OnEnable runs twice without OnDisable in between.
                _goalService.OnGoalUpdated -= OnGoalUpdated;
                _goalService.OnGoalUpdated += OnGoalUpdated;
            }
            
            UpdateUIElements();
        }

        private void OnDisable()
        {
            if (_goalService != null)
            {
                _goalService.OnGoalUpdated -= OnGoalUpdated;
                _goalService = null;
            }
        }

        private void OnGoalUpdated()
        {
            UpdateUIElements();
        }

        /// <summary>
        /// Example: with indexes {2, 5}, step 5 shows every element and step 3 hides them. A
        /// missing service or a null index array hides them all, while a null element array leaves
        /// them unchanged. Each element entry must be non-null.
        /// </summary>
        private void UpdateUIElements()
        {
            if (_uiElementsToToggle == null)
                return;

            bool shouldBeActive = false;
            if (_goalService != null && _goalIndexes != null)
            {
                int currentGoalStep = _goalService.GoalProgression.TrackStep;
                foreach (int goalIndex in _goalIndexes)
                {
                    if (goalIndex == currentGoalStep)
                    {
                        shouldBeActive = true;
                        break;
                    }
                }
            }

            foreach (var uiElement in _uiElementsToToggle)
            {
                uiElement.gameObject.SetActive(shouldBeActive);
            }
        }
    }
}
