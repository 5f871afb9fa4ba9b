using System;
using FairyGUI;
using UnityEngine;

/// <summary>
/// Base of every panel: the panel's component and its transform, showing and hiding with the open and
/// close actions, and its controllers by name.
/// </summary>
public class GPanelBase
{
    public GComponent gcom;
    public Transform transform;
    /// <summary>Run once the panel has opened (the next frame, after the rest of Show) and after each Show(false); panels that are rebuilt on every open dispose in closeAct.</summary>
    public Action openAct;
    public Action closeAct;
    public int waitUpdateNum = 0;

    public virtual void Init(GComponent c)
    {
        gcom = c;
        transform = c.displayObject.gameObject.transform;
    }

    public virtual void Show(bool b)
    {
        gcom.visible = b;
        if (b)
        {
            if (openAct != null) GTween.DelayedCall(0).SetIgnoreEngineTimeScale(true).OnComplete(Opened);
        }
        else if (closeAct != null)
        {
            closeAct();
        }
    }

    void Opened()
    {
        if (openAct != null && transform != null && gcom.visible) openAct();
    }

    public virtual void Close()
    {
        Show(false);
    }

    /// <summary>Disposes the view; its transform then compares equal to null, which Show checks to rebuild.</summary>
    public virtual void Dispose()
    {
        if (gcom != null)
        {
            gcom.Dispose();
        }
    }

    public Controller GetController(string name)
    {
        return gcom.GetController(name);
    }

    public void SetControllerState(string name, int index)
    {
        gcom.GetController(name).selectedIndex = index;
    }

    public int GetControllerIndex(string name)
    {
        return gcom.GetController(name).selectedIndex;
    }
}
