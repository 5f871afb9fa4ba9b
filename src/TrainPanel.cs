/*
 * The training list screen, with three slots. Init builds a TrainPosUI for each child named 1 to
 * 3, puts their buttons into the navigation table and registers an account bar. Refresh(id)
 * redraws one slot after TrainDetailPanel or TrainPosUI has changed it. Show adds the train UI
 * package on demand and removes it again on hide. RefreshRedPoint sets MainMenu's train-button
 * marker from save data alone.
 */
using UnityEngine;
using FairyGUI;
using System;
using System.Collections.Generic;

public class TrainPanel : GPanelBase
{
    private ControlUITVG control;
    public List<TrainPosUI> posList = new List<TrainPosUI>();
    private static TrainPanel _instance;
    public static TrainPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TrainPanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        // Cleared because Init runs again every time Show rebuilds the component.
        posList.Clear();
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        // Slot i uses the child named i+1 and gets posid i+1, so the posList index is posid - 1;
        // Refresh(id) relies on this.
        for (int i = 0; i < 3; i++)
        {
            TrainPosUI send = new TrainPosUI();
            send.Init(c.GetChild((i + 1) + string.Empty).asCom);
            send.posid = i + 1;
            send.Refresh();
            posList.Add(send);
        }
        List<TVBtnG> bs = new List<TVBtnG>();
        bs.Add(posList[0].tvbtn);
        bs.Add(posList[1].tvbtn);
        bs.Add(posList[2].tvbtn);

        control.refreshButtonsTable(bs, bs.Count, 3, bs.Count / 3, 0, 0);
        // Makes MainMenu and this panel visible again, undoing the hiding done by
        // TrainPosUI.OnClick and TrainDetailPanel.Show.
        control.onPanelBack = () =>
        {
            MainMenu.GetInstance().gcom.visible = true;
            gcom.visible = true;
            UIManager.GetInstance().RefreshAccount();
        };

        AccountUI au = new AccountUI();
        au.Init(gcom.GetChild("account").asCom);
        // The account bar is added to UIManager's shared accountlist.
        UIManager.GetInstance().accountlist.Add(au);
    }
    public void Refresh(int id)
    {
        posList[id - 1].Refresh();
    }
    public override void Dispose()
    {
        UIManager.GetInstance().RefreshAccount();
        base.Dispose();
    }
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/train");
            GComponent gcom = UIPackage.CreateObject("train", "TrainPanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
            // openAct registers with UIControlG, runs the guide check while the tutorial is
            // unfinished, and turns key control back on after Show(true) disabled it.
            openAct = () =>
            {
                UIControlG.GetInstance().addUI(transform.gameObject);

                if (!Guide03.GetInstance().guideOver)
                {
                    GameManager.GetInstance().CheckGuide();
                }
                UIControlG.CanResponseKeyControlUITV = true;
            };

        }
        base.Show(b);
        if (b)
        {

            UIManager.GetInstance().RefreshAccount();
            // Key control stays off until openAct turns it back on.
            UIControlG.CanResponseKeyControlUITV = false;
            if (MainMenu.GetInstance().guideBattle)
            {
                MainMenu.GetInstance().guideBattle = false;
                MainMenu.GetInstance().SetControllerState("guideBattle", 1);
            }
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // The package is removed on hide, so the next Show adds it again before creating the
            // panel.
            UIPackage.RemovePackage("ui/train");
            Dispose();
        }
    }
    /// <summary>
    /// A fixed price used both for the slot label and for the payment check in TrainPosUI.Unlock.
    /// </summary>
    public int UnlockPrice()
    {
        return 100;
    }
    /// <summary>
    /// Returns false when there are exactly two train saves and posList has at least two entries;
    /// otherwise it returns true.
    /// </summary>
    public bool UnlockDouble()
    {
        for (int i = 1; i < posList.Count; i++)
        {
            if (GameManager.savedata.trainsaves.Count == 2)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Counts slots 1 to 3 that have a save whose heroid is 0.
    /// </summary>
    int UnlockNum()
    {
        int r = 0;
        for (int i = 1; i <= 3; i++)
        {
            if (GameManager.savedata.GetTrainSave(i) != null && GameManager.savedata.GetTrainSave(i).heroid == 0)
            {
                r++;
            }
        }
        return r;
    }

    /// <summary>
    /// Clears the marker first, then sets it for the first slot found that is either idle while a
    /// hero can be trained or whose training end time has passed. While guide[0] is below 4, the
    /// marker stays off.
    /// </summary>
    public void RefreshRedPoint()
    {
        MainMenu.GetInstance().trainbtn.asCom.GetController("redpoint").selectedIndex = 0;
        if (GameManager.savedata.account.guide[0] < 4)
            return;
        for (int i = 1; i <= 3; i++)
        {
            TrainSave save = GameManager.savedata.GetTrainSave(i);
            if (save != null)
            {
                if (save.heroid == 0 && GameManager.savedata.GetCanTrainHeroNum(true) > 0)
                {
                    MainMenu.GetInstance().trainbtn.asCom.GetController("redpoint").selectedIndex = 1;
                    return;
                }
                else if (save.heroid != 0)
                {
                    HeroSave herosave = GameManager.savedata.GetHeroSave(save.heroid);
                    // The same end-time calculation as TrainDetailPanel.Refresh and
                    // TrainPosUI.Refresh.
                    float trainTime = GameManager.localdata.GetHeroUpdateTime(herosave.lv, save.targetlv);
                    DateTime targettraintime = DateTime.Parse(save.traintime).AddMinutes(trainTime);
                    TimeSpan ts = targettraintime - DateTime.Now;
                    if (ts.TotalSeconds <= 0)
                    {
                        MainMenu.GetInstance().trainbtn.asCom.GetController("redpoint").selectedIndex = 1;
                        return;
                    }
                }

            }
        }
    }
}
