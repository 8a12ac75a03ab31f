/*
 * Weather element that drives two ambient audio tracks through the audio manager it fetches from
 * the service locator. Enable plays a weighted-random option on the main track and starts the
 * locking track when one is named. Enable must run first, since only it sets the manager that
 * Disable and SetStrength use.
 */
using System.Collections.Generic;
using CALVAREN.RandomChoice;
using Moonfrost.AudioSystem;
using Moonfrost.Items.Components;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.Climates
{
	//element which starts and stops sepcified ambient sounds
	public class AmbientSoundWeatherElement : WeatherElement
	{
		[FormerlySerializedAs("_ambientTrack")] [SerializeField] private string _lockingAmbientTrack;
		[SerializeField] private string _ambientTrack;
		[SerializeField] private List<WeightedAudioOption> _options = new List<WeightedAudioOption>();

		private AmbientAudioManager _audioManager;

		public override void Enable()
		{
			base.Enable();

			_audioManager = ServiceLocator.Active.Get<AudioManager>().Ambient;

			_audioManager.PlayOnAmbientTrack(_ambientTrack, _options.RandomElementSmart().Option);
			//make locking ambient track either stop or start playing
			_audioManager.SetAmbientTrackStatus(_lockingAmbientTrack, !string.IsNullOrEmpty(_lockingAmbientTrack));
		}
		
		public override void Disable()
		{
			base.Disable();

			//make it opposite
			_audioManager.SetAmbientTrackStatus(_lockingAmbientTrack, string.IsNullOrEmpty(_lockingAmbientTrack));
		}

		//sets the strength according to the %
		public override void SetStrength(float value)
		{
			base.SetStrength(value);

			if (!string.IsNullOrEmpty(_lockingAmbientTrack))
			{
				// Crossfade: the locking track gets the remainder, so strength 0.3 gives it 0.7
				// and the main track 0.3.
				_audioManager.SetAmbientTrackVolume(_lockingAmbientTrack, 1 - value);
			}

			_audioManager.SetAmbientTrackVolume(_ambientTrack, value);
		}
	}
}
