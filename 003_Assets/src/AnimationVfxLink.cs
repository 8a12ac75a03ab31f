/*
 * Starts one of two inspector-assigned particle systems on request, one per effect, through
 * parameterless public methods.
 */
using UnityEngine;

public class AnimationVfxLink : MonoBehaviour
{
 
    [SerializeField] private ParticleSystem _wateringEffect;
    [SerializeField] private ParticleSystem _hoeingEffect;

    public void ShouldPlayWateringEffect()
    {
        _wateringEffect.Play();
    }
    public void ShouldPlayHoeingEffect()
    {
        _hoeingEffect.Play();
    }
    
}
