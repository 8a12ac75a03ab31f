using Moonfrost.WorldMap;

namespace Moonfrost.CameraService
{
    // Hides one kind of building structure (walls, floors) that stands between the camera and the player.
    public interface IDirectStructureOccluder
    {
        void SetMapDependency(Map map);

        void AddToOcclusion(IObjectOccluder objectOccluder);

        void Occlude();

        void CleanUp();

        void ClearObjectsToOcclude();
    }
}
