/*
 * Holds the player's place in a goal track: the step index, the progress within that step, and the
 * seconds spent on it. It turns these into a "step|progress|seconds" string and reads them back
 * from one. Time is added up lazily: each read of SpentSeconds folds the clock time since the last
 * reset into the total and restarts the clock. AdvanceToNextStep sets both progress and time back
 * to zero.
 */
using System;
using Moonfrost.Data;
using CALVAREN;
using CALVAREN.Serialisation;
using Newtonsoft.Json;

namespace Moonfrost.PlayerData.Goals
{
    /// <summary>
    /// Shouldn't be a class by itself, but for modularity this was made. Further code that
    /// might reference this will make things much more difficult to change in the future
    /// </summary>
    [Serializable]
    public class GoalProgression : ISerializable
    {
        private const string GOAL_TRACK_ADDRESS = "Assets/Configuration/Goals/AR2GoalTrack.asset";

        public string CurrentTrack => GOAL_TRACK_ADDRESS;

        public int TrackStep {
            get => _trackStep;
            set => _trackStep = value;
        }

        public int StepProgress {
            get => _stepProgress;
            set => _stepProgress = value;
        } 
    
        /// <summary>
        /// Reading this changes state, because each read adds the time elapsed and restarts the
        /// clock. Two reads in a row therefore never count the same seconds twice.
        /// </summary>
        public int SpentSeconds {
            get {
                CalculateSpentTime();
                return _spentSeconds;
            }
        }

        public string SerializeJSON() {
            // Reads SpentSeconds, so saving also moves the clock forward; for example step 3,
            // progress 2 and 40 seconds give "3|2|40".
            return $"{TrackStep}|{StepProgress}|{SpentSeconds}";
        }

        /// <summary>
        /// The clock starts when the object is built, so time before loading is never counted. A
        /// null or empty string leaves every value at zero.
        /// </summary>
        public GoalProgression(string serialised) {
            ResetStepTime();

            if (string.IsNullOrEmpty(serialised)) {
                return;
            }

            string[] segments = serialised.Split('|');
            // Seconds are read only when there are three segments. Progress is read only if the
            // step parses, and a failed TryParse stores 0; for example "4|x" gives step 4 and
            // progress 0.
            if (segments.Length >= 3) {
                int.TryParse(segments[2], out _spentSeconds);
            }
            if (segments.Length >= 2) {
                if (int.TryParse(segments[0], out _trackStep)) {
                    int.TryParse(segments[1], out _stepProgress);
                }
            }
        }

        public void AdvanceToNextStep() {
            TrackStep++;
            ResetStepTime();
            _stepProgress = 0;
            _spentSeconds = 0;
        }

        private void ResetStepTime() {
            _stepStartTime = DateTime.UtcNow;
        }

        private void CalculateSpentTime() {
            // The cast drops any fraction of a second, and resetting the clock afterwards discards
            // that fraction for good.
            _spentSeconds += (int)(DateTime.UtcNow - _stepStartTime).TotalSeconds;
            ResetStepTime();
        }
    
        private int _trackStep = 0;
        private int _stepProgress = 0;
        private int _spentSeconds = 0;
        private DateTime _stepStartTime;
    }
}
