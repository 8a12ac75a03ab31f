/*
 * Scriptable object describing one rarity: its name, which also serves as its id, its sort order,
 * star count, audio delay, drop multipliers, VFX, and audio configs for spawn, bounce and pickup.
 * The group attribute files it under the Rarity data group.
 */
using UnityEngine;

using Moonfrost.Audio.Data;
using Moonfrost.VFX;
using MFAttributes;

namespace Moonfrost.Items.Data
{
    [CreateAssetMenu(fileName = "RarityDefinitions", menuName = "Moonfrost/Data/RarityDefinition")]
	[StaticDataGroup(kDataGroupName)]
    public class RarityDefinition : ScriptableObject, Moonfrost.Data.IIdentifiable<string>, IOrderable
    {
	    public const string kDataGroupName = "Rarity";
	    
	    public string RarityName;
	    public int RarityOrder;
	    public int RarityStarCount;
	    public float RarityAudioDelay;
	    /// <summary>
	    /// Both multipliers default to one on each axis, which leaves a value unchanged when it is
	    /// multiplied.
	    /// </summary>
	    public Vector3 RarityDropRadiusMultiplier = Vector3.one;
	    public Vector3 RarityDropDownForceMultiplier = Vector3.one;
    	
	    public VFXAssetReference RarityVfx;
	    public AudioSFXConfigBase SpawnAudioConfig;
	    public AudioSFXConfigBase BounceAudioConfig;
	    public AudioSFXConfigBase PickupAudioConfig;
	    
	    #region Data.IIdentifiable
	    /// <summary>
	    /// Rarities are identified by name, so two definitions with the same RarityName share an
	    /// id.
	    /// </summary>
	    public string Id => RarityName;
	    #endregion

	    #region IOrderable
	    /// <summary>
	    /// Sort position comes from RarityOrder.
	    /// </summary>
	    public int OrderIndex => RarityOrder;
	    #endregion
    }
}
