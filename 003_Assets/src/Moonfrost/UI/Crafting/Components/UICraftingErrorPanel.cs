/*
 * Shows a crafting error message in a panel that hides itself after _hideTime real-time seconds,
 * or when pressed. The public ShowError picks the text. The private overload then restarts the
 * single hide coroutine held in _hideRoutine.
 */
namespace Moonfrost.UI.Crafting.Components
{
    using System.Collections;
    using Moonfrost.Crafting.Data.Objects.Modifications;
    using Moonfrost.Crafting.Workers;
    using Moonfrost.Crafting.Workers.Instances;
    using Moonfrost.Rewards.Data;
    using Moonfrost.Services;
    using Moonfrost.UI.Rewards;
    using UnityEngine;
    using TMPro;
    using Cysharp.Threading.Tasks;
    
    public class UICraftingErrorPanel : MonoBehaviour
    { 
        [SerializeField] 
        private GameObject _errorPanel;
        [SerializeField] 
        private TextMeshProUGUI _errorText;
        [SerializeField] 
        private float _hideTime = 2.5f;
        
        private Coroutine _hideRoutine;

        public async UniTaskVoid ShowError(CraftResult craftResult)
        {
            // The panel is activated before the message lookup is awaited, so it can briefly show
            // the previous text.
            _errorPanel.gameObject.SetActive(true);

            var errorText = craftResult.Message;
            var errorManagerMessage = await ServiceLocator.Active.Get<UIManager>().ErrorManager.GetCraftResultErrorMessage(craftResult.Result);
            // A non-empty ErrorManager message for this result code takes precedence over the
            // result's own Message.
            if (!string.IsNullOrEmpty(errorManagerMessage))
            {
                errorText = errorManagerMessage;
            }
            
            if (_errorText != null)
            {
                _errorText.text = errorText;
            }
            ShowError();
        }
        
        private void ShowError()
        {
            if (_hideRoutine != null)
            {
                // A second error restarts the countdown instead of running two timers side by
                // side.
                StopCoroutine(_hideRoutine);
            }
            _hideRoutine = StartCoroutine(HideRoutine());
        }

        public void OnPress()
        {
            HideError();
        }
        
        public void HideError()
        {
            if (_hideRoutine != null)
            {
                StopCoroutine(_hideRoutine);
                _hideRoutine = null;
            }
            _errorPanel.gameObject.SetActive(false);
        }   
        
        private IEnumerator HideRoutine()
        {
            // Counts real-time seconds, so the delay is not affected by Time.timeScale.
            yield return new WaitForSecondsRealtime(_hideTime);
            
            HideError();
        }
    }

}
