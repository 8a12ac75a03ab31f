/*
 * Adds a debug page that sets Unity's global time scale with a slider and shows buttons that jump
 * the world clock forward to fixed times of day. Each button reads the WorldState timestamp when
 * it is pressed and simulates forward to the next occurrence of its time.
 */
using System.Threading.Tasks;
using UnityEngine;
using Moonfrost.Services;

namespace Moonfrost.Debugging
{
    public class WorldTimeDebuggingPage : UnityDebugSheet.Runtime.Core.Scripts.DefaultDebugPageBase
    {
        public override Task Initialize()
        {
            AddTimeScaleSlider();
            AddAdvanceToTimeStepsButtons();
            return Task.CompletedTask;
        }

        private void AddTimeScaleSlider()
        {
            // A range of 0 to 5 lets the scale pause the game at 0 or run it up to five times
            // faster.
            var cell = new UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells.SliderCellModel
                (canSetValueOnClick: true,
                 minValue: 0.0f,
                 maxValue: 5.0f);

            cell.CellTexts.Text = "Time Scale";
            // The slider starts at the current Time.timeScale, so opening the page doesn't change
            // it.
            cell.Value = Time.timeScale;
            cell.ValueChanged += OnTimeScaleChanged;

            AddSlider(cell);
        }

        private void OnTimeScaleChanged(float timeScaleValue)
        {
            Time.timeScale = timeScaleValue;
        }

        private void AddAdvanceToTimeStepsButtons()
        {
            foreach (int hourTimeStep in kHourTimeSteps)
            {
                string label = "Advance to " + hourTimeStep;
                System.Action onButtonClick = CreateOnAdvancePressedCallback(hourTimeStep);
                AddButton(label, onButtonClick);
            }
        }

        private System.Action CreateOnAdvancePressedCallback(int hourTimeStep)
        {
            return () =>
            {
                var worldState = ServiceLocator.Active.Get<WorldState>();
                GameTimestamp timestamp = worldState.Timestamp;

                ulong day = timestamp.Day;
                // The current time is packed into HHMM form to match kHourTimeSteps; for example,
                // 14:30 becomes 1430.
                int currentTimeStamp = timestamp.Hour * 100 + timestamp.Minute;

                // A target earlier than now means tomorrow: at 1430, "Advance to 1200" moves to
                // the next day, while 1800 stays on today. A target equal to the current time
                // keeps today.
                if (hourTimeStep < currentTimeStamp)
                {
                    day++;
                }

                // The target is passed on in its HHMM form, for example 1800.
                worldState.SimulateTo(day, hourTimeStep);
            };
        }

        protected override string Title => "World Time";

        /// <summary>
        /// Numbers that represent time steps in 24-hour time.
        /// For example, 1830 is 6:30pm.
        /// </summary>
        private readonly int[] kHourTimeSteps = new int[]{ 400, 700, 1200, 1800, 2300 };
    }
}
