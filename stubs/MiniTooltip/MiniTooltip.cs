// Stand-in for the MiniTooltip namespace, which the game imports and uses nothing from.
namespace MiniTooltip
{
    internal static class Namespace { }
}
