// Stand-in for the Spine skeletons in the game's prefabs: gives each placeholder prefab its SkeletonAnimation.
using System.Runtime.CompilerServices;
using UnityEngine;

static class SpinePlaceholders
{
    /// <summary>
    /// The box and bomb prefabs carry the skeleton on their root; the others on the child "skeleton".
    /// Each starts looping "idle", as a prefab's starting animation does.
    /// </summary>
    [ModuleInitializer]
    internal static void Hook()
    {
        Resources.placeholderBuilder += (go, path) =>
        {
            Transform t = path == "sgry/ui/box" || path == "sgry/ui/bomb" ? go.transform : go.transform.Find("skeleton");
            if (t != null) t.gameObject.AddComponent<SkeletonAnimation>().AnimationName = "idle";
        };
    }
}
