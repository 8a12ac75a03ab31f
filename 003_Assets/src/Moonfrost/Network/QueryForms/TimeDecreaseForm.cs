/*
 * Data holder with a single integer time field and no serializer.
 */
using Moonfrost.Network.RuntimeNetwork;

namespace Moonfrost.Network.QueryForms
{
    internal class TimeDecreaseForm
    {
        public int time;
    }
}
