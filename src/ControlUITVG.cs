using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// The remote control of a panel, on the panel's GameObject: a table of TVBtnG over which the arrow
/// keys move the focus, OK clicks the focused button (nowBtn), back runs backAction or clicks backBtn.
/// A direction action, when set, replaces that arrow's move. Only the control on top of UIControlG's
/// stack (during a guide, the guide's control) takes keys.
/// </summary>
public class ControlUITVG : MonoBehaviour
{
    /// <summary>Keys act when released instead of when pressed (remotes that need it).</summary>
    public static bool iscyber = false;

    public List<TVBtnG> buttons = new List<TVBtnG>();
    public TVBtnG nowBtn;
    public TVBtnG backBtn;
    public Action backAction;
    public Action upAction;
    public Action downAction;
    public Action leftAction;
    public Action rightAction;
    /// <summary>Runs when the panel above closes and the focus comes back here.</summary>
    public Action onPanelBack;
    /// <summary>Runs when the focus moves here from another control of the same panel.</summary>
    public Action onPanelChange;
    /// <summary>Controls of the same panel that the arrows reach past the table's edge.</summary>
    public ControlUITVG leftControl;
    public ControlUITVG rightControl;
    public ControlUITVG upControl;
    /// <summary>The panel's main control that this sub-control belongs to; closing the panel removes both.</summary>
    public ControlUITVG fromUI;
    /// <summary>The control of the panel whose closing gave the focus back here.</summary>
    public ControlUITVG WhereToMeControlUITVG;
    /// <summary>Rows may be of different lengths: an up or down move into an empty cell takes the nearest button of that row.</summary>
    public bool IrregularArray = true;
    /// <summary>Keep the focused button when the panel is opened again, instead of the first focus of the table.</summary>
    public bool isGetOldBut = false;
    /// <summary>Run the focused button's tvonchoose each time this control comes on top.</summary>
    public bool changtopuitv = false;
    public bool StopReceivingTouch = false;
    /// <summary>The frame this control came on top in; it takes no key in that frame, so one press acts once.</summary>
    public int topFrame = -1;
    int count;
    int columns = 1;
    int nowIndex = -1;
    int startIndex;
    bool onlyAppoint;

    /// <summary>
    /// Sets the table: count buttons of list, columns to a row, filled row by row (a button listed
    /// several times spans several cells); the focus goes to column x of row y, and its tvonchoose
    /// runs when the control comes on top. rows is implied.
    /// </summary>
    public void refreshButtonsTable(List<TVBtnG> list, int count, int columns, int rows = 0, int x = 0, int y = 0)
    {
        this.count = Math.Min(count, list.Count);
        this.columns = columns > 0 ? columns : Math.Max(this.count, 1);
        buttons = list.GetRange(0, this.count);
        for (int i = 0; i < this.count; i++)
        {
            TVBtnG b = buttons[i];
            if (buttons.IndexOf(b) != i) continue;
            b.btnIndex = i + 1;
            b.IndexX = i % this.columns;
            b.IndexY = i / this.columns;
            b.myControlUITV = this;
        }
        startIndex = Math.Max(0, Math.Min(y * this.columns + x, this.count - 1));
        // The panel names the first focus; a hidden one is honoured (BoxPanel closes by its hidden box button).
        if (this.count > 0 && !buttons[startIndex].canchoose)
        {
            int first = buttons.FindIndex(b => b.CanChoose());
            if (first >= 0) startIndex = first;
        }
        SetNow(this.count > 0 ? startIndex : -1, false);
    }

    /// <summary>Only the Appoint links move the focus; the grid's own moves are off.</summary>
    public void refreshOnlyDoAppointMove(bool b)
    {
        onlyAppoint = b;
    }

    /// <summary>Focus to the n-th (1-based) button of the table.</summary>
    public void ChangeChooseBtn(int n)
    {
        SetNow(n - 1);
    }

    public void ChangeChooseBtn(TVBtnG btn)
    {
        int i = buttons.IndexOf(btn);
        if (i >= 0) SetNow(i);
    }

    /// <summary>Shows or hides the focus mark of the focused button.</summary>
    public void showChooseBtn(bool b)
    {
        if (nowBtn != null) nowBtn.Choose(b);
    }

    /// <summary>Back to the first focus of the table, for a panel opened anew.</summary>
    public void ResetChoose()
    {
        if (count > 0) SetNow(startIndex, false);
    }

    /// <summary>After t seconds the focus moves to another control of this panel.</summary>
    public void WaitForTimesChangeUiInPanel(float t, ControlUITVG to)
    {
        StartCoroutine(ChangeLater(t, to));
    }

    IEnumerator ChangeLater(float t, ControlUITVG to)
    {
        yield return new WaitForSeconds(t);
        UIControlG.GetInstance().changeUIInPanel(to.gameObject);
    }

    /// <summary>Moves the focus to cell i (none if out of the table); with act the buttons' tvonchoose and tvchoosefalse run.</summary>
    void SetNow(int i, bool act = true)
    {
        if (nowBtn != null) nowBtn.Choose(false, true, act);
        bool inTable = i >= 0 && i < count;
        nowIndex = inTable ? i : -1;
        nowBtn = inTable ? buttons[i] : null;
        if (nowBtn != null) nowBtn.Choose(true, true, act);
    }

    void Update()
    {
        ControlUITVG top = UIControlG.IsOnGuideControl ? UIControlG.NowShowGuideControlUITV : UIControlG.NowShowControlUITV;
        if (this != top || !UIControlG.CanResponseKeyControlUITV || StopReceivingTouch || topFrame == Time.frameCount) return;
        if (Key(KeyCode.UpArrow)) Press(KeyCode.UpArrow, upAction);
        else if (Key(KeyCode.DownArrow)) Press(KeyCode.DownArrow, downAction);
        else if (Key(KeyCode.LeftArrow)) Press(KeyCode.LeftArrow, leftAction);
        else if (Key(KeyCode.RightArrow)) Press(KeyCode.RightArrow, rightAction);
        else if (Key(KeyCode.Return) || Key(KeyCode.KeypadEnter) || Key(KeyCode.JoystickButton0)) Press(KeyCode.Return, null);
        else if (Key(KeyCode.Escape) || Key(KeyCode.JoystickButton1)) Press(KeyCode.Escape, null);
    }

    static bool Key(KeyCode k)
    {
        return iscyber ? Input.GetKeyUp(k) : Input.GetKeyDown(k);
    }

    void Press(KeyCode k, Action action)
    {
        if (action != null) action();
        else simulationKey(k);
    }

    /// <summary>What a key does on this control by default, whatever direction action is set.</summary>
    public void simulationKey(KeyCode k)
    {
        switch (k)
        {
            case KeyCode.UpArrow: Move(0, -1, upControl); break;
            case KeyCode.DownArrow: Move(0, 1, null); break;
            case KeyCode.LeftArrow: Move(-1, 0, leftControl); break;
            case KeyCode.RightArrow: Move(1, 0, rightControl); break;
            case KeyCode.Return:
            case KeyCode.KeypadEnter:
            case KeyCode.JoystickButton0:
                if (nowBtn == null) break;
                if (nowBtn.btntype == TVBtnG.btnType.INPUT) nowBtn.gobj.asCom.GetChild("title").asTextInput.RequestFocus();
                else nowBtn.gobj.onClick.Call();
                break;
            case KeyCode.Escape:
            case KeyCode.JoystickButton1:
                if (backAction != null) backAction();
                else if (backBtn != null) backBtn.gobj.onClick.Call();
                break;
        }
    }

    void Move(int dx, int dy, ControlUITVG side)
    {
        int target = -1;
        if (nowBtn != null)
        {
            int a = dx < 0 ? nowBtn.AppointLeftBtn : dx > 0 ? nowBtn.AppointRightBtn : dy < 0 ? nowBtn.AppointUpBtn : nowBtn.AppointDownBtn;
            if (a == 0) return;
            if (a > 0)
            {
                if (a <= count && buttons[a - 1].CanChoose()) SetNow(a - 1);
                return;
            }
            if (onlyAppoint) return;
            target = Find(dx, dy);
        }
        if (target >= 0) SetNow(target);
        else if (side != null) UIControlG.GetInstance().changeUIInPanel(side.gameObject);
    }

    /// <summary>The next choosable cell from the focus in a direction, skipping the focused button's own cells.</summary>
    int Find(int dx, int dy)
    {
        int rows = (count + columns - 1) / columns;
        int x = nowIndex % columns;
        int y = nowIndex / columns;
        while (true)
        {
            x += dx;
            y += dy;
            if (x < 0 || x >= columns || y < 0 || y >= rows) return -1;
            if (Usable(y * columns + x)) return y * columns + x;
            if (dy == 0 || !IrregularArray) continue;
            for (int d = 1; d < columns; d++)
            {
                if (x - d >= 0 && Usable(y * columns + x - d)) return y * columns + x - d;
                if (x + d < columns && Usable(y * columns + x + d)) return y * columns + x + d;
            }
        }
    }

    bool Usable(int i)
    {
        return i < count && buttons[i] != nowBtn && buttons[i].CanChoose();
    }
}
