/*
 * Builds a panel from the start package with a close button and nothing else. Show creates the
 * panel on first use or after a dispose and registers it with UIControlG. Show(false) unregisters
 * and disposes it.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Debug panel of the test builds (GameManager.gameType other than Normal); it only closes.
/// </summary>
public class TestPanel : GPanelBase {
    private static TestPanel _instance;

    public static TestPanel GetInstance() {
        if (_instance == null) {
            _instance = new TestPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        // The close button is the only entry in the table, so the focus can rest nowhere else.
        control.refreshButtonsTable(new List<TVBtnG> { control.backBtn }, 1, 1);
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            GComponent _main = UIPackage.CreateObject("start", "TestPanel").asCom;
            GRoot.inst.AddChild(_main);
            Init(_main);
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b) {
            UIControlG.GetInstance().addUI(transform.gameObject);
        } else {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
