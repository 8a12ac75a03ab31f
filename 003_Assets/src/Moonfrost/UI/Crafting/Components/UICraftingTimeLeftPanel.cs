/*
 * Shows a once-per-frame countdown for a recipe in progress and reports when it reaches zero.
 * Setup stores the callback and replaces any running countdown coroutine. StopUpdating halts the
 * countdown without invoking the callback.
 */
namespace Moonfrost.UI.Crafting.Components
{
    using System;
    using System.Collections;
    using Moonfrost.Crafting.Data.Objects;
    using Moonfrost.Crafting.Data.Objects.Modifications;
    using Moonfrost.Crafting.Workers;
    using Moonfrost.Crafting.Workers.Instances;
    using Moonfrost.Crafting.Workers.Validators;
    using Moonfrost.Items.Data;
    using Moonfrost.UI.Rewards;
    using UnityEngine;
    using TMPro;

    public class UICraftingTimeLeftPanel : MonoBehaviour
    { 
        [SerializeField]
        private TextMeshProUGUI m_recipeCraftingTimeLeft = null;
        
        private Action m_onTimerEnded;
        
        private Coroutine m_timerRoutine;

        public void Setup(CraftingRecipeProgress progress, IGameTime gameTime, Action onTimerEnded)
        {
            m_onTimerEnded = onTimerEnded;
            
            // Without a label no coroutine starts, so the callback is stored but never invoked.
            if (m_recipeCraftingTimeLeft != null)
            {
                StopTimerRoutine();
                m_timerRoutine = StartCoroutine(UpdateTimeRoutine(progress, gameTime));
            }
        }

        public void StopUpdating()
        {
            StopTimerRoutine();
        }

        private void StopTimerRoutine()
        {
            if (m_timerRoutine != null)
            {
                StopCoroutine(m_timerRoutine);
                m_timerRoutine = null;
            }
        }
        
        private IEnumerator UpdateTimeRoutine(CraftingRecipeProgress progress, IGameTime gameTime)
        {
            // The remaining time is re-read from CraftClaimValidator every frame instead of being
            // counted down locally, so a change in game time shows on the next frame.
            int remainingSeconds = CraftClaimValidator.GetCraftingRealTimeLeft(progress, gameTime);
            
            // The do-while writes the label at least once. The loop ends on the first reading at
            // or below zero, and the callback is then invoked.
            do 
            {
                UpdateTime(remainingSeconds);

                yield return null;

                remainingSeconds = CraftClaimValidator.GetCraftingRealTimeLeft(progress, gameTime);

            } while ( remainingSeconds > 0);
            
            if (m_onTimerEnded != null)
            {
                m_onTimerEnded.Invoke();
            }
        }

        private void UpdateTime(int secondsLeft)
        {
            TimeSpan time = TimeSpan.FromSeconds(secondsLeft);
            // Days are not part of the format, so 3725 seconds reads 01:02:05 while 90000 reads
            // 01:00:00. Zero or less shows Done!.
            string timeString = secondsLeft > 0 ? time.ToString(@"hh\:mm\:ss") : "Done!";

            m_recipeCraftingTimeLeft.text = timeString;
        }
    }

}
