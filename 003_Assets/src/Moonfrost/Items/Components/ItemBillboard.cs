using Moonfrost.WorldMap;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class ItemBillboard : ItemComponent<EquippableItem, ITarget>
    {
        [SerializeField]
        private SpriteRenderer m_spriteRenderer;

        public override void Initialise()
        {
            base.Initialise();
            if(m_spriteRenderer)
            {
                m_spriteRenderer.sprite = _owner.Definition.Thumbnail;
            }
        }
    }
}
