// Stand-in for the UnityCommonAPI namespace, which the game imports and uses nothing from.
namespace UnityCommonAPI
{
    internal static class Namespace { }
}
