// Stand-ins for namespaces that the game's files import and use nothing from
// (Spine, Nova, Battlehub).
namespace Spine.Unity
{
    internal static class NamespaceMarker
    {
    }
}

namespace Nova
{
    internal static class NamespaceMarker
    {
    }
}

namespace Battlehub.Utils
{
    internal static class NamespaceMarker
    {
    }
}
