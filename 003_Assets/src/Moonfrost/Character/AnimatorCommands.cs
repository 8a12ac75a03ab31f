using System;

namespace Moonfrost.Character
{
    // One animator parameter the character data maps a command name to: a trigger, or a bool set on/off.
    [Serializable]
    public struct AnimatorCommands
    {
        public string CommandName;
        public InputType RequiredInput;
        public bool IsTrigger;
        /// <summary>
        /// Animator parameter name.
        /// </summary>
        public string Key;
    }
}
