using UnityEngine;

/// <summary>
/// BattleManager's members that drive the battle screen and the result panels (not compiling until
/// those panels do).
/// </summary>
public partial class BattleManager
{
    partial void OnBegin()
    {
        // Only the tutorial battle stops for the skill guide.
        Guide01.GetInstance().skillOver = battletype != BattleType.GUIDE;
        BattlePanel p = BattlePanel.GetInstance();
        p.Show(true);
        p.RefreshPKInfo();
        if (aiinfo != null && battletype != BattleType.NORMAL && battletype != BattleType.Daily && battletype != BattleType.GUIDE)
        {
            HeroInfo best = aiinfo.GetBestHero();
            p.SetEnemy(aiinfo.name, best != null ? best.icon : string.Empty, aiinfo.GetFightPower().ToString());
        }
        p.RefreshTime((int)MaxTime);
        p.RefreshAutoBtn(auto);
        p.RefreshSpeedBtn(speed - 1);
        p.RefreshStar(3);
    }

    partial void OnFight()
    {
        BattlePanel.GetInstance().StartBattle();
    }

    partial void OnTick()
    {
        BattlePanel p = BattlePanel.GetInstance();
        p.RefreshTime(Mathf.CeilToInt(MaxTime - battletime));
        p.RefreshHp(GetTeamHpPercent(TeamType.SELF), GetTeamHpPercent(TeamType.ENEMY));
        p.RefreshStar(GetStar());
    }

    partial void OnDamage(Role r, int damage, Role from)
    {
        BattlePanel p = BattlePanel.GetInstance();
        p.InitDamge(damage, r.transform.FindChild("hp").position, DamageType.NORMAL, r.teamtype == TeamType.SELF);
        if (r.IsDead() && r.IsHero())
        {
            p.InitState(BattleStateType.DEFEATED, r);
            Hero h = (Hero)r;
            if (from.leader != null)
                p.DefeatHero(from.teamtype == TeamType.SELF, from.teamtype == TeamType.SELF ? from.leader.info : h.info, from.teamtype == TeamType.SELF ? h.info : from.leader.info);
        }
    }

    partial void OnSkillReady(Hero h)
    {
        if (h.teamtype == TeamType.SELF) BattlePanel.GetInstance().InitState(BattleStateType.SKILLREADY, h);
    }

    partial void OnSkillUsed(Hero h)
    {
        if (h.skill != null) BattlePanel.GetInstance().UseSkill(h, h.skill);
    }

    partial void OnSpeed()
    {
        if (BattlePanel.GetInstance().gcom != null) BattlePanel.GetInstance().RefreshSpeedBtn(speed - 1);
    }

    partial void OnAuto()
    {
        BattlePanel.GetInstance().RefreshAutoBtn(auto);
    }

    /// <summary>Where the main menu goes back to and the result panel of each kind of battle.</summary>
    partial void OnEnd(bool win)
    {
        BattlePanel.GetInstance().HideBattleUI(true);
        BattlePanel.GetInstance().ShowTimeOver(!win && battletime >= MaxTime);
        MainMenu m = MainMenu.GetInstance();
        switch (battletype)
        {
            case BattleType.GUIDE:
                m.backtype = BackMainType.GUIDE;
                BattleWinPanel.GetInstance().Refresh((int)battletime, star, prolist, rewardlist);
                break;
            case BattleType.NORMAL:
            case BattleType.Daily:
                bool daily = battletype == BattleType.Daily;
                m.backtype = win ? (daily ? BackMainType.DailyWin : BackMainType.LEVELWIN) : (daily ? BackMainType.DailyLose : BackMainType.LEVELLOSE);
                if (win) BattleWinPanel.GetInstance().Refresh((int)battletime, star, prolist, rewardlist);
                else BattleLosePanel.GetInstance().Show(true);
                break;
            case BattleType.PLAYER:
                m.backtype = win ? BackMainType.AIWIN : BackMainType.AILOSE;
                if (win) AIWinPanel.GetInstance().Show(true);
                else AILosePanel.GetInstance().Show(true);
                break;
            default:
                bool back = battletype == BattleType.AICOUNTRYBACK;
                m.backtype = win ? (back ? BackMainType.AiCountryBackWin : BackMainType.AiCountryWin) : (back ? BackMainType.AiCountryBackLose : BackMainType.AiCountryLose);
                if (!win) BattleLosePanel.GetInstance().Show(true);
                else if (battletype == BattleType.AICOUNTRYSPECIAL) BattleWinNoStarPanel.GetInstance().Refresh(prolist, rewardlist);
                else BattleWinCountryPanel.GetInstance().Open(countryrewards, aiinfo.name, back);
                break;
        }
    }

    partial void OnClose()
    {
        if (Guide01.GetInstance().gcom != null) Guide01.GetInstance().Show(false);
        if (BattlePanel.GetInstance().gcom != null) BattlePanel.GetInstance().Show(false);
    }
}
