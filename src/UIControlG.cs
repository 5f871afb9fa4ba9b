using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// The stack of the open panels' remote controls. The top one (NowShowControlUITV) takes the keys;
/// during a guide (IsOnGuideControl) the guide's control does. CanResponseKeyControlUITV turns all
/// keys off, e.g. while a panel animates.
/// </summary>
public class UIControlG
{
    public static List<ControlUITVG> controlList = new List<ControlUITVG>();
    public static ControlUITVG NowShowControlUITV;
    public static ControlUITVG NowShowGuideControlUITV;
    public static bool CanResponseKeyControlUITV = true;
    public static bool IsOnGuideControl = false;
    static UIControlG _instance;

    public static UIControlG GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UIControlG();
        }
        return _instance;
    }

    /// <summary>
    /// Puts the control of a panel's GameObject on top and runs its focused button's tvonchoose; a
    /// panel opened anew starts at its first focus unless isGetOldBut.
    /// </summary>
    public void addUI(GameObject go)
    {
        ControlUITVG c = go.GetComponent<ControlUITVG>();
        if (c == null) return;
        if (!controlList.Remove(c) && !c.isGetOldBut) c.ResetChoose();
        controlList.Add(c);
        SetTop(c, true);
    }

    /// <summary>Takes a panel's controls (its own, its sub-controls) off the stack; the focus goes back to the panel below, whose onPanelBack runs.</summary>
    public void closeUI(GameObject go)
    {
        ControlUITVG c = go.GetComponent<ControlUITVG>();
        controlList.RemoveAll(e => e == null || e == c || (c != null && e.fromUI == c) || e.transform.IsChildOf(go.transform));
        ControlUITVG top = controlList.Count > 0 ? controlList[controlList.Count - 1] : null;
        if (top == NowShowControlUITV) return;
        SetTop(top);
        if (top != null)
        {
            top.WhereToMeControlUITVG = c;
            if (top.onPanelBack != null) top.onPanelBack();
        }
    }

    /// <summary>Moves the focus to another control of the top panel.</summary>
    public void changeUIInPanel(GameObject go)
    {
        ControlUITVG c = go.GetComponent<ControlUITVG>();
        if (c == null || c == NowShowControlUITV) return;
        if (controlList.Count > 0) controlList.RemoveAt(controlList.Count - 1);
        controlList.Remove(c);
        controlList.Add(c);
        SetTop(c);
        if (c.onPanelChange != null) c.onPanelChange();
    }

    public void changeTopUI(GameObject go)
    {
        changeUIInPanel(go);
    }

    /// <summary>Drops the whole stack and puts only this panel's control on it (back to the main menu, into a battle).</summary>
    public void changeUIImmediatly(GameObject go)
    {
        if (NowShowControlUITV != null && NowShowControlUITV.nowBtn != null) NowShowControlUITV.nowBtn.Choose(false);
        controlList.Clear();
        NowShowControlUITV = null;
        addUI(go);
    }

    /// <summary>Moves the focus mark to c's focused button, running its tvonchoose with act or changtopuitv.</summary>
    static void SetTop(ControlUITVG c, bool act = false)
    {
        ControlUITVG old = NowShowControlUITV;
        if (old != null && old != c && old.nowBtn != null) old.nowBtn.Choose(false);
        NowShowControlUITV = c;
        if (c == null) return;
        c.topFrame = Time.frameCount;
        if (c.nowBtn == null) return;
        if (act || c.changtopuitv) c.nowBtn.ChooseNow(true);
        else c.nowBtn.Choose(true);
    }

    /// <summary>A scene point under the UI (a skeleton inside a GoWrapper) in the local coordinates of com.</summary>
    public Vector3 UIToUIPoint(Vector3 world, GComponent com)
    {
        return com.RootToLocal(new Vector2(world.x, -world.y), GRoot.inst);
    }

    /// <summary>A point of the battle scene in the local coordinates of com; the battle lies in the UI's root space.</summary>
    public Vector3 BattleToUIPoint(Vector3 world, GComponent com)
    {
        return UIToUIPoint(world, com);
    }
}
