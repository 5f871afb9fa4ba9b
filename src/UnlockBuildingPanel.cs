/*
 * Shows a one-button notice that a main-menu building has opened. Unlock builds the panel if
 * needed, pushes its control on UIControlG, selects the building's page on c1 and runs unlockAct
 * at once, storing closeAct as the panel's close action. SureBtn closes the panel, and Show(false)
 * pops the control and disposes the panel.
 */
using System;
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Tells that a building of the main menu has opened (page c1 = the UnlockBuildingType); unlockAct
/// runs as it shows, closeAct when the player confirms.
/// </summary>
public class UnlockBuildingPanel : GPanelBase {
    private static UnlockBuildingPanel _instance;

    public static UnlockBuildingPanel GetInstance() {
        if (_instance == null) {
            _instance = new UnlockBuildingPanel();
        }
        return _instance;
    }

    public void Unlock(UnlockBuildingType type, Action unlockAct, Action closeAct) {
        Show(true);
        // Show comes first so the component exists before its page is set. The enum value is used
        // directly as the c1 page index.
        SetControllerState("c1", (int)type);
        // The wrapper lets a null closeAct pass. Each Unlock replaces the previous close action.
        this.closeAct = delegate {
            if (closeAct != null) {
                closeAct();
            }
        };
        if (unlockAct != null) {
            unlockAct();
        }
    }

    public override void Init(GComponent c) {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject sureBtn = c.GetChild("SureBtn");
        sureBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(sureBtn);
        // SureBtn is both the only focusable button and the back target.
        control.refreshButtonsTable(new List<TVBtnG> { control.backBtn }, 1, 1);
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            GComponent _main = UIPackage.CreateObject("start", "UnlockBuildingPanel").asCom;
            GRoot.inst.AddChild(_main);
            Init(_main);
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b) {
            UIControlG.GetInstance().addUI(transform.gameObject);
        } else {
            // The control is popped before Dispose, so the focus returns to the panel below.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
