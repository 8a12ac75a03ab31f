namespace Moonfrost.CameraService
{
    /// <summary>Marks an object the camera can hide when it stands between the camera and the player.</summary>
    public interface IObjectOccluder
    {
    }
}
