/*
 * Base for debug hotkeys: each frame it polls the serialized key and calls OnKeyPressed on the
 * frame the key goes down.
 */
using UnityEngine;

namespace Moonfrost.DebugUtils
{
    public abstract class DebugHotkey : DebugUIElement
    {
        [SerializeField] private KeyCode m_key;

        private void Update()
        {
            if (UnityEngine.Input.GetKeyDown(m_key))
                OnKeyPressed();
        }

        protected abstract void OnKeyPressed();
    }
}
