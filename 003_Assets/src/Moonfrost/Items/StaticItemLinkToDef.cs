using UnityEngine;

namespace Moonfrost.Items
{
    /// <summary>
    /// Has no members; only whether a GameObject carries this component matters.
    /// </summary>
    public class StaticItemLinkToDef : MonoBehaviour
    {
        // this label just serves as a link, so we could find the correct StaticItemDefinition object on the scene
    }
}
