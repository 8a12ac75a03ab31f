/*
 * Holds the build-mode sounds: single clips for mode events, and tag-keyed lists for placing
 * items, walls, floors and doors and for painting. Item lookups match both material and size ids.
 * Wall, floor, painting and door lookups pass a null size. Every lookup goes through Find and
 * returns null when no entry matches, so callers must allow for no sound.
 */
using System.Collections.Generic;
using Moonfrost.Audio.Data;
using Moonfrost.Data;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Services.Gameplay
{
	/// <summary>Sounds of build mode; placing and painting sounds are picked by the item's material (and size) tag id.</summary>
	[System.Serializable]
	public class BuildModeAudioConfig
	{
		/// <summary>
		/// One list entry; an empty MaterialTag or SizeTag makes that part match any requested
		/// value.
		/// </summary>
		[System.Serializable]
		public class TaggedSFX
		{
			public string MaterialTag;
			public string SizeTag;
			public AudioSFXConfigBase SFX;
		}

		[field: SerializeField] public AudioSFXConfigBase BuildModeActivatedSFX { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase BuildModeDeactivatedSFX { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase ItemSelectedSFX { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase ItemRotatedSFX { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase ItemStoredSFX { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase InvalidPlacementSFX { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase OnDemolishConfirmSFX { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase OnDemolishSelectionStartSFX { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase OnDemolishUnselectionStartSFX { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase OnDemolishSelectionAreaIncreaseSfx { get; private set; }
		[field: SerializeField] public AudioSFXConfigBase OnDemolishSelectionAreaDecreaseSFX { get; private set; }

		[SerializeField] private List<TaggedSFX> _itemPlacedSFX = new();
		[SerializeField] private List<TaggedSFX> _wallPlacedSFX = new();
		[SerializeField] private List<TaggedSFX> _wallPaintingSFX = new();
		[SerializeField] private List<TaggedSFX> _floorPlacedSFX = new();
		[SerializeField] private List<TaggedSFX> _floorPaintingSFX = new();
		[SerializeField] private List<TaggedSFX> _doorPlacedSFX = new();

		public AudioSFXConfigBase GetItemPlacedSFX(ItemMaterialTag materialTag, ItemSizeTag sizeTag) =>
			Find(_itemPlacedSFX, IdOf(materialTag), IdOf(sizeTag));

		public AudioSFXConfigBase GetWallPlacedSFX(string materialTag) => Find(_wallPlacedSFX, materialTag, null);
		public AudioSFXConfigBase GetWallPaintingSFX(string materialTag) => Find(_wallPaintingSFX, materialTag, null);
		public AudioSFXConfigBase GetFloorPlacedSFX(string materialTag) => Find(_floorPlacedSFX, materialTag, null);
		public AudioSFXConfigBase GetFloorPaintingSFX(string materialTag) => Find(_floorPaintingSFX, materialTag, null);
		public AudioSFXConfigBase GetDoorPlacedSFX(string materialTag) => Find(_doorPlacedSFX, materialTag, null);

		/// <summary>
		/// A null tag gives a null id; otherwise the id is read through the
		/// IIdentifiable&lt;string&gt; interface.
		/// </summary>
		private static string IdOf(Tag tag) => tag == null ? null : ((IIdentifiable<string>)tag).Id;

		// The entry matching material and size; an entry with an empty tag matches anything (the fallback).
		private static AudioSFXConfigBase Find(List<TaggedSFX> entries, string materialTag, string sizeTag)
		{
			// First matching entry that is not exact; an empty list or no match returns null.
			AudioSFXConfigBase fallback = null;
			foreach (var entry in entries)
			{
				// Empty and null tags both count as wildcards.
				bool materialAny = string.IsNullOrEmpty(entry.MaterialTag);
				bool sizeAny = string.IsNullOrEmpty(entry.SizeTag);
				// A requested null material never equals a non-empty entry tag, so only
				// material-wildcard entries can match it.
				if ((materialAny || entry.MaterialTag == materialTag) && (sizeAny || entry.SizeTag == sizeTag))
				{
					// Exact means a specific material plus either a specific size or no size
					// requested. For "wood"/"small" with entries {"",""}, {"wood",""},
					// {"wood","small"}: the first becomes the fallback, the second is skipped as
					// inexact, and the third is returned.
					if (!materialAny && (!sizeAny || sizeTag == null))
					{
						return entry.SFX;
					}

					// Only the first inexact match is kept. Without the exact entry above, {"",""}
					// would win over {"wood",""} because it comes first.
					fallback ??= entry.SFX;
				}
			}

			return fallback;
		}
	}
}
