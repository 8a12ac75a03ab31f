/*
 * Adds a debug page with a Music switch that turns the background audio fully on or fully off
 * through the AudioManager.
 */
using Moonfrost.AudioSystem;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Debugging
{
    public class SoundDebuggingPage : UnityDebugSheet.Runtime.Core.Scripts.DefaultDebugPageBase
    {
        public override System.Threading.Tasks.Task Initialize()
        {
            AddMusicSwitch();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        private void AddMusicSwitch()
        {
            var audioManager = ServiceLocator.Active.Get<AudioManager>();
            // The switch shows as on for any volume above zero, so a volume of 0.3 displays as
            // enabled.
            bool isEnabled = audioManager.Background.Volume > 0.0f;
            string label = "Music";
            System.Action<bool> handler = OnMusicSwitched;
            AddSwitch(isEnabled, label, null, null, null, null, null, handler);
        }

        private void OnMusicSwitched(bool enabled)
        {
            var audioManager = ServiceLocator.Active.Get<AudioManager>();
            // Switching on always sets volume 1.0, so a previous volume of 0.3 is not restored.
            audioManager.Background.Volume = enabled ? 1.0f : 0.0f;
        }

        private void AddMusicSlider()
        {
            var cell = new UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells.SliderCellModel
                (canSetValueOnClick: true,
                 minValue: 0.0f,
                 maxValue: 5.0f);

            cell.CellTexts.Text = "Music";
            cell.Value = Time.timeScale;
            cell.ValueChanged += OnTimeScaleChanged;

            AddSlider(cell);
        }

        private void OnTimeScaleChanged(float timeScaleValue)
        {
            Time.timeScale = timeScaleValue;
        }

        protected override string Title => "Sound";
    }
}
