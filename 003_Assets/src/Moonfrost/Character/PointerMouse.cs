/*
 * Turns the mouse cursor into world targets through the camera system's targeting. The ground
 * point falls back to a level plane at the character's height. The map space there is found with
 * the equipped item's targeting shape, and any targetable collider under the cursor is picked up
 * too. TargetHolder builds a fresh holder on each read but returns the previous instance when
 * every compared field matches, so the reference changes only when what is pointed at changes. The
 * pointer is active only while a mouse exists, a camera targeting is registered and the UI does
 * not block player input.
 */
using Moonfrost.CameraService;
using Moonfrost.Services;
using Moonfrost.UI;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Moonfrost.Character
{
    // Points where the mouse is over the world: the tile under it and the targetable object under it.
    public class PointerMouse : IPointerProvider
    {
        private readonly PlayerEquipmentMediator _equipmentMediator;
        private readonly CursorUtility _cursorUtility;
        private readonly IUIStatusProvider _uiStatusProvider;
        private PointerTargetHolder _last;

        public PointerMouse(PlayerEquipmentMediator equipmentMediator, CursorUtility cursorUtility, IUIStatusProvider uiStatusProvider)
        {
            _equipmentMediator = equipmentMediator;
            _cursorUtility = cursorUtility;
            _uiStatusProvider = uiStatusProvider;
        }

        /// <summary>
        /// A null UI status provider counts as not blocking.
        /// </summary>
        public bool IsActive => Mouse.current != null && ServiceLocator.Active.Get<CameraSystem>()?.Targeting != null
            && (_uiStatusProvider == null || !_uiStatusProvider.IsPlayerInputBlocked);

        public Vector3? WorldPosition
        {
            get
            {
                CameraInputTargeting targeting = ServiceLocator.Active.Get<CameraSystem>()?.Targeting;
                if (targeting == null)
                {
                    return null;
                }
                // The ground hit is preferred; the plane projection is used only when
                // GetGroundUnderCursor reports no hit.
                if (targeting.GetGroundUnderCursor(out Vector3 ground))
                {
                    return ground;
                }
                // The plane sits at the character's y, so the point stays level with the
                // character. With no character system the height is 0. If the plane projection
                // also fails, the result is null.
                float height = CharacterPosition.y;
                return targeting.GetPlaneLevelGroundUnderCursor(height, out Vector3 onPlane) ? onPlane : null;
            }
        }

        public PointerTargetHolder TargetHolder
        {
            get
            {
                // A new holder is built on each read; its CollisionFinder is never set here.
                PointerTargetHolder holder = new PointerTargetHolder();
                holder.CharacterPosition = CharacterPosition;
                Vector3? position = WorldPosition;
                if (position.HasValue)
                {
                    holder.PreciseGroundTarget = position.Value;
                    Map map = ServiceLocator.Active.Get<MapLoader>()?.MapToUse;
                    if (map != null)
                    {
                        // GroundTarget stays null when there is no position or no loaded map.
                        holder.GroundTarget = map.FindSpaceAt(position.Value, _equipmentMediator.TargetingConfig.Shape);
                    }
                }

                CameraInputTargeting targeting = ServiceLocator.Active.Get<CameraSystem>().Targeting;
                // The ITarget is looked up on the hit collider or its parents. If none is found,
                // both UseTarget and InteractionTarget end up null before the ground fallback
                // below.
                if (targeting.GetTargetableUnderCursor(out RaycastHit hit) && hit.collider != null)
                {
                    ITarget target = hit.collider.GetComponentInParent<ITarget>();
                    holder.UseTarget = target;
                    holder.InteractionTarget = target;
                }

                // A null TargetsGround counts as false.
                bool targetsGround = _equipmentMediator.TargetingConfig.TargetsGround ?? false;
                // Ground-targeting items always use the ground space; other items fall back to it
                // only when nothing targetable is under the cursor. Example: with TargetsGround
                // false and a targetable object under the cursor, UseTarget is that object and
                // shouldSelectUseTarget is true, so SetSelected highlights it. With TargetsGround
                // true, UseTarget is the ground space and is not selected, but the object is still
                // selected as InteractionTarget.
                if (targetsGround || holder.UseTarget == null)
                {
                    holder.UseTarget = holder.GroundTarget;
                }
                holder.shouldSelectUseTarget = !targetsGround;

                // Returning the stored instance on a value match means an unchanged pointer yields
                // the same reference across reads.
                if (_last != null && Same(holder, _last))
                {
                    return _last;
                }
                _last = holder;
                return holder;
            }
        }

        /// <summary>
        /// Falls back to the origin when the input system, its info or its character information is
        /// missing.
        /// </summary>
        private static Vector3 CharacterPosition
        {
            get
            {
                CharacterInputSystem input = ServiceLocator.Active.Get<CharacterInputSystem>();
                return input?.InputInfo?.CharacterInformation?.position ?? Vector3.zero;
            }
        }

        /// <summary>
        /// Targets are compared by reference. Vectors use Unity's Vector3 equality, which treats
        /// nearly equal points as equal.
        /// </summary>
        private static bool Same(PointerTargetHolder a, PointerTargetHolder b)
        {
            return a.GroundTarget == b.GroundTarget && a.UseTarget == b.UseTarget && a.InteractionTarget == b.InteractionTarget
                && a.PreciseGroundTarget == b.PreciseGroundTarget && a.CharacterPosition == b.CharacterPosition
                && a.shouldSelectUseTarget == b.shouldSelectUseTarget;
        }
    }
}
