/*
 * Mutable holder of a character's world position, which both pointer providers read.
 */
using UnityEngine;

namespace Moonfrost.Character
{
    public class CharacterInformation
    {
        public Vector3 position;
    }
}
