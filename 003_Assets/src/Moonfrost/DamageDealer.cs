/*
 * Records which item caused a hit so that whoever receives the damage can look it up; DamageInfo
 * is an empty component.
 */
using Moonfrost.Items;
using UnityEngine;

namespace Moonfrost
{
    public class DamageDealer
    {
        private BaseItem _itemUsed;
        public BaseItem ItemUsed => _itemUsed;

        public DamageDealer(BaseItem itemUsed)
        {
            _itemUsed = itemUsed;
        }
    }

    public class DamageInfo : MonoBehaviour { }
}
