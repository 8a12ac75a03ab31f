/*
 * Defines sound-effect settings stored as ScriptableObject assets and loaded through Addressables.
 * The abstract base holds a mixer output, volume and pitch values, and an Id taken from the
 * asset's name; subclasses only decide where the clip comes from. One subclass serializes a single
 * clip, and the other makes a weighted random pick from a list each time the clip is read. An
 * asset reference type and a loader subclass connect these assets to the Addressables path, name
 * template and label. An older plain serializable settings class is kept alongside them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.AddressableAssets;
using CALVAREN.RandomChoice;
using Moonfrost.Data;

namespace Moonfrost.Audio.Data
{
	[MFAttributes.StaticDataGroup("Moonfrost.AudioSFXConfig", true, "AudioSFXConfig")]
	public abstract class AudioSFXConfigBase : ScriptableObject, IIdentifiable<string>
	{
		/// <summary>
		/// The subclasses' StaticDataGroup attributes use these constants, so they must stay equal
		/// to the literal strings in the attribute on this base class.
		/// </summary>
		public const string DATA_GROUP = "Moonfrost.AudioSFXConfig";
		public const string DATA_LABEL = "AudioSFXConfig";

		public abstract AudioClip Clip { get; }
		public AudioMixerGroup Output;

		/// <summary>
		/// Id is the asset's object name, so renaming the asset changes its identifier.
		/// </summary>
		public string Id => name;
		public Vector2 Volume = Vector2.one;
		public Vector2 Pitch = Vector2.one;
	}

	[MFAttributes.StaticDataGroup(
		AudioSFXConfigBase.DATA_GROUP,
		true,
		AudioSFXConfigBase.DATA_LABEL
	)]
	[CreateAssetMenu(fileName = "AudioSFXConfig", order = 1, menuName = "Moonfrost/Audio/AudioSFXConfig")]
	public class AudioSFXConfig : AudioSFXConfigBase
	{
		public override AudioClip Clip => _clip;
		[SerializeField]
		AudioClip _clip;
	}

	[MFAttributes.StaticDataGroup(
		AudioSFXConfigBase.DATA_GROUP,
		true,
		AudioSFXConfigBase.DATA_LABEL
	)]
	[CreateAssetMenu(fileName = "AudioSFXWeightedListConfig", order = 2, menuName = "Moonfrost/Audio/AudioSFXWeightedListConfig")]
	public class AudioSFXWeightedListConfig : AudioSFXConfigBase
	{
		/// <summary>
		/// Every read of Clip makes a new weighted pick, so two reads can return different clips;
		/// when the pick yields null, the null-conditional returns a null clip instead of throwing.
		/// </summary>
		public override AudioClip Clip => _options.RandomElementSmart()?.Option;
		[SerializeField]
		List<Moonfrost.Items.Components.WeightedAudioOption> _options;
	}

	[System.Serializable]
	public class AudioSFXConfigBaseReference : AssetReferenceT<AudioSFXConfigBase>
	{
		public AudioSFXConfigBaseReference(string guid) : base(guid) { }
	}

	public class AudioSFXConfigDataLoader : AddressablesSODataLoader<AudioSFXConfigBase, string>
	{
		const string DEFAULT_PATH = "Moonfrost/Moonfrost.AudioSFXConfig/";
		const string DEFAULT_TEMPLATE = "{0}_AudioSFXConfig";
		/// <summary>
		/// Same string as DATA_LABEL on the base class.
		/// </summary>
		const string DEFAULT_LABEL = "AudioSFXConfig";

		public AudioSFXConfigDataLoader() : base(DEFAULT_PATH, DEFAULT_TEMPLATE, DEFAULT_LABEL, 20) { }
	}

	[System.Serializable]
	public class AudioSFXConfigOld
	{
		public AudioClip Clip;
		public AudioMixerGroup Output;
		public bool UseGameObjectPosition;

		/// <summary>
		/// The range attribute only limits the inspector slider; code can still assign values
		/// outside 0 to 1.
		/// </summary>
		[Range(0, 1)]
		public float Volume = 1;
	}
}
