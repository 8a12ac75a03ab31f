/*
 * Builds the game's input action asset in code: the constructor creates an empty asset with three
 * maps, and each SetCallbacks overload then adds that map's actions and wires them to the given
 * handler object. Every action sends its started, performed and canceled phases to one handler
 * method, so handlers must check the phase themselves. No bindings are added in this class.
 */
using System;
using UnityEngine.InputSystem;

// The game's input actions: the Player, BuildMode and UI maps with one callback interface each.
public class MoonfrostInputScheme
{
    public interface IPlayerActions
    {
        void OnMove(InputAction.CallbackContext context);
        void OnSprint(InputAction.CallbackContext context);
        void OnUse(InputAction.CallbackContext context);
        void OnInteract(InputAction.CallbackContext context);
        void OnPointerClick(InputAction.CallbackContext context);
        void OnUseCommandToggle(InputAction.CallbackContext context);
        void OnPoint(InputAction.CallbackContext context);
        void OnZoom(InputAction.CallbackContext context);
        void OnHotbarScroll(InputAction.CallbackContext context);
        void OnHotbarSlot(InputAction.CallbackContext context);
        void OnResetPlayerPosition(InputAction.CallbackContext context);
        void OnTeleportSpawn(InputAction.CallbackContext context);
    }

    public interface IBuildModeActions
    {
        void OnCancel(InputAction.CallbackContext context);
        void OnMouseClick(InputAction.CallbackContext context);
        void OnMove(InputAction.CallbackContext context);
        void OnRotateItem(InputAction.CallbackContext context);
        void OnZoom(InputAction.CallbackContext context);
        void OnDelete(InputAction.CallbackContext context);
        void OnMousePress(InputAction.CallbackContext context);
        void OnMouseRelease(InputAction.CallbackContext context);
        void OnHeightChange(InputAction.CallbackContext context);
        void OnPoint(InputAction.CallbackContext context);
    }

    public interface IUIActions
    {
        void OnBack(InputAction.CallbackContext context);
        void OnToggleBuildMode(InputAction.CallbackContext context);
        void OnOpenInventory(InputAction.CallbackContext context);
        void OnContextualKey1(InputAction.CallbackContext context);
        void OnPoint(InputAction.CallbackContext context);
    }

    /// <summary>
    /// Ten actions, Hotbar1 to Hotbar10, all report to the single OnHotbarSlot handler, which must
    /// tell slots apart by context.action.name.
    /// </summary>
    public const int HotbarSlotCount = 10;

    public InputActionAsset asset { get; }
    public InputActionMap Player { get; }
    public InputActionMap BuildMode { get; }
    public InputActionMap UI { get; }

    public MoonfrostInputScheme()
    {
        // ScriptableObject.CreateInstance makes an asset at runtime rather than loading one from
        // the project.
        asset = UnityEngine.ScriptableObject.CreateInstance<InputActionAsset>();
        asset.name = "MoonfrostInputScheme";
        Player = asset.AddActionMap("Player");
        BuildMode = asset.AddActionMap("BuildMode");
        UI = asset.AddActionMap("UI");
    }

    /// <summary>
    /// Call each overload once per instance and while the map is disabled: the Input System rejects
    /// adding an action to an enabled map or under a name the map already holds.
    /// </summary>
    public void SetCallbacks(IPlayerActions callbacks)
    {
        // Value actions report as the control's value changes, while Button actions follow press
        // and release.
        Add(Player, "Move", InputActionType.Value, callbacks.OnMove);
        Add(Player, "Sprint", InputActionType.Button, callbacks.OnSprint);
        Add(Player, "Use", InputActionType.Button, callbacks.OnUse);
        Add(Player, "Interact", InputActionType.Button, callbacks.OnInteract);
        Add(Player, "PointerClick", InputActionType.Button, callbacks.OnPointerClick);
        Add(Player, "UseCommandToggle", InputActionType.Button, callbacks.OnUseCommandToggle);
        // PassThrough skips the start and disambiguation logic, so every pointer change reaches
        // OnPoint as performed.
        Add(Player, "Point", InputActionType.PassThrough, callbacks.OnPoint);
        Add(Player, "Zoom", InputActionType.Value, callbacks.OnZoom);
        Add(Player, "HotbarScroll", InputActionType.Value, callbacks.OnHotbarScroll);
        // Slot numbers run from 1 through HotbarSlotCount inclusive.
        for (int slot = 1; slot <= HotbarSlotCount; slot++)
        {
            Add(Player, "Hotbar" + slot, InputActionType.Button, callbacks.OnHotbarSlot);
        }
        Add(Player, "ResetPlayerPosition", InputActionType.Button, callbacks.OnResetPlayerPosition);
        Add(Player, "TeleportSpawn", InputActionType.Button, callbacks.OnTeleportSpawn);
    }

    public void SetCallbacks(IBuildModeActions callbacks)
    {
        Add(BuildMode, "Cancel", InputActionType.Button, callbacks.OnCancel);
        Add(BuildMode, "MouseClick", InputActionType.Button, callbacks.OnMouseClick);
        Add(BuildMode, "Move", InputActionType.Value, callbacks.OnMove);
        Add(BuildMode, "RotateItem", InputActionType.Button, callbacks.OnRotateItem);
        Add(BuildMode, "Zoom", InputActionType.Value, callbacks.OnZoom);
        Add(BuildMode, "Delete", InputActionType.Button, callbacks.OnDelete);
        Add(BuildMode, "MousePress", InputActionType.Button, callbacks.OnMousePress);
        Add(BuildMode, "MouseRelease", InputActionType.Button, callbacks.OnMouseRelease);
        Add(BuildMode, "HeightChange", InputActionType.Value, callbacks.OnHeightChange);
        Add(BuildMode, "Point", InputActionType.PassThrough, callbacks.OnPoint);
    }

    public void SetCallbacks(IUIActions callbacks)
    {
        Add(UI, "Back", InputActionType.Button, callbacks.OnBack);
        Add(UI, "ToggleBuildMode", InputActionType.Button, callbacks.OnToggleBuildMode);
        Add(UI, "OpenInventory", InputActionType.Button, callbacks.OnOpenInventory);
        Add(UI, "ContextualKey1", InputActionType.Button, callbacks.OnContextualKey1);
        Add(UI, "Point", InputActionType.PassThrough, callbacks.OnPoint);
    }

    private static void Add(InputActionMap map, string name, InputActionType type, Action<InputAction.CallbackContext> callback)
    {
        InputAction action = map.AddAction(name, type);
        // A button press typically gives started then performed, and the release gives canceled,
        // all to this one callback.
        action.started += callback;
        action.performed += callback;
        action.canceled += callback;
    }
}
