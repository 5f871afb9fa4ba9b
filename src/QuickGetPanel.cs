/*
 * Lists the stages that drop a given material. Refresh(MaterialInfo) shows the panel and adds one
 * MaterialLevel row per stage, each registered as a navigable button with its own choose and click
 * handlers. Refresh() re-renders the existing rows; LevelDetailPanel.Close calls it when that
 * panel was opened from here. Hiding disposes the component and unloads the quickget package, so
 * the next Show(true) builds everything again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;

public class QuickGetPanel : GPanelBase
{
    private ControlUITVG control;
    private static QuickGetPanel _instance;

    private GList list;
    private MaterialInfo materialInfo;
    private List<MaterialLevel> levelList=new List<MaterialLevel>();
    /// <summary>
    /// Row index used by OpenByBackType; the focus index passed to ChangeChooseBtn is one higher
    /// than the row.
    /// </summary>
    public int backIndex=0;

    public static QuickGetPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new QuickGetPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        list = c.GetChild("LevelList").asList;
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        var closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
    }

    public void ChooseLevel(int index)
    {
        list.ScrollToView(index,true,true);
    }

    public void OpenByBackType()
    {
        list.ScrollToView(backIndex, false, true);
        control.ChangeChooseBtn(backIndex+1);
    }
    public void Refresh()
    {
        for (int i = 0; i < levelList.Count; i++)
        {
            levelList[i].Refresh();
        }
    }
    public void Refresh(MaterialInfo materialInfo)
    {
        Show(true);
        var l = GameManager.localdata.GetLevelInfoListByMaterial(materialInfo.id);
        List<TVBtnG> btns=new List<TVBtnG>();
        levelList.Clear();
        // Controller c1 switches to state 1 once there are more than three stages.
        if (l.Count > 3)
        {
            SetControllerState("c1", 1);
        }
        else
        {
            SetControllerState("c1", 0);
        }
        for (int i = 0; i < l.Count; i++)
        {
            var item = new MaterialLevel();
            var obj = UIPackage.CreateObject("quickget", "MaterialLevel");
            list.AddChild(obj);
            item.Init(obj.asCom);
            levelList.Add(item);
            TVBtnG tb = UIManager.GetInstance().AddTvBtnG(obj);
            btns.Add(tb);
            tb.tvonchoose = item.OnChoose;
            obj.onClick.Add(item.OnClick);
            item.Refresh(l[i],materialInfo,i);
        }
        control.refreshButtonsTable(btns, btns.Count, 1, btns.Count, 0, 0);
    }
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/quickget");
            GComponent c = UIPackage.CreateObject("quickget", "QuickGetPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

        }
        base.Show(b);
        if (b)
        {
            MainMenu.GetInstance().gcom.visible = false;
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            // MainMenu is made visible again only when BagPanel or SpecialHeroPanel exists, since
            // showing this panel hid it.
            if (BagPanel.GetInstance().transform != null|| SpecialHeroPanel.GetInstance().transform !=null)
            {
                MainMenu.GetInstance().gcom.visible =true;
            }
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/quickget");
            Dispose();
        }
    }
}
