/*
 * Turns animation events on a character into footstep effects or forwarded named callbacks. Awake
 * resolves the map loader and caches its current map. The footstep entry points pick a toe joint
 * from the sibling CharacterPrefabData, and ProceedFootStep raycasts down from it, asks the map
 * for the space under the hit point and lets that space play the step effect.
 */
using System;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.Character
{
    [RequireComponent(typeof(CharacterPrefabData))]
    public class CharacterAnimationListener : MonoBehaviour
    {
        private MapLoader _mapLoader;
        private Map _currentMap;

        private CharacterPrefabData _prefabData;
        
        [SerializeField] private LayerMask _footstepLayerMask;

        /// <summary>
        /// Shared 4 by 4 grid footprint used to find the space under a footstep; its one shape
        /// spans cells (0,0) to (3,3), covering all sixteen cells of the bounds.
        /// </summary>
        private static AreaShape _shape = new AreaShape()
        {
            Bounds = new GridCoordinate(4, 4),
            BoundShapes = new CALVAREN.WorldMap.Data.Definitions.ShapeCoordinates[]
            {
                new CALVAREN.WorldMap.Data.Definitions.ShapeCoordinates(minCoordinate: GridCoordinate.zero,
                    maxCoordinate: new GridCoordinate(3,3))
            }
        };

        public Action<string> OnAnimationEvent;

        private void Awake()
        {
            _mapLoader = ServiceLocator.Active.Get<MapLoader>();
            _prefabData = GetComponent<CharacterPrefabData>();
            Init();
        }

        private void Init()
        {
            // The map is read only here, at Awake, so footsteps use whichever map the loader
            // reported at that moment.
            _currentMap = _mapLoader.MapToUse;
        }

        private void ProceedFootStep(Vector3 position, bool run)
        {
            // Casts from one unit above the toe straight down for up to 5 units, so a toe slightly
            // below the surface still finds it; only layers in _footstepLayerMask count, and no
            // hit means no effect.
            if (!Physics.Raycast(new Ray(position + Vector3.up, Vector3.down), out var hit, 5.0f, _footstepLayerMask))
            {
                return;
            }

            var surfaceEffectSpawner = _currentMap.FindSpaceAt(hit.point, _shape);
            if (surfaceEffectSpawner != null)
            {
                surfaceEffectSpawner.OnSteppedOnto(hit.point, transform.rotation, run);
            }
        }

        public void FootStepWalk(int paramFootLeftRight_)
        {
            // An argument of -1 selects the left toe; every other value, such as 0 or 1, selects
            // the right toe.
            ProceedFootStep((paramFootLeftRight_ == -1 ? _prefabData.JointLeftToes.position : _prefabData.JointRightToes.position),
                false);
        }
        
		public void FootStepRun(int paramFootLeftRight_)
        {
            ProceedFootStep((paramFootLeftRight_ == -1 ? _prefabData.JointLeftToes.position : _prefabData.JointRightToes.position),
                true);
        }

        /// <summary>
        /// Animation callback event
        /// These are triggered from animation events inside of the animation files 
        /// With these we can initiate interactions like when we give an item away or play a sound
        /// </summary>
        /// <param name="eventName">Name of the event is passed as a string</param>
        public void AnimationCallbackEvent(string eventName)
		{
			OnAnimationEvent?.Invoke(eventName);
		}

		public void ShouldPlayWateringEffect()
		{

		}
		
		public void ShouldPlayHoeingEffect()
		{

		}
    }
}
