// Stand-ins for namespaces the game imports without calling a type of them (DOTween, ProjectDawn Navigation,
// RoboRyanTron Unite2017 variables, AYellowpaper SerializedCollections, DevLocker, Unity Assertions/SocialPlatforms/XR input):
// an internal marker makes each namespace exist without adding a name the game could clash with.
namespace DG.Tweening
{
    internal static class NamespaceMarker
    {
    }
}

namespace ProjectDawn.Navigation
{
    internal static class NamespaceMarker
    {
    }
}

namespace RoboRyanTron.Unite2017.Variables
{
    internal static class NamespaceMarker
    {
    }
}

namespace AYellowpaper.SerializedCollections
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevLocker.References
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.InputSystem.XR
{
    internal static class NamespaceMarker
    {
    }
}
