// Stand-in for Unity's UnityEngine.SocialPlatforms and UnityEngine.UI namespaces: src imports them but uses none of their types (UnityEngine.Purchasing is in Purchasing.cs).
namespace UnityEngine.SocialPlatforms
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.UI
{
    internal static class Placeholder
    {
    }
}
