// Stand-in for Spine-Unity's SkeletonAnimation: a behaviour that advances its AnimationState each frame; nothing is drawn.
using Spine;
using Spine.Unity;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public Skeleton skeleton;
    public Spine.AnimationState state;
    public float timeScale = 1;
    public string initialSkinName;
    /// <summary>The animation the skeleton starts looping with, as set in a prefab.</summary>
    public string AnimationName;
    /// <summary>Runs on real time, ignoring Time.timeScale.</summary>
    public bool dontusetimescale;

    public SkeletonAnimation() { Init(new SkeletonDataAsset()); }

    void Init(SkeletonDataAsset asset)
    {
        skeletonDataAsset = asset;
        skeleton = new Skeleton { data = asset.GetAnimationStateData().skeletonData };
        state = new Spine.AnimationState(asset.GetAnimationStateData());
    }

    /// <summary>Rebuilds the skeleton in its setup pose; the tracks play on.</summary>
    public void Reset() { skeleton = new Skeleton { data = skeleton.data }; }

    void Awake() { if (!string.IsNullOrEmpty(AnimationName) && state.GetCurrent(0) == null) state.SetAnimation(0, AnimationName, true); }

    void Update() { Update(dontusetimescale ? Time.unscaledDeltaTime : Time.deltaTime); }

    public void Update(float deltaTime) { state.Update(deltaTime * timeScale); }

    protected internal override void CopyTo(Component copy)
    {
        var c = (SkeletonAnimation)copy;
        c.Init(skeletonDataAsset);
        c.skeleton.flipX = skeleton.flipX;
        c.timeScale = timeScale;
        c.initialSkinName = initialSkinName;
        c.AnimationName = AnimationName;
        c.dontusetimescale = dontusetimescale;
    }
}
