/*
 * Formats an int with a thousands suffix and at most one decimal place. For example, 1500 becomes
 * "1.5K" and 999 stays "999".
 */
namespace Moonfrost.UI.Utils
{
    public static class NumberShortener
    {
        private static readonly string[] kSuffix = {"", "K", "M", "B", "T"};

        
        public static string ShortenNumber(int number)
        {
            int index = 0;
            double dNumber = number;

            // Divides by 1000 per step until the value is below 1000 or the last suffix is
            // reached; negative numbers never enter the loop.
            while (dNumber >= 1000d && index < kSuffix.Length - 1)
            {
                dNumber /= 1000d;
                index++;
            }

            // The "0.#" format rounds, so 1,999,999 reaches 1.999999 after two divisions and
            // prints as "2M".
            return $"{dNumber:0.#}{kSuffix[index]}";
        }
    }
}
