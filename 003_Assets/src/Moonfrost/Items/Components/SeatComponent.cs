using UnityEngine;
using Moonfrost.WorldMap;
namespace Moonfrost.Items.Components
{
    public class SeatComponent : ItemComponent<StaticItem, ITarget>
    {
        [SerializeField]
        private Transform m_characterAttachmentPoint = default;

        protected override void Use(IItemUser user, ITarget target)
        {
            user.TakeSeat(m_characterAttachmentPoint);
        }
    }
}
