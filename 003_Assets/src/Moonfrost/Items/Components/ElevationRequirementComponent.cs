/*
 * Refuses use when the target's height differs from the player character's by more than
 * _maximumElevationDifference; a target at y 1.25 against a character at 1.0 differs by 0.25 and
 * is refused under the default 0.1.
 */
using Moonfrost.Character;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class ElevationRequirementComponent : ItemComponent<EquippableItem, ITarget>
    {
        [SerializeField]
        private float _maximumElevationDifference = 0.1f;

        private CharacterMaster _characterMaster;
        private Transform _characterTransformCache;
        
        /// <summary>
        /// Cached on first successful read; a null result is looked up again next time.
        /// </summary>
        protected Transform _characterTransform => _characterTransformCache ??= _characterMaster.CharacterGameObject?.transform;
        
        public override void Initialise()
        {
            base.Initialise();
            _characterMaster = ServiceLocator.Active.Get<CharacterMaster>();
        }
        
        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            if (Mathf.Abs(target.Position.y - _characterTransform.position.y) > _maximumElevationDifference)
            {
                return false;
            }
            return base.CanBeUsed(user, target);
        }
    }
}
