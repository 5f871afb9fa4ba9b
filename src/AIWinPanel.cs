/*
 * Victory screen for an AI arena battle: it awards a rank star and animates rank progress before
 * the player can continue. Show(true) clears the AI-battling flag, blocks touch and TV input,
 * resets timeScale to 1 and calls Refresh. Refresh reads the rank state, calls AddRankStar and
 * picks one of three transitions. Every path ends in ShowButtonAct, which redraws the rank,
 * reveals the button through controller c2 and re-enables input. BackBtn then hands off to
 * BestHeroPanel.
 */
using FairyGUI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIWinPanel : GPanelBase
{
    private MonoComponent mono;
    private ControlUITVG control;
    private RankUI rankui = new RankUI();
    private static AIWinPanel _instance;

    public AIWinPanel()
    {

    }

    public static AIWinPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new AIWinPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        rankui.Init(c.GetChild("myrank").asCom);
        rankui.InitFx();

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject backBtn = c.GetChild("BackBtn");
        backBtn.onClick.Add(BackBtn);

        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(backBtn));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 1, 0);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    private void BackBtn()
    {
        Show(false);
        BestHeroPanel.GetInstance().Open();
    }

    private void Refresh()
    {
        SetControllerState("c3", GameManager.savedata.account.rankstar);
        rankui.Refresh(true,(int)arenaType.AIBE);

        // topGo has to be read before AddRankStar because it tests the pre-award state: three
        // stars while already at rankui.HighestID.
        bool topGo = (GameManager.savedata.account.rankstar == 3 && GameManager.savedata.account.rank == rankui.HighestID) ? true : false;
        GameManager.savedata.AddRankStar();

        //停留当前段位
        if (GameManager.savedata.account.rankstar == 0)
        {
            gcom.GetTransition("openAct").Play(GoUp);
        }
        //去段位最高
        else if (topGo)
        {
            gcom.GetTransition("openActBest").Play(ShowButtonAct);
        }
        //普通升星
        else
        {
            gcom.GetTransition("openAct").Play(ShowButtonAct);
        }
    }

    private void GoUp()
    {
        gcom.GetChild("star3").visible = false;
        rankui.GoUp();
        // The rank read here is the value after AddRankStar. A new rank where rank % 3 == 1, or
        // the highest rank, gets the longer 3.25 s wait; any other rank gets 2.75 s.
        if(GameManager.savedata.account.rank % 3 == 1 || GameManager.savedata.account.rank == rankui.HighestID)
        {
            mono.StartCoroutine(ShowBest(3.25f));
        }
        else
        {
            mono.StartCoroutine(ShowBest(2.75f));
        }
    }

    IEnumerator ShowBest(float time)
    {
        // The seconds are converted to fixed updates at 0.02 s each: 3.25 gives (int)162.5 + 1 =
        // 163 waits, and 2.75 gives 137 + 1 = 138 waits.
        int count = (int)(time / 0.02f) + 1;
        int i = 0;
        while (i < count)
        {
            yield return new WaitForFixedUpdate();
            i++;
        }

        ShowButtonAct();
    }

    private void ShowButtonAct()
    {
        rankui.Refresh(true, (int)arenaType.AIBE);
        SetControllerState("c2", 1);
        gcom.touchable = true;
        if (control)
        {
            control.StopReceivingTouch = false;
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/battlewin");
            GComponent gcom_ = UIPackage.CreateObject("battlewin", "AIWinPanel").asCom;
            GRoot.inst.AddChild(gcom_);

            Init(gcom_);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);

        if (b)
        {
            UIControlG.GetInstance().changeUIImmediatly(transform.gameObject);

            GameManager.savedata.IsAIBattling(false);
            gcom.touchable = false;
            if (control)
            {
                control.StopReceivingTouch = true;
            }
            // FixedUpdate does not run while timeScale is 0, so resetting it here lets ShowBest's
            // waits and the transitions proceed.
            Time.timeScale = 1;

            Refresh();
        }
        else
        {
            Dispose();
        }
    }
}
