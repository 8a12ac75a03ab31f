/*
 * Outcome of a sale attempt: a success or failure flag, the validation state behind it and an
 * optional message, all fixed at construction.
 */
namespace Moonfrost
{
    public class SellResult
    {
        public enum SellResultEnum
        {
            Success, Failure
        }

        // ACCESSORS
        public SellResultEnum Result => _result;
        public ItemSellValidationState ValidationState => _validationState;
        public string Message => _message;

        // Static accessors for commonly used data
        public static SellResult ValidResult => new SellResult(SellResult.SellResultEnum.Success, ItemSellValidationState.Valid);

        /// <summary>
        /// Passes string.Empty to the full constructor, so Message is never null from this path.
        /// </summary>
        public SellResult(SellResultEnum result, ItemSellValidationState itemSellValidationState) : this(result, itemSellValidationState, string.Empty) {}

        public SellResult(SellResultEnum result, ItemSellValidationState itemSellValidationState, string message)
        {
            _result = result;
            _validationState = itemSellValidationState;
            _message = message;
        }

        private SellResultEnum _result;
        private ItemSellValidationState _validationState;
        private string _message;
    }
}
