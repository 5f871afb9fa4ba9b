/*
 * Compares the player's team with a level's enemies before the fight. Refresh stores the level,
 * builds the panel if needed, and fills six player slots and six enemy slots, the player's fight
 * power and the level name. FightBtn takes the stored level once, charges stamina outside the
 * early guide, closes whichever level-choice panels are built and calls BattleManager.StartBattle
 * with the level. closeAct, set when the panel is built, unregisters and disposes it.
 */
using FairyGUI;
using UnityEngine;

/// <summary>
/// Before a level's battle: the player's team and fight power against the level's enemy team;
/// Fight closes the level screens and starts the battle.
/// </summary>
public class BattlePreviewPanel : GPanelBase
{
    private static BattlePreviewPanel _instance;
    public ControlUITVG control;
    public LevelInfo levelinfo;

    public static BattlePreviewPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BattlePreviewPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        GObject fight = c.GetChild("FightBtn");
        fight.onClick.Add(FightBtn);
        control.refreshButtonsTable(new System.Collections.Generic.List<TVBtnG> { UIManager.GetInstance().AddTvBtnG(fight) }, 1, 1);
    }

    public void Refresh(LevelInfo info)
    {
        levelinfo = info;
        Show(true);
        var team = GameManager.savedata.account.teamlist;
        // All six slots are always set. A missing place, an id of 0 or a hero with no save leaves
        // the slot empty.
        for (int i = 0; i < 6; i++)
        {
            HeroSave save = i < team.Count && team[i] > 0 ? GameManager.savedata.GetHeroSave(team[i]) : null;
            SetIcon("self" + (i + 1), save == null ? 0 : save.id, save == null ? 0 : save.lv);
            // A level with fewer than six enemies leaves the remaining enemy slots empty.
            HeroIDLV enemy = i < info.teamlist.Count ? info.teamlist[i] : null;
            SetIcon("enemy" + (i + 1), enemy == null ? 0 : enemy.id, enemy == null ? 0 : enemy.lv);
        }
        gcom.GetChild("fightpower").text = GameManager.GetInstance().GetFightPower() + string.Empty;
        gcom.GetChild("name").text = info.name;
    }

    private void SetIcon(string name, int id, int lv)
    {
        GObject icon = gcom.GetChild(name);
        // An id of 0 hides the slot. Icon and level are written only for shown slots.
        icon.visible = id > 0;
        if (id > 0)
        {
            icon.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(id).icon;
            icon.text = "Lv" + lv;
        }
    }

    /// <summary>Starts the battle of the level shown; nothing if no level was shown.</summary>
    public void FightBtn()
    {
        // transform is null once the panel has been disposed.
        if (levelinfo == null || transform == null)
            return;
        LevelInfo info = levelinfo;
        // Clearing levelinfo before anything else means a second press finds null and returns, so
        // the battle starts, and the stamina is paid, only once.
        levelinfo = null;
        // The battle takes the stamina its level detail shows, but none in the guide's first battles.
        if (GameManager.savedata.account.guide[0] > 3)
            GameManager.savedata.UsePower(int.Parse(LevelDetailPanel.GetInstance().details.GetChild("poweruse").text));
        Close();
        // Each level-choice panel is closed only if it is built, that is, if its transform is not
        // null.
        if (LevelDetailPanel.GetInstance().transform != null)
            LevelDetailPanel.GetInstance().Close();
        if (DailyLevelDetailPanel.GetInstance().transform != null)
            DailyLevelDetailPanel.GetInstance().Close();
        if (ChooseDailyPanel.GetInstance().transform != null)
            ChooseDailyPanel.GetInstance().Close();
        if (ChooseLevelPanel.GetInstance().transform != null)
            ChooseLevelPanel.GetInstance().Close();
        // Uses the local copy, because levelinfo was already cleared.
        BattleManager.GetInstance().StartBattle(info);
    }

    public override void Show(bool b)
    {
        // The panel is built on first use, or again after closeAct disposed it.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/battlepreview");
            GComponent c = UIPackage.CreateObject("battlepreview", "BattlePreviewPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.MakeFullScreen();
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            };
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
    }
}
