// Stand-in for the calnelix.modules namespace, which the game imports and uses nothing from.
namespace calnelix.modules
{
    internal static class Namespace { }
}
