using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// One focusable button of a ControlUITVG table, on the button's GameObject. btnIndex is its 1-based
/// position in the table (IndexX, IndexY its 0-based column and row). Appoint*Btn override the arrow
/// moves: -1 the grid's move, 0 no move, n the n-th button of the table.
/// </summary>
public class TVBtnG : MonoBehaviour
{
    public enum btnType
    {
        NORMAL,
        INPUT,
    }

    public GObject gobj;
    public btnType btntype = btnType.NORMAL;
    public ControlUITVG myControlUITV;
    public int btnIndex;
    public int IndexX;
    public int IndexY;
    public int AppointUpBtn = -1;
    public int AppointDownBtn = -1;
    public int AppointLeftBtn = -1;
    public int AppointRightBtn = -1;
    /// <summary>False keeps the focus off this button.</summary>
    public bool canchoose = true;
    /// <summary>True shows no choose effect on this button.</summary>
    public bool noAniFlag = false;
    public Action tvonchoose;
    public Action tvchoosefalse;
    /// <summary>Effects shown while the button has the focus (UIManager.AddBtnChooseFx).</summary>
    public List<GObject> chooseFx = new List<GObject>();

    /// <summary>Whether the arrows may move the focus here: choosable and shown.</summary>
    public bool CanChoose()
    {
        return canchoose && gameObject.activeInHierarchy;
    }

    /// <summary>Shows or hides the focus on this button; with act runs tvonchoose or tvchoosefalse.</summary>
    public void Choose(bool b, bool ani = true, bool act = false)
    {
        for (int i = 0; i < chooseFx.Count; i++)
        {
            chooseFx[i].visible = b && !noAniFlag;
        }
        if (!act) return;
        if (b)
        {
            if (tvonchoose != null) tvonchoose();
        }
        else if (tvchoosefalse != null)
        {
            tvchoosefalse();
        }
    }

    /// <summary>Sets the focus now and runs tvonchoose or tvchoosefalse.</summary>
    public void ChooseNow(bool b, bool ani = true)
    {
        Choose(b, ani, true);
    }
}
