using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap.Editing
{
    //=========================================================================

    [System.Serializable]
    public class AssetReferenceBuildModeFloorHandle : AssetReferenceT<BuildModeFloorHandle>
    {
        //---------------------------------------------------------------------

        public AssetReferenceBuildModeFloorHandle(string guid) : base(guid)
        {
        }
    }
}
