/*
 * Player Goals page with a progress label and buttons that complete the current task or all tasks
 * through GoalService. Initialize caches the service, builds the label from the service's progress
 * and subscribes to OnGoalUpdated. After that, every goal update rewrites the label text and
 * refreshes just that row. Cleanup unsubscribes so the service no longer calls into a closed page.
 */
using System.Threading.Tasks;
using Moonfrost.PlayerData.Goals;
using Moonfrost.Services;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells;


namespace Moonfrost.Debugging
{
    public class GoalsDebuggingPage : DefaultDebugPageBase
    {
        protected override string Title { get; } = "Player Goals";

        private GoalService _service;
        private LabelCellModel _tasksCompletedLabelModel;
        /// <summary>
        /// Row index returned by AddLabel, used by RefreshDataAt to redraw only the label.
        /// </summary>
        private int _tasksCompletedLabelIndex;
        
        public override Task Initialize()
        {
            _service = ServiceLocator.Active.Get<GoalService>();
            
            _tasksCompletedLabelModel = new LabelCellModel(false);
            _tasksCompletedLabelModel.CellTexts.Text = GetTasksCompletedText();
            _tasksCompletedLabelIndex = AddLabel(_tasksCompletedLabelModel);
            
            AddButton("Complete Current Task", OnCompleteCurrentClicked);
            AddButton("Complete All Tasks", OnCompleteAllClicked);

            // Removing before adding leaves exactly one subscription even if Initialize runs more
            // than once on the same page.
            _service.OnGoalUpdated -= OnGoalUpdated;
            _service.OnGoalUpdated += OnGoalUpdated;
            
            return Task.CompletedTask;
        }

        public override Task Cleanup()
        {
            base.Cleanup();
            
            // Covers Cleanup running when Initialize never set _service.
            if (_service != null) 
                _service.OnGoalUpdated -= OnGoalUpdated;

            return Task.CompletedTask;
        }

        private void OnGoalUpdated()
        {
            _tasksCompletedLabelModel.CellTexts.Text = GetTasksCompletedText();
            RefreshDataAt(_tasksCompletedLabelIndex);
        }

        private void OnCompleteCurrentClicked()
        {
            _service.CompleteCurrent();
        }
        
        private void OnCompleteAllClicked()
        {
            _service.CompleteAll();
        }
        
        private string GetTasksCompletedText()
        {
            var totalSteps = _service.TotalSteps;
            // The +1 turns TrackStep into a completed count. For example, TrackStep 2 with 5 total
            // shows "Tasks completed: 3/5", and TrackStep 5 with 5 total gives 6 > 5, which shows
            // "All tasks completed!".
            var completedSteps = _service.GoalProgression.TrackStep + 1;

            return completedSteps > totalSteps
                ? "All tasks completed!"
                : $"Tasks completed: {completedSteps}/{totalSteps}";
        }
    }
}
