/*
 * Holds inspector-assigned references to eight skeleton transforms and lets callers look one up by
 * enum value instead of naming the field. The lookup switch maps each non-None value to the field
 * of the same name.
 */
using UnityEngine;

public class CharacterPrefabData : MonoBehaviour {
    [Header("Joints")]
    public Transform JointCarry;
    public Transform JointHead;
    public Transform JointLeftGrip;
    public Transform JointLeftToes;
    public Transform JointRightGrip;
    public Transform JointRightToes;
    public Transform JointUpperChest;
    public Transform JointRoot;
    
    /// <summary>
    /// Values are explicit, so integers already stored for this enum keep pointing at the same
    /// joints if members are reordered.
    /// </summary>
    public enum JointName : int {
        None = 0,
        JointCarry = 1,
        JointHead = 2,
        JointLeftGrip = 3,
        JointLeftToes = 4,
        JointRightGrip = 5,
        JointRightToes = 6,
        JointUpperChest = 7,
        JointRoot = 8,
    }

    public Transform GetTransformForJoint(JointName joint) {
        switch (joint) {
            case JointName.JointCarry:
                return JointCarry;
            case JointName.JointHead:
                return JointHead;
            case JointName.JointLeftGrip:
                return JointLeftGrip;
            case JointName.JointLeftToes:
                return JointLeftToes;
            case JointName.JointRightGrip:
                return JointRightGrip;
            case JointName.JointRightToes:
                return JointRightToes;
            case JointName.JointUpperChest:
                return JointUpperChest;
            case JointName.JointRoot:
                return JointRoot;
        }

        // None, and any integer cast to the enum outside 1 to 8, falls through to the carry joint
        // instead of returning null.
        return JointCarry;
    }
}
