using Cysharp.Threading.Tasks;
using Moonfrost.VFX;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class VFXTriggerItemUseComponent : ItemComponent<BaseItem, ITarget>
    {
        public VFXAssetReference vfxOnUse;

        protected override void Use(IItemUser user, ITarget target)
        {
            base.Use(user, target);

            if (vfxOnUse != null)
            {
                var transform = this._owner.transform;
                VFXSystemInitializer.system.PlayVFX(vfxOnUse, transform.position, Quaternion.identity).Forget();
            }
        }
    }
}
