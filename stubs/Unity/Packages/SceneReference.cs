// Stand-in for DevLocker.Utils.SceneReference (DevLocker scene reference): a serialized scene path.
using System.IO;
using UnityEngine;

namespace DevLocker.Utils
{
    [System.Serializable]
    public class SceneReference
    {
        [SerializeField] private string _scenePath;

        public string ScenePath => _scenePath ?? string.Empty;
        public string SceneName => Path.GetFileNameWithoutExtension(ScenePath);

        public override string ToString()
        {
            return ScenePath;
        }
    }
}
