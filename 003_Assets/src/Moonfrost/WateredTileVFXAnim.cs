/*
 * Fades the mesh's material colour through a gradient over one second of game time, then disables
 * itself so Update stops running.
 */
using UnityEngine;

namespace Moonfrost
{
    public class WateredTileVFXAnim : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer _meshRenderer;
        [SerializeField]
        private Gradient _gradient;
        
        private Material _material;
        private float _elapsedTime = 0f;

        private void Start()
        {
            // Reading .material gives this renderer its own material instance, so the colour
            // change leaves other renderers that share the asset untouched.
            _material = _meshRenderer.material;
            _material.color = _gradient.Evaluate(0f);
        }

        private void Update()
        {
            _elapsedTime += Time.deltaTime;

            _material.color = _gradient.Evaluate(Mathf.Min(_elapsedTime, 1f));

            if(_elapsedTime > 1f)
            {
                this.enabled = false;
            }
        }
    }

}
