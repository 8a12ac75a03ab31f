namespace Moonfrost
{
    /// <summary>How a puppet shows a rotation: by swapping to a sub-puppet, or by mirrored meshes.</summary>
    public enum PuppetRotationMode
    {
        SubPuppets,
        MirroredMeshes
    }
}
