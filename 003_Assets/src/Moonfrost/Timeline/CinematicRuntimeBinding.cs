/*
 * Init does nothing when _puppet is non-null; otherwise it fetches the sibling PlayableDirector
 * and clears each output binding whose target type is HumanoidPuppet.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Moonfrost.Timeline
{
	[RequireComponent(typeof(PlayableDirector))]
	public class CinematicRuntimeBinding : MonoBehaviour
	{
		[SerializeField] private PlayableDirector _director;

		private HumanoidPuppet _puppet;
        
		public void Init()
		{
			if (_puppet != null)
				return;
            
			_director = GetComponent<PlayableDirector>();
            
			SetCinematicMovement();
		}
        
		private void SetCinematicMovement()
		{
			foreach (var playableBinding in _director.playableAsset.outputs)
			{
				if (playableBinding.outputTargetType == typeof(HumanoidPuppet))
				{
					_director.ClearGenericBinding(playableBinding.sourceObject);
				}
			}
		}
	}
}
