using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap.Editing
{
    //=========================================================================

    [System.Serializable]
    public class AssetReferenceBuildModeWallHandle : AssetReferenceT<BuildModeWallHandle>
    {
        //---------------------------------------------------------------------

        public AssetReferenceBuildModeWallHandle(string guid) : base(guid)
        {
        }
    }
}
