using System;
using UnityEngine;

/// <summary>
/// Hooks a plain class onto the player loop: OnUpdate and OnFixedUpdate run every frame and fixed step,
/// and the component hosts its coroutines.
/// </summary>
public class MonoComponent : MonoBehaviour
{
    public Action OnUpdate;
    public Action OnFixedUpdate;

    void Update()
    {
        if (OnUpdate != null) OnUpdate();
    }

    void FixedUpdate()
    {
        if (OnFixedUpdate != null) OnFixedUpdate();
    }
}
