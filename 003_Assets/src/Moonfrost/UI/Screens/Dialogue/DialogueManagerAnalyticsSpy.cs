/*
 * Awake caches the EventBus from the active service locator; OnConversationLine then wraps each
 * Subtitle it receives in a DialogueLineEventArgs and publishes it on that bus.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace Moonfrost.UI.Screens.Dialogue
{
    /// <summary>
    /// Publishes an event for each conversation line shown.
    /// </summary>
    internal class DialogueManagerAnalyticsSpy : MonoBehaviour
    {
        private EventBus _eventBus;

        private void Awake()
        {
            _eventBus = Moonfrost.Services.ServiceLocator.Active.Get<EventBus>();
        }

        private void OnConversationLine(Subtitle subtitle)
        {
            _eventBus.Publish(new GameEvent.DialogueLineEventArgs(subtitle));
        }
    }
}
