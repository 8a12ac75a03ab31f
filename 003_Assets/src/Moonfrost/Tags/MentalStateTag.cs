/*
 * Mental state tag asset with no data beyond what the base tag defines.
 */
using MFAttributes;
using UnityEngine;

namespace Moonfrost.Tags
{
    [CreateAssetMenu(fileName = "MentalState_", menuName = "Moonfrost/Tags/Mental State")]
    [StaticDataGroup(NameOfDataGroup, true, NameColumn)]
    public class MentalStateTag : Tag
    {
    }
}
