/*
 * Loads the config named "main" for this device. It builds a query from the config name and
 * AccountData.DUID and sends a GET to the base URL plus Rout plus that query. It parses the JSON
 * reply into MainConfigData and keeps the parsed result in _responseData.
 */
using Moonfrost.Network.QueryForms;
using UnityEngine;
using Moonfrost.Network.DataStructures;
using System.Net.Http;
using Cysharp.Threading.Tasks;

namespace Moonfrost.Network.Configurables
{
    public class ConfigMain : Config<MainConfigData>
    {
        private const string CONFIG_NAME = "main";

        private string _url;

        /// <summary>
        /// The main url that will be the base for all configs to be loaded from
        /// </summary>
        public override string Url 
        { 
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        private MainConfigData _responseData;

        public ConfigMain(string url): base(url)
        {
            // The base constructor has already set _url through the overridden setter, so this
            // line stores the same value again.
            _url = url;
        }

        public async override UniTask<MainConfigData> LoadConfig()
        {
            LoadConfigQueryBody queryBody = new LoadConfigQueryBody(CONFIG_NAME, AccountData.DUID);


            // The parts are joined with no separator added, and Rout begins with "/", so a base
            // URL that ends in "/" produces a double slash.
            string response = await NetworkClient.SendRequest(HttpMethod.Get, _url + Rout + queryBody.ToString());
            
            _responseData = JsonUtility.FromJson<MainConfigData>(response);

            return _responseData;
        }
    }
}
