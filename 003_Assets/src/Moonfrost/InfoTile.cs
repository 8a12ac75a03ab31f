using CALVAREN;
using Moonfrost.Data;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost
{
    /// <summary>
    /// A terrain tile asset: the terrain and elevation at its four corners (by cardinal direction, unrotated) and the
    /// puppet that shows it. Placed turned by an <see cref="EnumRotation"/>, its corners turn with it.
    /// </summary>
    [CreateAssetMenu(fileName = "InfoTile", menuName = "Moonfrost/Data/InfoTile")]
    public class InfoTile : ScriptableObject, IIdentifiable<string>
    {
        public EnumElemStatus Status;

        [SerializeField] private string _id;
        [SerializeField] private InfoTileTerrainPattern _pattern;
        [SerializeField] private BasePuppet _puppetPrefab;

        public string Id => _id;

        /// <summary>
        /// The pattern stores corners unrotated. For a placed direction, this reads the corner that
        /// turned into it under the rotation.
        /// </summary>
        public string GetTerrain(EnumDirection direction, EnumRotation rotation)
        {
            return _pattern.TerrainPerDir[UnrotatedCornerIndex(direction, rotation)];
        }

        public EnumTileElevationType GetElevation(EnumDirection direction, EnumRotation rotation)
        {
            return _pattern.ElevationPerDir[UnrotatedCornerIndex(direction, rotation)];
        }

        /// <summary>The corner terrains for each rotation of <see cref="InfoRotation.AllRotations"/>, indexed by corner direction.</summary>
        public string[][] GetAllTerrainCorners()
        {
            // Result[r][i]: r follows the order of InfoRotation.AllRotations, and i is
            // InfoDirection.IndexFromDir of the corner.
            string[][] result = new string[InfoRotation.AllRotations.Length][];
            for (int r = 0; r < result.Length; r++)
            {
                // Each cardinal direction fills its own index among the kNumberOfCorners slots.
                result[r] = new string[InfoRotation.kNumberOfCorners];
                foreach (EnumDirection direction in InfoDirection.GetCardDirections())
                {
                    result[r][InfoDirection.IndexFromDir(direction)] = GetTerrain(direction, InfoRotation.AllRotations[r]);
                }
            }
            return result;
        }

        /// <summary>The corner elevations for each rotation of <see cref="InfoRotation.AllRotations"/>, indexed by corner direction.</summary>
        public EnumTileElevationType[][] GetAllElevationCorners()
        {
            // Same layout as the terrain table, so the two tables line up entry for entry.
            EnumTileElevationType[][] result = new EnumTileElevationType[InfoRotation.AllRotations.Length][];
            for (int r = 0; r < result.Length; r++)
            {
                result[r] = new EnumTileElevationType[InfoRotation.kNumberOfCorners];
                foreach (EnumDirection direction in InfoDirection.GetCardDirections())
                {
                    result[r][InfoDirection.IndexFromDir(direction)] = GetElevation(direction, InfoRotation.AllRotations[r]);
                }
            }
            return result;
        }

        /// <summary>A new puppet of this tile, turned by the rotation; null when the tile has no puppet.</summary>
        public BasePuppet GetPuppet(EnumRotation rotation)
        {
            if (_puppetPrefab == null)
            {
                return null;
            }

            // Each call creates a new instance, and the caller owns it.
            BasePuppet puppet = Instantiate(_puppetPrefab);
            // The rotation is applied after instantiation, so the prefab itself stays unturned.
            puppet.SetRotation(rotation);
            return puppet;
        }

        /// <summary>
        /// Terrain and elevation use the same index, so a corner's terrain and elevation always
        /// match.
        /// </summary>
        private static int UnrotatedCornerIndex(EnumDirection direction, EnumRotation rotation)
        {
            return InfoDirection.IndexFromDir(InfoDirection.GetDirCardinalBeforeRot(direction, rotation));
        }
    }
}
