using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// UI helpers shared by the panels: the TVBtnG of a button, the choose effects of the main menu's
/// buildings, the account bars to refresh, and short notices.
/// </summary>
public class UIManager : MonoBehaviour
{
    static UIManager _instance;
    public List<AccountUI> accountlist = new List<AccountUI>();

    public static UIManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GameObject("UIManager").AddComponent<UIManager>();
        }
        return _instance;
    }

    /// <summary>The TVBtnG of a button, added on its first call; every call returns the same one.</summary>
    public TVBtnG AddTvBtnG(GObject obj)
    {
        GameObject go = obj.displayObject.gameObject;
        TVBtnG t = go.GetComponent<TVBtnG>();
        if (t == null)
        {
            t = go.AddComponent<TVBtnG>();
            t.gobj = obj;
        }
        return t;
    }

    /// <summary>Puts the effect sgry/fx/ui/fxname into the button's child graph, shown while the button has the focus.</summary>
    public void AddBtnChooseFx(GObject btn, string fxname, string childname)
    {
        GObject holder = btn.asCom.GetChild(childname);
        GameObject fx = (GameObject)Object.Instantiate(Resources.Load("sgry/fx/ui/" + fxname));
        holder.asGraph.SetNativeObject(new GoWrapper(fx));
        TVBtnG t = AddTvBtnG(btn);
        holder.visible = t.myControlUITV != null && t.myControlUITV.nowBtn == t && !t.noAniFlag;
        t.chooseFx.Add(holder);
    }

    /// <summary>Redraws every account bar still on screen and forgets the disposed ones.</summary>
    public void RefreshAccount()
    {
        accountlist.RemoveAll(a => a.gcom == null || a.gcom.isDisposed);
        for (int i = 0; i < accountlist.Count; i++)
        {
            accountlist[i].Refresh();
        }
    }

    /// <summary>A short message over everything (Lib/Notice), gone after time seconds.</summary>
    public void Notice(string text, float time = 2)
    {
        GObject tip = UIPackage.CreateObject("Lib", "Notice");
        tip.text = text;
        GRoot.inst.AddChild(tip);
        tip.sortingOrder = 1000;
        tip.SetPosition((GRoot.inst.width - tip.width) / 2, (GRoot.inst.height - tip.height) / 2, 0);
        tip.displayObject.gameObject.AddComponent<WaitDispose>().StartDispose(tip, time);
    }
}
