/*
 * Immutable outcome of a crafting step: a result code and an optional message, null by default.
 */
namespace Moonfrost.Crafting.Workers
{
    public class CraftResult
    {
        public CraftResultEnum Result { get; }
        public string Message { get; }

        public CraftResult(CraftResultEnum result, string message = null)
        {
            Result = result;
            Message = message;
        }
    }
}
