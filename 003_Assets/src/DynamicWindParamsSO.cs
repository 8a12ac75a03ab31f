/*
 * Asset type holding three wind tuning values, created from the editor's Create menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GEN_DynamicWind_Anim_SO.asset", menuName = "Moonfrost/Wind Definition")]
public class DynamicWindParamsSO: ScriptableObject {
    public float DynamicWindRange;
    public float DynamicWindStrength;
    public float DynamicWindDuration;
}
