/*
 * Buffers contribution entries in memory and flushes them to the leaderboard service every ten
 * seconds while active. Add commits into the current buffer. Activate starts a fire-and-forget
 * loop; on each tick it swaps in a fresh buffer before sending the old one, and commits the
 * entries back if the send fails. Disable stops the loop after its current wait.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Network.DataStructures;
using Moonfrost.Network.QueryForms;
using Moonfrost.Services;
using UnityEngine;
using HttpMethod = System.Net.Http.HttpMethod;

namespace Moonfrost.Network.MicroServices
{
    public class NetworkContribution
    {
        /// <summary>
        /// Milliseconds between flushes: 10000 ms is 10 s.
        /// </summary>
        private const int BUFFER_DELAY = 10000;

        private IdentityData _networkIdentityData;
        private CoroutineManager _coroutineManager;
        private ContributionData _contributionData;
        private bool _contributionActive;

        public NetworkContribution(IdentityData identity)
        {
            _contributionData = new ContributionData();
            _networkIdentityData = identity;
            _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();
        }

        public void Add(string type, string itemId, string groupId, int count)
        {
            _contributionData.Commit(type, itemId, groupId, count);
        }

        public void Activate()
        {
            _contributionActive = true;
            ContributionCheckLoop().Forget();
        }

        /// <summary>
        /// Only clears the flag; a loop waiting in Delay finishes that wait, sees the flag false
        /// and exits without sending.
        /// </summary>
        public void Disable(bool soft = true)
        {
            _contributionActive = false;
        }

        private async UniTask ContributionCheckLoop()
        {
            while (_contributionActive)
            {
                await UniTask.Delay(BUFFER_DELAY);
                if (_contributionActive && !_contributionData.isEmpty)
                {
                    // Swapping before the await puts entries added during the send into the new
                    // buffer, so they are neither lost nor sent twice.
                    ContributionData sending = _contributionData;
                    _contributionData = new ContributionData();
                    if (!await SendContribution(sending))
                    {
                        // On failure the sent entries are committed again into the new buffer,
                        // alongside any added meanwhile, for a retry on the next tick.
                        foreach (var entry in sending.GetEntries())
                        {
                            _contributionData.Commit(entry.actionType, entry.actionItemId, entry.actionItemGroupId, entry.value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A non-empty response string counts as success; an empty or null reply counts as failure.
        /// </summary>
        private async UniTask<bool> SendContribution(ContributionData contributionData)
        {
            var form = new SendContributionForm();
            form.uuid = _networkIdentityData.player.uid;
            form.data = contributionData.ToString();

            Debug.Log("SEND CONTRIBUTION");
            Debug.Log(JsonUtility.ToJson(form));

            // The request starts inside Task.Run, so the outer task yields the inner one and the
            // double await unwraps both.
            var sendingTask = System.Threading.Tasks.Task.Run(() =>
                {
                    var task = NetworkClient.SendRequest(HttpMethod.Post,
                        $"{NetworkService.CORE_API_URL}/leaderboard/contribute", JsonUtility.ToJson(form));

                    return task;
                }
            );

            return !string.IsNullOrEmpty(await await sendingTask);
        }
    }
}
