/*
 * Reads typed values from string parts by index without throwing. An out-of-range index reads as
 * empty, and unparsable text reads as 0 or false.
 */
using System.Globalization;

namespace CALVAREN.Items.Data
{
    /// <summary>
    /// Typed reads over the parts of a split string; a missing or unreadable part reads as empty/0/false.
    /// </summary>
    public class WrappedString
    {
        private readonly string[] _parts;

        public WrappedString(string[] parts)
        {
            _parts = parts ?? new string[0];
        }

        public string GetString(int index)
        {
            return index >= 0 && index < _parts.Length ? _parts[index] : string.Empty;
        }

        public int GetInt(int index)
        {
            return int.TryParse(GetString(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public float GetFloat(int index)
        {
            // Uses the invariant culture, so "1.5" reads as 1.5 on any locale, while "1,5" fails
            // and gives 0.
            return float.TryParse(GetString(index), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0f;
        }

        public bool GetBool(int index)
        {
            var text = GetString(index);
            // bool.TryParse accepts "true" and "false" in any case. Any other text counts as true
            // only when it is exactly "1".
            return bool.TryParse(text, out var value) ? value : text == "1";
        }
    }
}
