/*
 * Empty component that requires a Map and also runs in edit mode.
 */
using UnityEngine;

namespace Moonfrost.WorldMap
{
    [RequireComponent(typeof(Map))]
    [ExecuteAlways]
    public class MapScenePopulator : MonoBehaviour
    {
    }
}
