/*
 * Makes the shared charge-restoration data serializable on the client without adding members.
 */
using System;
using CALVAREN.Items.Data;
using Newtonsoft.Json;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class ClientChargeRestorationData : ChargeRestorationData
    {
    }
}
