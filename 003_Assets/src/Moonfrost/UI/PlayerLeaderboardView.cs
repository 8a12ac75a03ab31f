/*
 * Fills one leaderboard row with rank, score, player name and the shard reward, which it works out
 * from the ranking's brackets.
 */
using TMPro;
using UnityEngine;

namespace Moonfrost.UI
{
    public class PlayerLeaderboardView : UIScreenView
    {
        [SerializeField]
        private TextMeshProUGUI _rankText;

        [SerializeField]
        private TextMeshProUGUI _scoreText;

        [SerializeField]
        private TextMeshProUGUI _nameText;

        [SerializeField]
        private TextMeshProUGUI _shardRewardText;

        public void Setup(string username, int position, PlayerLeaderboardData data, RankingData ranking)
        {
            // Position is zero-based, so position 0 shows "1". A negative position means unranked
            // and shows "--".
            _rankText.text = position >= 0 ? $"{position + 1}" : "--";
            _scoreText.text = data.value.ToString();
            int shards = CalculateShards(position, data, ranking);
            _shardRewardText.text = shards.ToString();
            _nameText.text = username;
        }

        /// <summary>
        /// Returns 0 when the score is below defaultMin. Otherwise the first bracket whose
        /// inclusive range rankStart to rankEnd contains position gives rankShards, and if no
        /// bracket matches, defaultMin itself is returned as the shard count. Example: defaultMin
        /// 10, score 50, brackets {0–2: 100, 3–9: 40}. Position 3 gives 40, and position 20 gives
        /// 10.
        /// </summary>
        private int CalculateShards(int position, PlayerLeaderboardData data, RankingData ranking)
        {
            if (ranking.defaultMin > data.value)
            {
                return 0;
            }

            int result = ranking.defaultMin;
            foreach (Bracket bracket in ranking.ranks)
            {
                if (position >= bracket.rankStart && position <= bracket.rankEnd)
                {
                    return bracket.rankShards;
                }
            }
            return result;
        }
    }
}
