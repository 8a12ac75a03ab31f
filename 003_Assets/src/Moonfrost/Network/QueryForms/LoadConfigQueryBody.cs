/*
 * Builds the query string for a config lookup. Config name main and duid 42 give
 * ?config_name=main&duid=42.
 */
namespace Moonfrost.Network.QueryForms
{
    public class LoadConfigQueryBody : IQueryBody
    {
        private string _configName;
        private string _duid;

        public LoadConfigQueryBody(string configName, string duid)
        {
            _configName = configName;
            _duid = duid;
        }

        public override string ToString()
        {
            return "?config_name=" + _configName + "&duid=" + _duid;
        }
    }
}
