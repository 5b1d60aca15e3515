// Stand-in for UnityEngine.SocialPlatforms: only the namespace is named by the game (a using), so it holds one empty type.
namespace UnityEngine.SocialPlatforms
{
    internal static class SocialPlatformsNamespace
    {
    }
}
