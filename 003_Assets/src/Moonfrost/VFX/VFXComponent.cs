/*
 * With a positive lifetime the effect destroys itself after that many seconds; otherwise it stays
 * until Destroy is called.
 */
using UnityEngine;

namespace Moonfrost.VFX
{
    public class VFXComponent : MonoBehaviour
    {
        [SerializeField] private float _lifetime;

        private void Start()
        {
            if (_lifetime > 0f)
            {
                Destroy(gameObject, _lifetime);
            }
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
