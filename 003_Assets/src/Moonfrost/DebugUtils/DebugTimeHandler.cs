/*
 * Each key press moves Time.timeScale through a fixed table of factors by m_step entries. A press
 * that would leave the table is ignored.
 */
using UnityEngine;

namespace Moonfrost.DebugUtils
{
    public class DebugTimeHandler : DebugHotkey
    {
        [SerializeField] int m_step = 1;
        static float[] m_timeScaleFactors = { 0, 0.25f, 0.5f, 1f, 2f, 5f, 10f, 50f };
        /// <summary>
        /// Static, so all handler instances share one index. It starts at 3, the 1x entry.
        /// </summary>
        static int m_factorIndex = 3;

        protected override void OnKeyPressed()
        {
            int newFactorIdx = m_factorIndex + m_step;
            // For example, index 7 with step 1 gives 8, which clamps to 7, so the press does
            // nothing instead of wrapping.
            if (newFactorIdx != Mathf.Clamp(newFactorIdx, 0, m_timeScaleFactors.Length - 1))
                return;

            m_factorIndex = newFactorIdx;
            Time.timeScale = m_timeScaleFactors[m_factorIndex];
        }
    }
}
