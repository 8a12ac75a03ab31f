/*
 * Formats a query string from uuid and characterIndex; uuid abc with index 0 gives
 * ?uuid=abc&characterIndex=0.
 */
namespace Moonfrost.Network.QueryForms
{
    public class LoadCharacterQueryBody : IQueryBody
    {
        private string _uuid;
        private int characterIndex;

        public LoadCharacterQueryBody(string uuid)
        {
            _uuid = uuid;
        }

        public override string ToString()
        {
            return $"?uuid={_uuid}&characterIndex={characterIndex}";
        }
    }
}
