/*
 * Asset listing the scenes the game can offer, created from the Moonfrost/SceneManagement menu.
 */
using UnityEngine;

namespace Moonfrost.SceneManagement.Data
{
    [CreateAssetMenu(fileName = "SceneConfig", menuName = "Moonfrost/SceneManagement/SceneConfig", order = 2)]
    public class SceneConfig : ScriptableObject
    {
        public InfoScene[] AvailableScenes;
    }
}
