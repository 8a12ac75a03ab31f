/*
 * Shows the active goal's name, its progress as current/required and its thumbnail, and hides the
 * whole panel when there is no goal. Initialize subscribes to goal updates and runs the update
 * once, so the panel is correct before any event arrives.
 */
using System;
using TMPro;
using Moonfrost.PlayerData.Goals;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI
{
    public class GoalTracker : UIScreenView
    {
        [SerializeField]
        private TextMeshProUGUI _taskLabel;
        [SerializeField]
        private TextMeshProUGUI _progressCounter;
        [SerializeField]
        private Image _taskImage;
        [SerializeField]
        private GameObject _root;

        private GoalService _goalService;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            _goalService = ServiceLocator.Active.Get<GoalService>();
            _goalService.OnGoalUpdated += OnGoalUpdated;

            OnGoalUpdated();
        }

        private void OnGoalUpdated()
        {
            var goal = _goalService.Goal;
            if (goal == null)
            {
                _root.SetActive(false);
                return;
            }

            _root.SetActive(true);
            _taskLabel.text = goal.Name != null ? goal.Name.GetLocalizedString() : String.Empty;
            // CurrentStepProgress comes from the service and Quantity from the goal, giving text
            // such as 3/10.
            _progressCounter.text = string.Format("{0}/{1}", _goalService.CurrentStepProgress, goal.Quantity);
            // The goal's own thumbnail is preferred, falling back to the thumbnail of the goal's
            // item.
            _taskImage.sprite = goal.Thumbnail ?? goal.Item?.Thumbnail;
            // Through Unity's object-to-bool conversion, the image is disabled when neither sprite
            // exists.
            _taskImage.enabled = _taskImage.sprite;
        }
    }
}
