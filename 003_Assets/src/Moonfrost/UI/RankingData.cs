/*
 * Serializable ranking table: a default minimum and an array of brackets.
 */
namespace Moonfrost.UI
{
    [System.Serializable]
    public class RankingData
    {
        public int defaultMin;
        public Bracket[] ranks;
    }
}
