/*
 * Derives a pointer position from the input system's character position and look direction, then
 * finds the map space there using the equipped item's targeting shape. The target holder is cached
 * and rebuilt only when the ground space or the precise point changes. While nothing moves,
 * callers get the same instance on every read.
 */
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;

namespace Moonfrost.Character
{
    // Points one tile ahead of where the character looks: the fallback when there is no mouse.
    public class PointerAheadOfChar : IPointerProvider
    {
        /// <summary>
        /// Distance in world units along lookAtDirection. For example, with the character at
        /// (2,0,5) and lookAtDirection (0,0,1), the pointer lands at (2,0,6).
        /// </summary>
        private const float DISTANCE_AHEAD = 1f;

        private readonly PlayerEquipmentMediator _equipmentMediator;
        private PointerTargetHolder _last;

        public PointerAheadOfChar(PlayerEquipmentMediator equipmentMediator)
        {
            _equipmentMediator = equipmentMediator;
        }

        public bool IsActive => true;

        public Vector3? WorldPosition
        {
            get
            {
                IInputDataMediatorInfo info = ServiceLocator.Active.Get<CharacterInputSystem>()?.InputInfo;
                if (info == null)
                {
                    // Without a CharacterInputSystem the position is null; TargetHolder then uses
                    // a null ground target and a zero precise point.
                    return null;
                }
                return info.CharacterInformation.position + info.MovementData.lookAtDirection * DISTANCE_AHEAD;
            }
        }

        public PointerTargetHolder TargetHolder
        {
            get
            {
                Vector3? position = WorldPosition;
                Map map = ServiceLocator.Active.Get<MapLoader>()?.MapToUse;
                // Ground is null when either the position or the loaded map is missing.
                ITarget ground = position.HasValue && map != null ? map.FindSpaceAt(position.Value, _equipmentMediator.TargetingConfig.Shape) : null;
                // CharacterPosition is not compared, so a reused holder keeps the character
                // position it had when it was built.
                if (_last != null && _last.GroundTarget == ground && _last.PreciseGroundTarget == (position ?? Vector3.zero))
                {
                    return _last;
                }
                // UseTarget and GroundTarget are the same space, InteractionTarget stays null and
                // shouldSelectUseTarget stays false, so SetSelected on this holder selects
                // nothing.
                _last = new PointerTargetHolder
                {
                    GroundTarget = ground,
                    PreciseGroundTarget = position ?? Vector3.zero,
                    UseTarget = ground,
                    CharacterPosition = ServiceLocator.Active.Get<CharacterInputSystem>().InputInfo.CharacterInformation.position
                };
                return _last;
            }
        }
    }
}
