using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle engine: two teams (self, enemy) of heroes with their soldiers fight on the field in
/// fixed steps: READY for a second, then FIGHTING until one side has no one standing (WIN or LOSE),
/// or the time runs out (LOSE). A win gets 1-3 stars by the share of the player's strength left and,
/// for campaign levels, the level's rewards; it drives the battle screen and the result panels.
/// </summary>
public class BattleManager : MonoBehaviour
{
    public const float ReadyTime = 1f, MaxTime = 90f;
    // The tutorial battle's team: strong heroes the new player does not own yet.
    public static readonly int[] guideteam = new int[] { 108, 402, 604 };

    public BattleType battletype;
    public BattleProgress battleprogress;
    public LevelInfo currentlevel;
    public AiInfo aiinfo;
    // The rival's save id in country fights.
    public int aiid;
    // The campaign level the last battle was started for; -1 after the guide.
    public int starLevelID = -1;
    public List<Role> selflist = new List<Role>();
    public List<Role> enemylist = new List<Role>();
    public List<Hero> herolist = new List<Hero>();
    public float battletime;
    public bool auto;
    public bool skilling;
    public int speed = 1;
    public int star;
    public List<Reward> rewardlist = new List<Reward>();
    public List<RewardProcess> prolist = new List<RewardProcess>();
    // A won country fight's rewards (country experience first), set when it ends (CountryWin).
    public List<Reward> countryrewards = new List<Reward>();
    private bool running;
    private GameObject field;

    private static BattleManager _instance;

    public static BattleManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GameObject("BattleManager").AddComponent<BattleManager>();
        }
        return _instance;
    }

    /// <summary>The tutorial battle after the story: the guide team against level 1's enemies.</summary>
    public void StartBattle()
    {
        currentlevel = GameManager.localdata.GetLevelInfo(1);
        List<HeroIDLV> self = new List<HeroIDLV>();
        for (int i = 0; i < guideteam.Length; i++)
        {
            self.Add(new HeroIDLV { id = guideteam[i], lv = 10, star = 3 });
        }
        Begin(BattleType.GUIDE, self, currentlevel.teamlist, null);
        // The heroes come in one hit short of their skill, so the skill guide comes before the end.
        foreach (Hero h in herolist)
        {
            if (h.teamtype == TeamType.SELF) h.attribute.sp = BattleAttribute.MaxSp - 10;
        }
    }

    /// <summary>A campaign or daily level.</summary>
    public void StartBattle(LevelInfo info)
    {
        currentlevel = info;
        if (!info.isDaily) starLevelID = info.id;
        Begin(info.isDaily ? BattleType.Daily : BattleType.NORMAL, null, info.teamlist, null);
    }

    /// <summary>An arena battle against a rival lord.</summary>
    public void StartBattle(AiInfo info)
    {
        aiinfo = info;
        Begin(BattleType.PLAYER, null, info.teamlist, info.specialherolist);
    }

    /// <summary>A country special event fight.</summary>
    public void StartBattle(CountrySpecialFightInfo info, int id)
    {
        aiinfo = info.GetAiInfo();
        aiid = id;
        Begin(BattleType.AICOUNTRYSPECIAL, null, aiinfo.teamlist, aiinfo.specialherolist);
    }

    /// <summary>A fight against a rival base; back: revenge for a raid on the player's base.</summary>
    public void StartBattle(AiInfo info, int id, bool back)
    {
        aiinfo = info;
        aiid = id;
        Begin(back ? BattleType.AICOUNTRYBACK : BattleType.AICOUNTRY, null, info.teamlist, info.specialherolist);
    }

    /// <summary>
    /// Sets up the field. self null means the player's team and special heroes on it; special heroes'
    /// star is their step.
    /// </summary>
    private void Begin(BattleType type, List<HeroIDLV> self, List<HeroIDLV> enemy, List<HeroIDLV> enemyspecial)
    {
        ClearField();
        battletype = type;
        if (type == BattleType.PLAYER || type == BattleType.Daily)
        {
            // Daily tasks count each arena battle and daily challenge fought, won or lost.
            if (type == BattleType.PLAYER) GameManager.savedata.dailytaskprogress.arenafighttimes++;
            else GameManager.savedata.dailytaskprogress.challengedifftimes++;
            GameManager.savedata.SaveDailyTaskProgress();
        }
        battleprogress = BattleProgress.READY;
        battletime = 0;
        star = 0;
        auto = false;
        skilling = false;
        rewardlist = new List<Reward>();
        prolist = new List<RewardProcess>();
        field = new GameObject("battle");
        GameManager gm = GameManager.GetInstance();
        if (self == null)
        {
            List<int> team = GameManager.savedata.account.teamlist;
            for (int i = 0; i < team.Count; i++)
            {
                HeroSave save = team[i] > 0 ? GameManager.savedata.GetHeroSave(team[i]) : null;
                if (save != null) AddHero(TeamType.SELF, i, save.id, gm.GetHeroAttribute(save));
            }
            int slot = team.Count;
            foreach (SpecialHeroSave s in GameManager.savedata.specialherolist)
            {
                if (s.on) AddHero(TeamType.SELF, slot++, gm.GetSpecialHeroID(s.step), gm.GetHeroAttribute(gm.GetSpecialHeroID(s.step), s.lv, s.step, false, null, 0));
            }
        }
        else
        {
            for (int i = 0; i < self.Count; i++)
            {
                if (self[i].id > 0) AddHero(TeamType.SELF, i, self[i].id, gm.GetHeroAttribute(self[i].id, self[i].lv, self[i].star, false, null, 0));
            }
        }
        for (int i = 0; i < enemy.Count; i++)
        {
            if (enemy[i].id > 0) AddHero(TeamType.ENEMY, i, enemy[i].id, gm.GetHeroAttribute(enemy[i].id, enemy[i].lv, enemy[i].star, false, null, 0));
        }
        if (enemyspecial != null)
        {
            for (int i = 0; i < enemyspecial.Count; i++)
            {
                if (enemyspecial[i].star > 0) AddHero(TeamType.ENEMY, enemy.Count + i, gm.GetSpecialHeroID(enemyspecial[i].star), gm.GetHeroAttribute(gm.GetSpecialHeroID(enemyspecial[i].star), enemyspecial[i].lv, enemyspecial[i].star, false, null, 0));
            }
        }
        running = true;
        Time.timeScale = 1;
        speed = 1;
        OnBegin();
    }

    /// <summary>
    /// A hero at a team place (3 rows, columns back from the middle) with its soldiers in front of it;
    /// a soldier has a fifth of the hero's hp and a third of its attack.
    /// </summary>
    private void AddHero(TeamType type, int slot, int id, AttributeInfo a)
    {
        HeroInfo info = GameManager.localdata.GetHeroInfo(id);
        float dir = type == TeamType.SELF ? -1 : 1;
        Vector3 pos = new Vector3(640 + dir * (200 + slot / 3 * 120), -(260 + slot % 3 * 110));
        Hero h = NewRole<Hero>("sgry/hero0" + id, pos, type);
        h.info = info;
        if (info.skilllist.Count > 0) h.skill = GameManager.localdata.GetSkillInfo(info.skilllist[0]);
        h.Init(type, h, a.maxhp, a.att, a.def, a.def2);
        h.attribute.lv = a.lv;
        h.attribute.star = a.star;
        herolist.Add(h);
        for (int i = 0; i < info.soldiercount; i++)
        {
            Role r = NewRole<Role>("sgry/soldier0" + info.soldierid, pos + new Vector3(-dir * 60, (i - 1) * 30), type);
            r.Init(type, h, Mathf.Max(1, a.maxhp / 5), Mathf.Max(1, a.att / 3), a.def / 2, a.def2 / 2);
        }
    }

    private T NewRole<T>(string path, Vector3 pos, TeamType type) where T : Role, new()
    {
        GameObject go = Object.Instantiate(Resources.Load(path)) as GameObject;
        go.transform.SetParent(field.transform);
        go.transform.position = pos;
        T r = go.AddComponent<T>();
        GetTeam(type).Add(r);
        return r;
    }

    public List<Role> GetTeam(TeamType type)
    {
        return type == TeamType.SELF ? selflist : enemylist;
    }

    public Role GetNearestEnemy(Role r)
    {
        Role best = null;
        float dist = float.MaxValue;
        foreach (Role e in GetTeam(r.teamtype == TeamType.SELF ? TeamType.ENEMY : TeamType.SELF))
        {
            float d = Vector3.Distance(e.transform.position, r.transform.position);
            if (!e.IsDead() && d < dist)
            {
                best = e;
                dist = d;
            }
        }
        return best;
    }

    /// <summary>The player's hero with that id; null if it is not on the field.</summary>
    public Hero GetHeroByID(int id)
    {
        return herolist.Find(h => h.teamtype == TeamType.SELF && h.info.id == id);
    }

    /// <summary>Every hero of both sides, the most damage first.</summary>
    public List<Hero> GetDpsHeroList()
    {
        List<Hero> list = new List<Hero>(herolist);
        list.Sort((a, b) => b.attribute.dps.CompareTo(a.attribute.dps));
        return list;
    }

    /// <summary>The share (0..100) of a team's hp still standing, soldiers included.</summary>
    public float GetTeamHpPercent(TeamType type)
    {
        int hp = 0, max = 0;
        foreach (Role r in GetTeam(type))
        {
            hp += r.attribute.hp;
            max += r.attribute.maxhp;
        }
        return max > 0 ? hp * 100f / max : 0;
    }

    /// <summary>Stars for a win now: 3 with at least 50% of the team's strength left, 2 with at least 30%, else 1.</summary>
    public int GetStar()
    {
        float left = GetTeamHpPercent(TeamType.SELF);
        return left >= 50 ? 3 : left >= 30 ? 2 : 1;
    }

    private bool Standing(List<Role> list)
    {
        return list.Exists(r => !r.IsDead());
    }

    void FixedUpdate()
    {
        if (!running) return;
        float dt = Time.fixedDeltaTime;
        battletime += dt;
        if (battleprogress == BattleProgress.READY)
        {
            if (battletime >= ReadyTime)
            {
                battleprogress = BattleProgress.FIGHTING;
                battletime = 0;
                OnFight();
            }
            return;
        }
        if (battleprogress != BattleProgress.FIGHTING) return;
        List<Role> all = new List<Role>(selflist);
        all.AddRange(enemylist);
        foreach (Role r in all) r.Step(dt);
        foreach (Hero h in herolist.ToArray())
        {
            // Enemy heroes always use their skill when it is ready, the player's in auto mode.
            if ((h.teamtype == TeamType.ENEMY || auto) && h.attribute.sp >= BattleAttribute.MaxSp) h.UseSkill();
        }
        OnTick();
        if (!Standing(enemylist)) End(true);
        else if (!Standing(selflist) || battletime >= MaxTime) End(false);
    }

    /// <summary>Ends the fight: a campaign, daily or tutorial win rolls the level's rewards and grants them.</summary>
    public void End(bool win)
    {
        if (battleprogress == BattleProgress.WIN || battleprogress == BattleProgress.LOSE) return;
        running = false;
        battleprogress = win ? BattleProgress.WIN : BattleProgress.LOSE;
        star = win ? GetStar() : 0;
        Time.timeScale = 1;
        if (win && (battletype == BattleType.NORMAL || battletype == BattleType.Daily || battletype == BattleType.GUIDE))
        {
            foreach (RewardChance c in currentlevel.rewardChanceList)
            {
                if (Random.Range(0, 100) < c.chance) rewardlist.Add(new Reward(c.reward.type, c.reward.id, c.reward.count));
            }
            prolist = GameManager.GetInstance().ToGetReward(rewardlist, true);
        }
        else if (win && battletype != BattleType.PLAYER)
        {
            CountryWin();
        }
        else if (win)
        {
            GameManager.savedata.dailytaskprogress.arenavictorytimes++;
            GameManager.savedata.SaveDailyTaskProgress();
        }
        OnEnd(win);
    }

    /// <summary>
    /// A won country fight: a special event grants its rewards; a rival base gives up its stores
    /// and is plundered; a raid's loot is taken back and the raid is avenged. countryrewards holds
    /// the country experience first (ten per level of the base fought), then coin and food.
    /// </summary>
    private void CountryWin()
    {
        SaveData sd = GameManager.savedata;
        sd.dailytaskprogress.countryvictorytimes++;
        sd.SaveDailyTaskProgress();
        if (battletype == BattleType.AICOUNTRYSPECIAL)
        {
            CountrySpecialFightSave s = sd.countryspecialfightsaves.Find(x => x.id == aiid);
            s.bad = 1;
            sd.SaveCountrySpecialFightSave(s);
            rewardlist = new List<Reward>(s.GetInfo().rewardList);
            prolist = GameManager.GetInstance().ToGetReward(rewardlist, true);
            return;
        }
        int coin, power, lv;
        if (battletype == BattleType.AICOUNTRY)
        {
            CountryFightSave f = sd.countryfightsaves.Find(x => x.id == aiid);
            coin = (int)f.coin;
            power = (int)f.power;
            lv = f.lv;
            f.coin -= coin;
            f.power -= power;
            f.bad = 1;
            sd.SaveCountryFightSave(f);
        }
        else
        {
            CountryFightRecordSave r = sd.countryfightrecordsaves.Find(x => x.id == aiid);
            coin = r.robbedCoin;
            power = r.robbedPower;
            lv = sd.countrysave.lv;
            r.recordType = 2;
            sd.Save();
        }
        List<Reward> loot = new List<Reward> { new Reward(RewardType.Coin, 0, coin), new Reward(RewardType.Power, 0, power) };
        GameManager.GetInstance().ToGetReward(loot, true);
        countryrewards = new List<Reward> { new Reward(RewardType.Exp, 0, lv * 10) };
        countryrewards.AddRange(loot);
    }

    /// <summary>Skipping the tutorial battle wins it at once.</summary>
    public void TrueGuideOver()
    {
        if (battletype != BattleType.GUIDE) return;
        // The skill guide, if it is up, goes with the battle; the win screen brings the guide's last page.
        Guide01 g = Guide01.GetInstance();
        g.skillOver = true;
        if (g.gcom != null && g.transform != null) g.Show(false);
        UIControlG.IsOnGuideControl = false;
        End(true);
    }

    /// <summary>The player gave up (PausePanel has already set LOSE): the fight stops with no stars.</summary>
    public void GiveUp()
    {
        running = false;
        battleprogress = BattleProgress.LOSE;
        star = 0;
    }

    /// <summary>Leaves the battle: the field and the battle screen go.</summary>
    public void EndBattle()
    {
        running = false;
        Time.timeScale = 1;
        ClearField();
        OnClose();
    }

    private void ClearField()
    {
        if (field != null) Destroy(field);
        field = null;
        selflist.Clear();
        enemylist.Clear();
        herolist.Clear();
    }

    /// <summary>Skill cut-ins playing (the game clock is stopped meanwhile).</summary>
    public void UseSkill(bool b)
    {
        skilling = b;
    }

    /// <summary>Switches the battle speed between 1 and 2.</summary>
    public void ChangeSpeed()
    {
        speed = speed == 1 ? 2 : 1;
        RefreshSpeed();
    }

    /// <summary>Runs the game clock at the battle speed again (after a pause or a cut-in).</summary>
    public void RefreshSpeed()
    {
        Time.timeScale = speed;
        OnSpeed();
    }

    public void ChangeAuto()
    {
        auto = !auto;
        OnAuto();
    }

    void OnBegin()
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

    void OnFight()
    {
        BattlePanel.GetInstance().StartBattle();
    }

    void OnTick()
    {
        BattlePanel p = BattlePanel.GetInstance();
        p.RefreshTime(Mathf.CeilToInt(MaxTime - battletime));
        p.RefreshHp(GetTeamHpPercent(TeamType.SELF), GetTeamHpPercent(TeamType.ENEMY));
        p.RefreshStar(GetStar());
    }

    public void Damaged(Role r, int damage, Role from)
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

    public void SkillReady(Hero h)
    {
        if (h.teamtype == TeamType.SELF) BattlePanel.GetInstance().InitState(BattleStateType.SKILLREADY, h);
    }

    public void SkillUsed(Hero h)
    {
        if (h.skill != null) BattlePanel.GetInstance().UseSkill(h, h.skill);
    }

    void OnSpeed()
    {
        if (BattlePanel.GetInstance().gcom != null) BattlePanel.GetInstance().RefreshSpeedBtn(speed - 1);
    }

    void OnAuto()
    {
        BattlePanel.GetInstance().RefreshAutoBtn(auto);
    }

    /// <summary>Where the main menu goes back to and the result panel of each kind of battle.</summary>
    void OnEnd(bool win)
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

    void OnClose()
    {
        if (Guide01.GetInstance().gcom != null) Guide01.GetInstance().Show(false);
        if (BattlePanel.GetInstance().gcom != null) BattlePanel.GetInstance().Show(false);
    }
}
