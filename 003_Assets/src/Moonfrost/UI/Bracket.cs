/*
 * Serializable rank range, start to end, with a rankShards amount.
 */
namespace Moonfrost.UI
{
    [System.Serializable]
    public class Bracket
    {
        public int rankStart;
        public int rankEnd;
        public int rankShards;
    }
}
