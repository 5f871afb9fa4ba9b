using System;
using FairyGUI;

/// <summary>
/// Clouds over the screen between two scenes: they close (t0), the action changes the scene behind
/// them, then they open (t1) and the panel goes.
/// </summary>
public class CloudPanel : GPanelBase {
    private static CloudPanel _instance;

    public static CloudPanel GetInstance() {
        if (_instance == null) {
            _instance = new CloudPanel();
        }
        return _instance;
    }

    public void Refresh(Action action) {
        if (gcom == null || transform == null) {
            GComponent _main = UIPackage.CreateObject("start", "CloudPanel").asCom;
            GRoot.inst.AddChild(_main);
            Init(_main);
            gcom.sortingOrder = 800;
            gcom.MakeFullScreen();
        }
        Show(true);
        // Keys wait until the clouds have opened again.
        UIControlG.CanResponseKeyControlUITV = false;
        gcom.GetTransition("t0").Play(delegate {
            action();
            gcom.GetTransition("t1").Play(delegate {
                UIControlG.CanResponseKeyControlUITV = true;
                Show(false);
                Dispose();
            });
        });
    }
}
