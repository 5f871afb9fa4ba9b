using System;
using System.Collections;
using FairyGUI;
using UnityEngine;

/// <summary>
/// The loading screen between the battle and the main menu: it covers the screen while the scene
/// changes, then runs the caller's action and goes.
/// </summary>
public class LoadingPanel : GPanelBase
{
    // Fixed steps of 0.02 s the screen stays up.
    private const int steps = 25;
    private MonoComponent mono;
    private static LoadingPanel _instance;

    public static LoadingPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new LoadingPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    /// <summary>Leaves the battle scene for the main scene; done runs once it is there.</summary>
    public void UnloadScene(Action done)
    {
        Show(true);
        mono.StartCoroutine(Load(done));
    }

    IEnumerator Load(Action done)
    {
        GProgressBar bar = gcom.GetChild("bar").asProgress;
        for (int i = 1; i <= steps; i++)
        {
            bar.value = i * 100 / steps;
            yield return new WaitForFixedUpdate();
        }
        Show(false);
        if (done != null) done();
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/loading");
            GComponent g = UIPackage.CreateObject("loading", "LoadingPanel").asCom;
            GRoot.inst.AddChild(g);
            Init(g);
            g.sortingOrder = 499;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (!b)
        {
            Dispose();
        }
    }
}
