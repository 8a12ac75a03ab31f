/*
 * Shows a call-to-action marker on a creature while it can be interacted with. Start finds the
 * owning creature and starts a loop that re-checks availability once a second and toggles the
 * marker objects. OnDestroy clears the flag that ends the loop.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using Moonfrost.Creatures;

namespace Moonfrost
{
    public class CallToActionComponent : MonoBehaviour
    {
        //IMPLEMENTATION
        private void Start()
        {
            // Looked up on this object and its parents.
            _owner = GetComponentInParent<ICreature>();
            _isRunning = true;
            UpdateState().Forget();
        }

        private void OnDestroy()
        {
            // The loop sees this after its current one-second wait and exits.
            _isRunning = false;
        }

        async private UniTaskVoid UpdateState()
        {
            while (_isRunning)
            {
                // Available only when an interaction is valid and not already in progress.
                if (_owner.HasValidInteraction(out bool isInteracting) && !isInteracting)
                {
                    _state = CTAState.Available;
                }
                else
                {
                    _state = CTAState.Unavailable;
                }

                UpdateVisibility(_state);
                await UniTask.WaitForSeconds(1f);
            }
        }

        private void UpdateVisibility(CTAState state)
        {
            _availableCTA.SetActive(state == CTAState.Available);
            // The unavailable marker is switched off on every pass, whatever the state.
            _unavailableCTA.SetActive(false);
        }

        //EDITOR EXPOSED
        [SerializeField] private GameObject _availableCTA;
        [SerializeField] private GameObject _unavailableCTA;

        private ICreature _owner;
        bool _isRunning;
        private CTAState _state = CTAState.Available;
    }
}
