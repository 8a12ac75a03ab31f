/*
 * Records one placed decoration as a definition id plus a world position. Its equality is by
 * value: two records with the same id and position compare equal and hash alike.
 */
using System;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataDoodad
    {
        public string DefinitionId;
        public Vector3 Position;

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Objects of any other type become null here and so compare unequal.
            DataDoodad other = obj as DataDoodad;
            return other != null && DefinitionId == other.DefinitionId && Position == other.Position;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(DefinitionId, Position);
        }
    }
}
