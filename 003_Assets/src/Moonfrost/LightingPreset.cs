/*
 * Data asset, created from the asset menu, that holds values for one lighting preset. These cover
 * main light, shadow, LUT, fog, character outline, light-rotation blending and saturation. It has
 * no behaviour of its own, so consumers read the public fields directly.
 */
using System;
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "ENV_LightingPreset_SO", menuName = "Moonfrost/Preproduction/Lighting Preset")]
    public class LightingPreset : ScriptableObject
    {
        [Header("Lighting")]
        [Space]
        public Vector3 MainLightDirection;
        public Color   MainLightColor;
        public float   MainLightIntensity;
        public float   ShadowStrength;
        public Texture2D Lut;
        /// <summary>
        /// No alpha and an HDR picker, so channel values above 1 are allowed.
        /// </summary>
        [ColorUsage(false, true)]
        public Color   ShadowColor;
        public Vector3 MainLightRotation2;


        [Header("Fog")]
        [Space]
        public float FogDistance;
        public float FogOffset;
        public Color FogColour;
        public Color LightFogColour;
        public Color LightFogOverlayColour;

        [Header("Characters")]
        [Space]
        public float OutLineMultiplyer;

        /// <summary>
        /// These initial values only apply to newly created assets.
        /// </summary>
        public bool RotateLightToNextPreset = true;
        /// <summary>
        /// Range limits the inspector slider to 0 to 1, and 0.5 is the starting value.
        /// </summary>
        [Range(0, 1)]
        public float LightRoationBias = 0.5f;

        [Header("Saturation")]
        [Space]

        [Range(0, 1)]
        public float MainLightSaturation = 1;
        [Range(0, 1)]
        public float AmbientLightSaturation = 1;
        [Range(0, 1)]
        public float AdditonalLightSaturation = 1;
        [Range(0, 1)]
        public float CharacterSaturation = 1;

    }
}
