/*
 * Serializable leaderboard entry that holds a single integer value.
 */
namespace Moonfrost.UI
{
    [System.Serializable]
    public class PlayerLeaderboardData
    {
        public int value;
    }
}
