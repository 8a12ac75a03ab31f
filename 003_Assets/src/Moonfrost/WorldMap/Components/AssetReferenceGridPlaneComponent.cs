using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap.Components
{
    //=========================================================================

    [System.Serializable]
    public class AssetReferenceGridPlaneComponent : AssetReferenceT<GridPlaneComponent>
    {
        //---------------------------------------------------------------------

        public AssetReferenceGridPlaneComponent(string guid) : base(guid)
        {
        }
    }
}
