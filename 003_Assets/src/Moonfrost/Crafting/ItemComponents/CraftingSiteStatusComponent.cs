/*
 * MonoBehaviour that shows a crafting site's status icon. While a craft is running, it waits out
 * the remaining real time with a coroutine and then calls the callback set by Init. RefreshState
 * works out the status from the first recipe progress entry and toggles the matching icons.
 */
using System;
using System.Collections;

using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers.Validators;

using UnityEngine;

namespace Moonfrost.Crafting.ItemComponents
{
	public class CraftingSiteStatusComponent : MonoBehaviour
	{
		#region Variables

		[SerializeField] private CraftingSiteStatusIcon[] m_craftingSiteStatusIconArray;

		private Action    m_onTimerFinished;
		private Coroutine m_timerRoutine;

		#endregion // Variables

		public void Init(Action onTimerFinished)
		{
			m_onTimerFinished = onTimerFinished;
		}

		public void RefreshState(CraftingProgress craftingProgress, IGameTime gameTime)
		{
            CraftingSiteStatusEnum status = CraftingSiteStatusEnum.Inactive;
            if (craftingProgress != null && !craftingProgress.IsEmpty())
			{
				// Only the first recipe progress entry decides the status; the list is known to be
				// non-empty here.
				var recipeProgress = craftingProgress.GetRecipeProgressArray()[0];

				var finished = CraftClaimValidator.CheckCraftComplete(recipeProgress, gameTime);
				if (finished)
				{
					status = CraftingSiteStatusEnum.Finished;
				}
				else
				{
					status = CraftingSiteStatusEnum.Active;
					// The remaining real time is treated as whole seconds: for example, 90 waits
					// 90 scaled seconds and then calls back. Any earlier timer is replaced.
					var recipeDuration = CraftClaimValidator.GetCraftingRealTimeLeft(recipeProgress, gameTime);
					StartTimer(recipeDuration);
				}
			}

			// Update display activity
			if (m_craftingSiteStatusIconArray != null)
			{
				foreach (var stationStatus in m_craftingSiteStatusIconArray)
				{
					if (stationStatus != null && stationStatus.StatusIcon != null)
					{
						// Every icon whose status equals the computed one is shown and all others
						// are hidden; entries without an icon object are skipped.
						var active = stationStatus.CraftingSiteStatus == status;
						stationStatus.StatusIcon.gameObject.SetActive(active);
					}
				}
			}
		}

		public void StopUpdating()
		{
			StopTimer();
		}

		#region Logic

		private void StartTimer(int recipeDuration)
		{
			StopTimer();
			m_timerRoutine = StartCoroutine(TimerRoutine(recipeDuration));
		}

		private void StopTimer()
		{
			if (m_timerRoutine != null)
			{
				StopCoroutine(m_timerRoutine);
				m_timerRoutine = null;
			}
		}

		private IEnumerator TimerRoutine(int recipeDuration)
		{
			// Without a callback the routine ends at once and does not wait.
			if (m_onTimerFinished != null)
			{
				var delay = new WaitForSeconds(recipeDuration);
				yield return delay;
				m_onTimerFinished();
			}
		}

        #endregion // Logic
    }

    /// <summary>
    /// Pairs one status value with the GameObject shown for it.
    /// </summary>
    [Serializable]
	public class CraftingSiteStatusIcon
	{
		[field: SerializeField] public CraftingSiteStatusEnum CraftingSiteStatus { get; private set; }
		[field: SerializeField] public GameObject             StatusIcon { get; private set; }
	}
}
