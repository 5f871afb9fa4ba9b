/*
 * Arena hub that shows the player's rank, account summary and team slots, and routes to team
 * editing, rank notes, the leaderboard, the rank shop and opponent search. Init puts the buttons
 * into the ControlUITVG navigation table and builds a TeamBtn for each child of teamgroup. Show
 * builds the view from the "arena" package when none exists, hides MainMenu and refreshes. Child
 * panels hide gcom instead of closing it; onPanelBack restores visibility and refreshes. Open
 * suspends key control during openAct until OpenOver restores it, registers the panel and checks
 * the guide and rank awards.
 */
using FairyGUI;
using UnityEngine;
using System.Collections.Generic;

public class ArenaPanel : GPanelBase
{
    public ControlUITVG control;
    public GObject desBtn;
    public GObject RankShopBtn;
    private static ArenaPanel _instance;
    /// <summary>
    /// These lists are fields on the singleton and outlive each view, which is why Init clears them
    /// before refilling.
    /// </summary>
    private List<TVBtnG> btns = new List<TVBtnG>();
    public List<TeamBtn> btnlist = new List<TeamBtn>();
    private RankUI rankUI = new RankUI();

    public ArenaPanel()
    {

    }

    public static ArenaPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ArenaPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(CloseOnClick);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        // Without this clear, buttons from an earlier, disposed view would stay in the navigation
        // table.
        btns.Clear();

        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("RankBtn")));
        c.GetChild("RankBtn").onClick.Add(ShowRank);
        c.GetChild("TeamBtn").onClick.Add(GotoTeam);
        desBtn = c.GetChild("DescriptionBtn");
        btns.Add(UIManager.GetInstance().AddTvBtnG(desBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("TeamBtn")));
        c.GetChild("DescriptionBtn").onClick.Add(ShowDes);
        c.GetChild("BattleBtn").onClick.Add(GoFinding);
        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("RankShopBtn")));
        RankShopBtn = c.GetChild("RankShopBtn");
        c.GetChild("RankShopBtn").onClick.Add(OpenRankShop);
        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("BattleBtn")));
        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("BattleBtn")));

        control.isGetOldBut = true;
        control.refreshButtonsTable(btns, btns.Count, 2, 0, 1, 2);

        rankUI.Init(gcom.GetChild("RankImage").asCom);

        btnlist.Clear();
        GGroup team = gcom.GetChild("teamgroup").asGroup;
        int numChildren = gcom.numChildren;
        int k = 0;
        // All children are scanned, and the ones in teamgroup are taken in display-list order.
        // Each one takes the next GameManager.selfpos entry, so selfpos needs at least as many
        // entries as the group has members.
        for (int i = 0; i < numChildren; i++)
        {
            GObject child = gcom.GetChildAt(i);
            if (child.group == team)
            {
                TeamBtn tb = new TeamBtn();
                tb.posid = GameManager.selfpos[k++];
                tb.Init(child.asCom);
                btnlist.Add(tb);
            }
        }

        // Runs when control returns to this panel from a child panel that hid gcom; it shows gcom
        // again and redraws the red point, rank and team.
        control.onPanelBack = () =>
        {
            TeamRedPoint();
            gcom.visible = true;
            Refresh();
        };
    }

    private void TeamRedPoint()
    {
        // The red point is left untouched while the arena guide entry is 0, the same state in
        // which OpenOver starts the guide.
        if(GameManager.savedata.account.guide[(int)GuideName.ARENA] == 0)
        {
            return;
        }

        if (GameManager.GetInstance().GetTeamRedPoint())
        {
            gcom.GetChild("TeamBtn").asCom.GetController("redpoint").selectedIndex = 1;
        }
        else
        {
            gcom.GetChild("TeamBtn").asCom.GetController("redpoint").selectedIndex = 0;
        }
    }

    private void GotoTeam()
    {
        gcom.visible = false;
        TeamPanel.GetInstance().Show(true);
    }

    public void ShowDes()
    {
        gcom.visible = false;
        RankNotePanel.GetInstance().Show(true);
    }

    private void ShowRank()
    {
        TopPanel.GetInstance().Show(true);
    }

    public void OpenRankShop()
    {
        RankShopPanel.GetInstance().Show(true);
    }

    private void CloseOnClick()
    {
        Close();
    }

    public void Refresh()
    {
        SetControllerState("c2", GameManager.savedata.account.rankstar);
        rankUI.Refresh(true, (int)arenaType.NORMAL);

        // A new AccountUI is bound to the "account" child on every refresh, so no account widget
        // state is kept between refreshes.
        AccountUI accountui = new AccountUI();
        accountui.Init(gcom.GetChild("account").asCom);
        accountui.Refresh();

        for (int i = 0; i < btnlist.Count; i++)
        {
            btnlist[i].Refresh(false);
        }
    }

    private void CheckRankAward()
    {
        // The rank box refresh happens only when the current rank exceeds the recorded highest
        // rank.
        if (GameManager.savedata.account.rank > GameManager.savedata.account.highestRank)
        {
            BoxPanel.GetInstance().RefreshRankBoxPanel();
        }
    }

    private void GoFinding()
    {
        // Searching needs at least one hero on the team; otherwise a notice is shown and the panel
        // stays visible.
        if (GameManager.savedata.GetTeamCount() == 0)
        {
            NoticePanel.GetInstance().Refresh(
                "至少上阵1个武将才能\n参加战斗！", 
                false, null, false, false, null
            );
        }
        else
        {
            AudioManager.GetInstance().PlaySound("ui_call");

            gcom.visible = false;
            ChooseEnemyPanel.GetInstance().Show(true);
        }
    }

    /// <summary>
    /// Unlike Open, this plays the "openImme" transition and leaves key control enabled while it
    /// plays.
    /// </summary>
    public void OpenByBackType()
    {
        Show(true);
        gcom.GetTransition("openImme").Play(OpenOver);
    }

    public void Open()
    {
        Show(true);
        
        UIControlG.CanResponseKeyControlUITV = false;
        gcom.GetTransition("openAct").Play(OpenOver);
    }

    private void OpenOver()
    {
        // Key control must be restored here, because Open disables it and nothing else on this
        // path turns it back on.
        UIControlG.CanResponseKeyControlUITV = true;
        UIControlG.GetInstance().addUI(transform.gameObject);

        if (GameManager.savedata.account.guide[(int)GuideName.ARENA] == 0)
        {
            GuideArena.GetInstance().Show(true);
        }

        CheckRankAward();
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/arena");
            GComponent gcom_ = UIPackage.CreateObject("arena", "ArenaPanel").asCom;
            GRoot.inst.AddChild(gcom_);

            waitUpdateNum = (int)waitUpdateNumEnum.ARENA_PANEL;
            Init(gcom_);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);

        if (b)
        {
            TeamRedPoint();
            MainMenu.GetInstance().gcom.visible = false;
            AudioManager.GetInstance().PlaySound("z_jz_bingying");
            Refresh();
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // Removing the package also affects ChooseEnemyPanel, AIReadyPanel and RankNotePanel,
            // which create their views from "arena" without adding it.
            UIPackage.RemovePackage("ui/arena");
            Dispose();
        }
    }
}
