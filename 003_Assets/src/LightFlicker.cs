/*
 * Varies a light's intensity between a minimum and maximum by sampling a curve over a repeating
 * timer, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Light))]
public class LightFlicker : MonoBehaviour
{
    [SerializeField] private float IntensityMin;
    [SerializeField] private float IntensityMax;
    [SerializeField] private float FlickerSpeed;
    [SerializeField] private AnimationCurve curve;

    private Light pLight;
    private float timer;
    private float randomAdd;

    private void Awake()
    {
        pLight = GetComponent<Light>();
    }

    private void Update()
    {
        if (timer < FlickerSpeed + randomAdd)
        {
            timer += Time.deltaTime;
        }
        else
        {
            timer = 0f;
            randomAdd = Random.Range(0f, FlickerSpeed / 2f);
        }
        
        // The timer runs to FlickerSpeed plus a random extra of up to half of it, so the curve is
        // sampled past 1; speed 2 with extra 0.6 reaches about 1.3.
        pLight.intensity = Mathf.Lerp(IntensityMin, IntensityMax, curve.Evaluate(timer / FlickerSpeed));
    }
}
