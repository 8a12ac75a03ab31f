using System;
using UnityEngine;

namespace Moonfrost
{
    /// <summary>The mesh and materials a puppet renderer shows for one facing.</summary>
    [Serializable]
    public class PuppetRotationModel
    {
        public Mesh Mesh;

        public Material[] Materials;
    }
}
