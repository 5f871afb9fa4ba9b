/*
 * Shows a singleton modal notice with a message, an optional Yes/No choice and an optional reward
 * icon. Refresh opens the panel, stores the two callbacks and sets text, controller states and
 * sound; pressing Yes or No closes it, and the close handler built in Show calls whichever
 * callback is still set, then resumes a waiting guide step.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 通知界面
/// </summary>
public class NoticePanel : GPanelBase
{
    GObject contentobj;

    /// <summary>
    /// Yes clears NoAction and No clears YesAction, so only the chosen callback survives until
    /// close.
    /// </summary>
    Action YesAction;
    Action NoAction;

    static NoticePanel _instance;
    RewardItem reward;
    public NoticePanel()
    {

    }
    new public static NoticePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new NoticePanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG con = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject cancelbtn = c.GetChild("notice").asCom.GetChild("NoBtn");
        cancelbtn.onClick.Add(No);
        GObject conformbtn = c.GetChild("notice").asCom.GetChild("YesBtn");
        conformbtn.onClick.Add(Yes);
        TVBtnG tcb = UIManager.GetInstance().AddTvBtnG(cancelbtn);
        con.backBtn = tcb;
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(conformbtn));
        btns.Add(tcb);
        con.refreshButtonsTable(btns, btns.Count, 2, 1, 0, 0);
        contentobj = c.GetChild("notice").asCom.GetChild("content");

       
        reward = new RewardItem();
        reward.Init(gcom.GetChild("notice").asCom.GetChild("icon").asCom);
    }

    /// <summary>
    /// Call after Refresh: Refresh resets controller c2, which would undo the reward view set here.
    /// </summary>
    public void RefreshReward(Reward reward)
    {
        gcom.GetChild("notice").asCom.GetController("c2").selectedIndex = 1;
        this.reward.Refresh(reward, 2);
    }

    public void Refresh(string content, bool showno = false, Action yesact = null, bool defaultno = false, bool isMoney = false, Action noact = null)
    {

        // For money prompts, platforms where isPayDefaultNo holds make No the preselected choice.
        if (PlatformConfig.isPayDefaultNo() && isMoney)
        {
            defaultno = true;
        }
        // Shown first so the component exists before its children are looked up.
        Show(true);
        gcom.GetChild("notice").asCom.GetController("c2").selectedIndex = 0;

        YesAction = yesact;
        NoAction = noact;
        contentobj.text = content;
        // c2 state for money prompts: 3 with order check and pay warning, 1 with order check only,
        // 2 with warning only, 0 with neither.
        if (isMoney)
        {
            if (GSDKpay.IsCheckOrder)
            {
                if (PlatformConfig.isPayWarning())
                {
                    SetControllerState("c2", 3);
                }
                else
                {
                    SetControllerState("c2", 1);
                }
            }
            else
            {
                if (PlatformConfig.isPayWarning())
                {
                    SetControllerState("c2", 2);
                }
                else
                {
                    SetControllerState("c2", 0);
                }
            }
        }
        else
        {
            SetControllerState("c2", 0);
        }
        if (showno)
        {
            SetControllerState("c1", 0);
            AudioManager.GetInstance().PlaySound("ui/ui_alarm_quest");

            if (defaultno)
            {
                // Moves the selection to the second button and hides n11.
                transform.GetComponent<ControlUITVG>().ChangeChooseBtn(2);
                gcom.GetChild("n11").visible = false;
            }
            else
            {
                gcom.GetChild("n11").visible = true;
            }
        }
        else
        {
            AudioManager.GetInstance().PlaySound("ui/ui_alarm_mail");
            gcom.GetChild("n11").visible = true;
            SetControllerState("c1", 1);
        }
    }

    void Yes()
    {
        NoAction = null;
        Show(false);
    }
    void No()
    {
        YesAction = null;
        Show(false);
    }
    public override void Show(bool b)
    {

        if (gcom == null || transform == null)
        {
            GComponent c = UIPackage.CreateObject("Lib", "NoticePanel").asCom;
            GRoot.inst.AddChild(c);
            c.sortingOrder = 499;
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

        }
        // Rebuilt on every Show; it closes the UI entry, runs the remaining callback and, if a
        // guide step waits on this notice, clears the flag and rechecks the guide.
        closeAct = () =>
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            if (YesAction != null)
            {
                YesAction();
            }
            if (NoAction != null)
            {
                NoAction();
                NoAction = null;
            }
            if (Guide03.GetInstance().waitNotice)
            {
                Guide03.GetInstance().waitNotice = false;
                GameManager.GetInstance().CheckGuide();
            }
        };
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {

        }
    }
}
