/*
 * Serializable rotation and facing choices for a puppet, with their quaternions and scale,
 * defaulting to identity rotations and unit scale.
 */
using System;
using CALVAREN;
using UnityEngine;

namespace Moonfrost.Graphics.Data
{
    [Serializable]
    public class PuppetRotationData
    {
        public EnumRotation Rotation;
        public EnumFacing Facing;
        public Quaternion RotationQuat = Quaternion.identity;
        public Quaternion ModelRotationQuat = Quaternion.identity;
        public Vector3 Scale = Vector3.one;
    }
}
