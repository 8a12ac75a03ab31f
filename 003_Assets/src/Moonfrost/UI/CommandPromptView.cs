/*
 * Shows two prompts: an interact prompt that floats on screen over the current interact target,
 * and a command text that lists the click actions for that target and for the equipped hotbar
 * item. Initialize fills the argument dictionaries that the localized strings format from, then
 * subscribes. Hotbar selection changes and target changes both run UpdateCommandPrompt, which
 * places the interact prompt and rewrites the arguments before refreshing the command string. The
 * string's StringChanged event is what finally writes the text. Pressing interact briefly swaps
 * the prompt image to a pressed sprite.
 */
using System.Collections.Generic;
using TMPro;
using Cysharp.Threading.Tasks;
using Moonfrost.Character;
using Moonfrost.CameraService;
using Moonfrost.Input;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using CALVAREN.Items.Data;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Moonfrost.UI
{
    public class CommandPromptView : UIScreenView
    {
        [SerializeField]
        TMP_Text _commandPromptText;
        [SerializeField]
        TMP_Text _interactPromptText;
        [SerializeField]
        RectTransform _interactPromptContainer;
        [SerializeField]
        Image _interactPromptImage;
        [SerializeField]
        Sprite _interactDefaultSprite;
        [SerializeField]
        Sprite _interactPressedSprite;
        [SerializeField]
        float _interactMinHighlightTime = 0.15f;
        [SerializeField]
        LocalizedString _commandPrompt;
        [SerializeField]
        LocalizedString _interactPrompt;
        [SerializeField]
        LocalizedString _useClickString;
        [SerializeField]
        LocalizedString _interactClickString;
        [SerializeField]
        LocalizedString _useString;
        [SerializeField]
        LocalizedString _interactString;
        [SerializeField]
        LocalizedString _interactWithString;
        [SerializeField]
        LocalizedString _separatorString;

        /// <summary>
        /// Static switch read on every update. When true, the prompt sits at the middle of the
        /// item's placement bounds; otherwise it sits at the far x/y extent, with no z offset.
        /// </summary>
        public static bool INTERACT_IN_CENTER;

        private Hotbar _hotbar;
        private PlayerCharacterTargeting _playerCharacterTargeting;
        private InputManager _inputManager;
        private CameraSystem _cameraSystemCache;
        /// <summary>
        /// Resolves the camera system on first use and caches it in _cameraSystemCache.
        /// </summary>
        private CameraSystem _cameraSystem
        {
            get
            {
                if (_cameraSystemCache == null)
                {
                    _cameraSystemCache = ServiceLocator.Active.Get<CameraSystem>();
                }

                return _cameraSystemCache;
            }
        }

        /// <summary>
        /// Argument tables bound to the localized strings in Subscribe. Their keys must match the
        /// placeholders those strings use, and values are overwritten in place rather than
        /// re-added.
        /// </summary>
        private Dictionary<string, string> _commandArguments = new Dictionary<string, string>();
        private Dictionary<string, string> _interactionArguments = new Dictionary<string, string>();

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            _hotbar = ServiceLocator.Active.Get<PlayerProfile>().Hotbar;
            _playerCharacterTargeting = ServiceLocator.Active.Get<PlayerCharacterTargeting>();
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            // Every key is added up front with an empty value so that later updates can assign
            // through the indexer; Add would throw on a second Initialize of the same instance.
            _commandArguments.Add("LeftClick", "");
            _commandArguments.Add("RightClick", "");
            _commandArguments.Add("InteractAction", "");
            _commandArguments.Add("UseAction", "");
            _commandArguments.Add("UseSeparator", "");
            _commandArguments.Add("InteractSeparator", "");
            _interactionArguments.Add("RightClick", "");
            _interactionArguments.Add("InteractAction", "");
            Subscribe();
            // The interaction arguments are not changed afterwards, so they are set once here and
            // the string is refreshed to push them into the text.
            _interactionArguments["RightClick"] = _interactClickString.GetLocalizedString();
            _interactionArguments["InteractAction"] = _interactString.GetLocalizedString();
            _interactPrompt.RefreshString();
        }

        private void Subscribe()
        {
            // Arguments are attached before StringChanged is hooked, so every string the event
            // delivers is formatted from these dictionaries.
            _commandPrompt.Arguments = new[] { _commandArguments };
            _commandPrompt.StringChanged += UpdateString;
            _interactPrompt.Arguments = new[] { _interactionArguments };
            _interactPrompt.StringChanged += UpdateInteractString;
            _hotbar.OnSelectionChanged += UpdateCommandPrompt;
            _playerCharacterTargeting.TargetingDataReader.OnTargetChanged += UpdateCommandPrompt;
            _inputManager.PlayerInputMap.OnInteractAction += HighlightPrompt;
        }

        private void UpdateString(string s)
        {
            _commandPromptText.text = s;
        }

        private void UpdateInteractString(string s)
        {
            // The interact text field may be left unassigned; in that case nothing is written.
            if (_interactPromptText == null)
            {
                return;
            }

            _interactPromptText.text = s;
        }

        private void UpdateCommandPrompt()
        {
            // With no interact target, the interact prompt is hidden in the else branch below.
            ITarget interactable = _playerCharacterTargeting.TargetingDataReader.GetInteractTarget();

            if (interactable != null)
            {
                Vector3 interactPosition = interactable.Position;

                // Offset by item's collider size
                StaticItem item = interactable as StaticItem;
                // Bounds are measured in entity grid cells, and multiplying by the grid size
                // constants turns them into world units. For example, with INTERACT_IN_CENTER set
                // and Bounds.x of 2, x moves by exactly one grid cell size.
                if (item != null && item.Definition != null && item.Definition.Placement != null)
                {
                    if (INTERACT_IN_CENTER)
                    {
                        interactPosition.x += item.Definition.Placement.AreaShape.Bounds.x / 2f * Moonfrost.WorldMap.MapTransforms.SIZE_ENTITY_GRID_XZ;
                        interactPosition.y += item.Definition.Placement.AreaShape.Bounds.y / 2f * Moonfrost.WorldMap.MapTransforms.SIZE_ENTITY_GRID_Y;
                        interactPosition.z += item.Definition.Placement.AreaShape.Bounds.z / 2f * Moonfrost.WorldMap.MapTransforms.SIZE_ENTITY_GRID_XZ;
                    }
                    else
                    {
                        interactPosition.x += item.Definition.Placement.AreaShape.Bounds.x * Moonfrost.WorldMap.MapTransforms.SIZE_ENTITY_GRID_XZ;
                        interactPosition.y += item.Definition.Placement.AreaShape.Bounds.y * Moonfrost.WorldMap.MapTransforms.SIZE_ENTITY_GRID_Y;
                    }
                }

                Vector2 interactPromptOffset = Vector2.zero;
                // The pixel offset component is looked up on the item's object, or else on the
                // target when it is a MonoBehaviour; otherwise the offset stays zero.
                GameObject targetObject  = item?.gameObject ?? (interactable as MonoBehaviour)?.gameObject;
                if (targetObject != null)
                {
                    InteractPromptOffsetComponent offsetComponent = targetObject.GetComponent<InteractPromptOffsetComponent>();
                    interactPromptOffset = offsetComponent != null ? offsetComponent.InteractPromptPixelsOffset : Vector2.zero;
                }

                // The prompt is positioned in a fixed 3840x2160 reference space, whatever the real
                // screen resolution.
                float width = 3840f;
                float height = 2160f;

                // Viewport coordinates run from 0 to 1 starting at the bottom left. Subtracting
                // 0.5 and scaling gives a position relative to the centre, so viewport (0.75, 0.5)
                // becomes (960, 0).
                Vector3 promptPosition = Camera.main.WorldToViewportPoint(interactPosition);
                promptPosition.z = 0.0f;

                promptPosition.x -= 0.5f;
                promptPosition.y -= 0.5f;

                promptPosition.x *= width;
                promptPosition.y *= height;

                // The pixel offset is scaled by (2 - zoom): at zoom 1 it applies unchanged, at
                // zoom 0 it doubles, and it shrinks to nothing as zoom nears 2.
                promptPosition.x += interactPromptOffset.x * (2.0f - _cameraSystem.GetZoom());
                promptPosition.y += interactPromptOffset.y * (2.0f - _cameraSystem.GetZoom());

                float promptWidth = _interactPromptContainer.rect.width;
                float promptHeight = _interactPromptContainer.rect.height;
                // Clamps the centre so the whole container stays inside the reference space. With
                // a prompt width of 200, x is kept within -1820..1820.
                promptPosition.x = Mathf.Max(promptPosition.x, -width / 2.0f + promptWidth / 2.0f);
                promptPosition.x = Mathf.Min(width / 2.0f - promptWidth / 2.0f, promptPosition.x);
                promptPosition.y = Mathf.Max(promptPosition.y, -height / 2.0f + promptHeight / 2.0f);
                promptPosition.y = Mathf.Min(height / 2.0f - promptHeight / 2.0f, promptPosition.y);

                _interactPromptContainer.gameObject.SetActive(true);
                _interactPromptContainer.anchoredPosition = promptPosition;
            }
            else
            {
                _interactPromptContainer.gameObject.SetActive(false);
            }

            // Arguments are rebuilt and the command string refreshed only while the command text
            // is shown.
            if (_commandPromptText.gameObject.activeSelf)
            {
                // Only BaseItem targets fill the interact part; any other target leaves those
                // placeholders empty.
                BaseItem item = interactable as BaseItem;
                if (item != null)
                {
                    LocalizedString interactActionPrompt = item.Definition.InteractActionPrompt;
                    // A missing or empty item prompt falls back to the generic interact-with
                    // string; the item name is passed as its format argument.
                    if (interactActionPrompt == null || interactActionPrompt.IsEmpty)
                    {
                        interactActionPrompt = _interactWithString;
                    }
                    _commandArguments["RightClick"] = _interactClickString.GetLocalizedString();
                    _commandArguments["InteractAction"] = interactActionPrompt.GetLocalizedString(item.Definition.Name);
                    _commandArguments["InteractSeparator"] = _separatorString.GetLocalizedString();
                }
                else
                {
                    _commandArguments["RightClick"] = "";
                    _commandArguments["InteractAction"] = "";
                    _commandArguments["InteractSeparator"] = "";
                }
                // The use part needs both a use target and an active slot whose definition is a
                // ClientItemAccessor.
                ClientItemAccessor equippedItem = _hotbar.GetActiveSlot()?.Definition as ClientItemAccessor;
                if (_playerCharacterTargeting.TargetingDataReader.GetUseTarget() != null && equippedItem != null)
                {
                    LocalizedString useActionPrompt = equippedItem.UseActionPrompt;
                    // Uses the same fallback as the interact prompt: a null or empty prompt
                    // becomes the generic use string.
                    useActionPrompt = useActionPrompt == null ? _useString : useActionPrompt.IsEmpty ? _useString : useActionPrompt;
                    _commandArguments["LeftClick"] = _useClickString.GetLocalizedString();
                    _commandArguments["UseAction"] = useActionPrompt.GetLocalizedString(equippedItem.Name);
                    _commandArguments["UseSeparator"] = _separatorString.GetLocalizedString();
                }
                else
                {
                    _commandArguments["LeftClick"] = "";
                    _commandArguments["UseAction"] = "";
                    _commandArguments["UseSeparator"] = "";
                }
                // Refreshing raises StringChanged, which reaches UpdateString and sets the visible
                // text.
                _commandPrompt.RefreshString();
            }
        }

        private void HighlightPrompt(bool navigateOnFail)
        {
            // The highlight only plays while the interact prompt is visible; navigateOnFail is not
            // used here.
            if (_interactPromptContainer.gameObject.activeSelf)
            {
                ShowHighlightedPrompt().Forget();
            }
        }

        /// <summary>
        /// Each press starts its own timer, and each timer restores the default sprite when it ends
        /// after _interactMinHighlightTime seconds.
        /// </summary>
        private async UniTaskVoid ShowHighlightedPrompt()
        {
            _interactPromptImage.sprite = _interactPressedSprite;
            await UniTask.WaitForSeconds(_interactMinHighlightTime);
            _interactPromptImage.sprite = _interactDefaultSprite;
        }
    }
}
