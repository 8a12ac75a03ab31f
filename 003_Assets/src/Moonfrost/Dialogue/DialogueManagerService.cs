/*
 * Game service that owns the Pixel Crushers dialogue controller and opens conversations in a
 * dialogue UI screen. Initialize loads a DialogueConfig asset, uses its DialogueManagerRef to load
 * and instantiate the controller prefab, then reports true. StartConversation has UIManager load
 * the dialogue screen with a payload carrying the controller, the conversation name and the
 * completion callback. The screen's load and close events set and clear the cached view. Destroy
 * destroys the controller object and then releases both the config and the controller asset, so
 * StartConversation needs Initialize to have finished first.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.Data.DataLoading;
using Moonfrost.Services;
using Moonfrost.UI;
using Moonfrost.UI.Screens.Dialogue;
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace Moonfrost.Dialogue
{
    public class DialogueManagerService : IGameService
    {
        public string Name => "DialogueManagerInitializer";

        private const string kDialogueConfigPath = "Moonfrost/Dialogue/DialogueConfig";
        
        /// <summary>
        /// Config loaded in Initialize. It supplies the controller prefab reference and the
        /// dialogue screen definition.
        /// </summary>
        private DialogueConfig _dialogueConfig;
        private SimpleConfigSODataLoader<DialogueConfig> _dialogueConfigLoader;

        private DialogueSystemController _dialogueSystemController;
        private Common.ObjectPooling.GameObjectLoaders.AddressableRefObjectLoader<DialogueSystemController> _dialogueSystemControllerLoader;
        
        private UIScreenLoader _dialogueScreenLoader;
        private UIDialogueView _dialogueView;

        public void Initialize(Action<bool> callback)
        {
            InitializeAsync(callback).Forget();
        }

        public void StartConversation(string conversationName, Action completedCallback = null)
        {
            // A null view means no dialogue screen has finished loading, so a new screen is
            // requested with the conversation in its payload.
            if (_dialogueView == null)
            {
                var uiManager = ServiceLocator.Active.Get<UIManager>();
                var dialogueViewPayload = new UIDialogueViewPayload(_dialogueSystemController, 
                                                                      conversationName,
                                                                      completedCallback);
                _dialogueScreenLoader = uiManager.LoadScreen(_dialogueConfig.DialogueUIDefinition, dialogueViewPayload);
                // The view is cached only when loading completes, and both fields are cleared when
                // the screen closes.
                _dialogueScreenLoader.OnLoaded += OnDialogueScreenLoaded;
                _dialogueScreenLoader.OnClosed += OnDialogueScreenClosed;
            }
            else
            {
                // With a screen open, the running conversation is stopped first. The recursive
                // call then opens the new screen through the first branch once
                // OnDialogueScreenClosed has cleared _dialogueView.
                _dialogueSystemController.StopConversation();
                StartConversation(conversationName, completedCallback);
            }
        }

        private void OnDialogueScreenLoaded(UIScreenLoader screenLoader)
        {
            // The as cast leaves _dialogueView null if the loaded screen is not a UIDialogueView.
            _dialogueView = screenLoader.ScreenView as UIDialogueView;
        }
        
        private void OnDialogueScreenClosed(UIScreenLoader screenLoader)
        {
            _dialogueScreenLoader = null;
            _dialogueView = null;
        }

        async UniTaskVoid InitializeAsync(Action<bool> callback)
        {
            _dialogueConfigLoader = new SimpleConfigSODataLoader<DialogueConfig>();
            _dialogueConfig = await _dialogueConfigLoader.GetAsync(kDialogueConfigPath);
            _dialogueSystemControllerLoader = new Common.ObjectPooling.GameObjectLoaders.AddressableRefObjectLoader<DialogueSystemController>(_dialogueConfig.DialogueManagerRef);

            // The prefab is loaded and then copied into the scene. That copy's controller runs
            // every conversation.
            var dialogueManagerObject = MonoBehaviour.Instantiate(await _dialogueSystemControllerLoader.LoadAsset());
            if (dialogueManagerObject != null)
            {
                _dialogueSystemController = dialogueManagerObject.GetComponent<DialogueSystemController>();
                _dialogueSystemController.interruptActiveConversations = true;
            }
            
            // Reports true even when no controller was created, since this line runs outside the
            // if.
            callback.Invoke(true);
        }

        public void Destroy()
        {
            if (_dialogueSystemController != null)
            {
                // Destroys the instantiated controller object before its source asset is unloaded
                // below.
                Common.ObjectPooling.GameObjectDefaultFactory.DestroyComponentObject(_dialogueSystemController);
            }

            // The config goes back through the same loader that loaded it.
            _dialogueConfigLoader.Release(_dialogueConfig);
            _dialogueSystemControllerLoader.UnloadAsset();
        }
    }
}
