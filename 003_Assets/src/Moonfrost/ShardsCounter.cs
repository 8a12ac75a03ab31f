/*
 * Each time the object is enabled, reads the current network account and writes its shard count
 * into the text. With no account or account data, the text keeps its previous contents and only a
 * log line is written.
 */
using Moonfrost.Network.MicroServices;
using Moonfrost.Services;
using TMPro;
using UnityEngine;

namespace Moonfrost
{
    public class ShardsCounter : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _counterText;

        void OnEnable()
        {
            NetworkAccount networkAccount = ServiceLocator.Active.Get<Network.NetworkService>().NetworkAccount;
            if (networkAccount?.AccountData != null)
            {
                _counterText.text = networkAccount.AccountData.shards.ToString();
                Debug.Log($"SHARD {networkAccount.AccountData.shards}; {networkAccount.AccountData.username};");
            }
            else
            {
                Debug.Log("SHARD No account");
            }
        }
    }
}
