/*
 * Displays one notification's message by writing the given text into its text component.
 */
using TMPro;
using UnityEngine;

namespace Moonfrost
{
    public class GameplayNotificationItemView : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _text;


        public void Initialize(string text)
        {
            _text.text = text;
        }
    }
}
