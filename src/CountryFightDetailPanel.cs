/*
 * Show builds the panel from the country package on first use and again after each hide, because
 * hiding disposes it. Init wires the close, team and fight buttons and puts them, with the reward
 * slots, into the TV navigation table. Open stores the city, then RefreshUi fills the names, both
 * sides' fight power, the base's stores and the two nine-slot hero grids. RefreshUi also runs on
 * control.onPanelBack. Fight starts a battle against the base's AI unless the base is already
 * plundered or the player's team is empty.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Preview of a raid on a rival base: both teams and their power and the stores that a win takes.
/// It shares the country package's CountryFightDetailPanel component with CountrySpecialFightPanel
/// (page 0 of c1 here, page 1 there).
/// </summary>
public class CountryFightDetailPanel : GPanelBase
{
    /// <summary>
    /// Single instance handed out by GetInstance; hiding disposes the component, but fields such as
    /// city stay on this object.
    /// </summary>
    private static CountryFightDetailPanel _instance;
    /// <summary>
    /// Set only by Open; RefreshUi and Fight both read city.fightsave, so Open must come before
    /// either.
    /// </summary>
    private City city;
    /// <summary>
    /// One wrapper per child that the reward list holds at Init time; RefreshUi fills the first
    /// ones and hides the rest.
    /// </summary>
    private List<RewardItem> rewardList = new List<RewardItem>();

    public static CountryFightDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryFightDetailPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeObj = c.GetChild("CloseBtn");
        closeObj.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeObj);
        GObject teamBtnObj = c.GetChild("teamBtn");
        teamBtnObj.onClick.Add(TeamBtn);
        GObject fightBtnObj = c.GetChild("fightBtn");
        fightBtnObj.onClick.Add(Fight);
        List<TVBtnG> buttonslist = new List<TVBtnG>();
        // Init runs again on every rebuild, so the wrappers of the disposed component are dropped
        // before the new ones are added.
        rewardList.Clear();
        GList rewardListObj = c.GetChild("rewardList").asList;
        // With folding on, hidden reward slots take no space, so the shown stores sit side by
        // side.
        rewardListObj.foldInvisibleItems = true;
        for (int n = 0; n < rewardListObj.GetChildren().Length; n++)
        {
            RewardItem item = new RewardItem();
            item.Init(rewardListObj.GetChildAt(n).asCom);
            rewardList.Add(item);
            buttonslist.Add(UIManager.GetInstance().AddTvBtnG(item.gcom));
        }
        // The list order (reward slots, then team, fight and close) is the order handed to the
        // navigation table.
        buttonslist.Add(UIManager.GetInstance().AddTvBtnG(teamBtnObj));
        buttonslist.Add(UIManager.GetInstance().AddTvBtnG(fightBtnObj));
        buttonslist.Add(UIManager.GetInstance().AddTvBtnG(closeObj));
        control.refreshButtonsTable(buttonslist, buttonslist.Count, 3, 0, 1, 1);
        // Returning to this panel redraws it, so team changes made meanwhile show up in the powers
        // and hero icons.
        control.onPanelBack = RefreshUi;
    }

    void TeamBtn()
    {
        // Only visibility changes here; this panel and the fight map keep their components while
        // TeamPanel is open.
        CountryFightPanel.GetInstance().gcom.visible = false;
        gcom.visible = false;
        TeamPanel.GetInstance().Show(true);
    }

    void Fight()
    {
        // A base with bad other than 0 has already been plundered; the click is ignored without
        // any notice.
        if (city.fightsave.bad != 0)
        {
            return;
        }
        if (GameManager.savedata.GetTeamCount() == 0)
        {
            // Refused when no hero is on the team; the notice asks for at least one hero.
            NoticePanel.GetInstance().Refresh("至少上阵1个武将才能\n进入争夺！", false, null);
            return;
        }
        // Hiding this panel disposes it; the fight map and country panels are hidden too before
        // the battle starts.
        Show(false);
        CountryFightPanel.GetInstance().Show(false);
        CountryPanel.GetInstance().Show(false);
        // backtype is set before StartBattle so it is already in place when the battle ends.
        MainMenu.GetInstance().backtype = BackMainType.AiCountryWin;
        BattleManager.GetInstance().StartBattle(city.fightsave.GetAiInfo(), city.fightsave.id, false);
    }

    public void Open(City _city)
    {
        city = _city;
        Show(true);
        RefreshUi();
    }

    public void RefreshUi()
    {
        CountryFightSave save = city.fightsave;
        AiInfo ai = save.GetAiInfo();
        gcom.GetChild("teamBtn").asCom.GetController("redpoint").selectedIndex = GameManager.GetInstance().GetTeamRedPoint() ? 1 : 0;
        gcom.GetChild("name").text = "[color=#FFFFFF,#FFD500]" + ai.name + "的主公府[/color]";
        gcom.GetChild("nametext").text = "[color=#FFFFFF,#FFD500]" + ai.name + " 等级" + save.lv + "[/color]";
        gcom.GetChild("myname").text = "[color=#FFFFFF,#FFD500]" + GameManager.savedata.account.nickname + "[/color]";
        gcom.GetChild("myPower").text = "战斗力：" + GameManager.GetInstance().GetFightPower();
        gcom.GetChild("enemyPower").text = "战斗力：" + ai.GetFightPower();
        List<Reward> rewards = new List<Reward>();
        // The float stores are truncated to int, e.g. 123.9 coin shows as 123; coin takes slot 0
        // and power slot 1.
        rewards.Add(new Reward(RewardType.Coin, 0, (int)save.coin));
        rewards.Add(new Reward(RewardType.Power, 0, (int)save.power));
        for (int r = 0; r < rewardList.Count; r++)
        {
            // Slots past the second reward are hidden; if the list has fewer than two slots, the
            // extra rewards are simply not shown.
            rewardList[r].gcom.visible = r < rewards.Count;
            if (r < rewards.Count)
            {
                rewardList[r].Refresh(rewards[r], 2);
            }
        }
        // Icons 1-6 take ai.teamlist[i] and icons 7-9 take specialherolist[i - 6], e.g. i = 7 is
        // heroicon8 with specialherolist[1]. A slot is empty (c1 page 3) when the list is too
        // short or the entry's id (team) or star (special) is 0 or less.
        for (int i = 0; i < 9; i++)
        {
            GComponent n = gcom.GetChild("heroicon" + (i + 1)).asCom;
            List<HeroIDLV> list = i < 6 ? ai.teamlist : ai.specialherolist;
            int k = i < 6 ? i : i - 6;
            HeroIDLV hero = k < list.Count ? list[k] : null;
            if (hero == null || (i < 6 ? hero.id : hero.star) <= 0)
            {
                n.GetController("c1").selectedIndex = 3;
            }
            else if (i < 6)
            {
                // The AI hero is copied into a new HeroSave with id, lv and star, so ShowHero
                // draws it like one of the player's own heroes.
                HeroSave hs = new HeroSave();
                hs.id = hero.id;
                hs.lv = hero.lv;
                hs.star = hero.star;
                ShowHero(n, i, hs);
            }
            else
            {
                // For the AI's special heroes, star is passed as the step, choosing the frame and
                // the hero 1000 + star icon.
                ShowSpecial(n, hero.star, hero.lv);
            }
        }
        List<int> team = GameManager.savedata.account.teamlist;
        for (int i = 0; i < 9; i++)
        {
            GComponent n = gcom.GetChild("myheroicon" + (i + 1)).asCom;
            // Player special heroes are looked up with 1-based index i - 5, so myheroicon7..9 show
            // special heroes 1..3; team slots get null here.
            SpecialHeroSave sp = i < 6 ? null : GameManager.savedata.GetSpecialHeroSave(i - 5);
            // A team slot is shown only when the team list reaches that index and holds an id
            // above 0; otherwise it falls through to the empty page.
            if (i < 6 && i < team.Count && team[i] > 0)
            {
                ShowHero(n, i, GameManager.savedata.GetHeroSave(team[i]));
            }
            else if (sp != null && sp.on)
            {
                // ShowSpecial does not set c1, so it is switched to the shown page here.
                n.GetController("c1").selectedIndex = 0;
                ShowSpecial(n, sp.step, sp.lv);
            }
            else
            {
                n.GetController("c1").selectedIndex = 3;
            }
        }
    }

    void ShowHero(GComponent n, int i, HeroSave save)
    {
        // A new HeroIcon wraps the slot on every refresh; Index is the 1-based slot number.
        HeroIcon icon = new HeroIcon();
        icon.Index = i + 1;
        icon.Init(n);
        icon.Refresh(save);
        n.GetController("showName").selectedIndex = 1;
        n.GetController("c1").selectedIndex = 0;
    }

    // A special hero shows its step's quality frame (step + 2) and the icon of hero 1000 + step.
    void ShowSpecial(GComponent n, int step, int lv)
    {
        n.GetController("quality").selectedIndex = step + 2;
        n.GetChild("lv").text = "LV." + lv;
        n.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1000 + step).icon;
    }

    public override void Show(bool b)
    {
        // The component is missing on first use and after every Show(false), so Init runs again on
        // each rebuild.
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("country", "CountryFightDetailPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            SetControllerState("c1", 0);
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // Hiding unregisters the panel from UIControlG and disposes it; the next Show builds a
            // fresh component.
            Dispose();
        }
    }
}
