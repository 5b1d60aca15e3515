// Stand-in for UnityEngine.EventSystems: only the namespace is named by the game (a using), so it holds one empty type.
namespace UnityEngine.EventSystems
{
    internal static class EventSystemsNamespace
    {
    }
}
