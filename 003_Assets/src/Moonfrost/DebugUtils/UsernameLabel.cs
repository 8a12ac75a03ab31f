/*
 * Shows the account's username in the label at start. If the network account or its data is null,
 * the label keeps its existing text.
 */
using Moonfrost.Network;
using Moonfrost.Network.MicroServices;
using Moonfrost.Services;
using TMPro;

namespace Moonfrost.DebugUtils
{
    public class UsernameLabel : DebugUIElement
    {
        public TextMeshProUGUI txtBuildInfo;

        protected override void OnStart()
        {
            base.OnStart();
            var networkAccount = ServiceLocator.Active.Get<NetworkService>().NetworkAccount;
            if (networkAccount?.AccountData != null)
                txtBuildInfo.text = networkAccount.AccountData.username;
        }
    }
}
