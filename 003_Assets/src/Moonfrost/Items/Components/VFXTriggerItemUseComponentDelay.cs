using System.Collections;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Moonfrost.VFX;

namespace Moonfrost.Items.Components
{
    public class VFXTriggerItemUseComponentDelay : ItemComponent<BaseItem, ITarget>
    {
        public VFXAssetReference vfxOnUse;

        [SerializeField] private float _delay;
        [SerializeField] private Transform _triggerPivot;
        [SerializeField] private bool _activateIfFailed;

        private bool _isRunning;

        protected override void Use(IItemUser user, ITarget target)
        {
            base.Use(user, target);

            if (_owner.GetUseResult() || _activateIfFailed)
            {
                if (vfxOnUse != null && _isRunning == false)
                {
                    StartCoroutine(VFXTriggerCoroutine());
                }
            }
        }

        private IEnumerator VFXTriggerCoroutine()
        {
            _isRunning = true;
            yield return new WaitForSeconds(_delay);

            Vector3 position;

            if (_triggerPivot == null)
            {
                position = _owner.transform.position;
            }
            else
            {
                position = _triggerPivot.transform.position;
            }

            VFXSystemInitializer.system.PlayVFX(vfxOnUse, position, Quaternion.identity).Forget();
            _isRunning = false;
        }
    }
}
