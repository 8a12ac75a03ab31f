/*
 * Weather state tag asset with no data beyond what the base tag defines.
 */
using MFAttributes;
using UnityEngine;

namespace Moonfrost.Tags
{
    [CreateAssetMenu(fileName = "WeatherState_", menuName = "Moonfrost/Tags/Weather State")]
    [StaticDataGroup(NameOfDataGroup, true, NameColumn)]
    public class WeatherStateTag : Tag
    {
    }
}
