using System;
using UnityEngine.Animations.Rigging;

namespace Moonfrost.Items
{
    /// <summary>Ties an equipped item's rig constraints to a joint of the character holding it.</summary>
    [Serializable]
    public class CustomRigHook
    {
        public CharacterPrefabData.JointName jointName;

        /// <summary>
        /// Each constraint can be assigned on its own, and any can stay empty.
        /// </summary>
        public MultiParentConstraint MultiParentConstraint;

        public MultiRotationConstraint MultiRotationConstraint;

        public MultiPositionConstraint MultiPositionConstraint;
    }
}
