/*
 * After the base use, plays vfxOnUse at the owner item's world position with no rotation, without
 * waiting; a null reference skips the effect.
 */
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
                VFXSystemInitializer.system.PlayVFX(vfxOnUse, _owner.transform.position, Quaternion.identity).Forget();
            }
        }
    }
}
