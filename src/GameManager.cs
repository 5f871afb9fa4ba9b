using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

/// <summary>
/// The game's start class: the host adds it to the scene object "Main Camera". It holds the config
/// tables (localdata), the player's save (savedata) and the rules computed on them, and starts the
/// game and its guides.
/// </summary>
public class GameManager : MonoBehaviour {
    private static GameManager _instance;

    public static SaveData savedata;
    public static LocalData localdata;
    // Position id (1-6 team, 7-9 special heroes) of each team button, in the buttons' child order:
    // three rows of special, back and front place.
    public static int[] selfpos = new int[] { 7, 4, 1, 8, 5, 2, 9, 6, 3 };

    public int HeroMaxLevel = 100;
    public int MaxLevelChallengeTimes = 3;
    // Stamina of one campaign battle.
    public int powerOnce = 6;
    // Campaign levels whose first clear opens guide stage i + 1 (special heroes, treasure, -, daily, country).
    public int[] UnlockLevel = new int[] { 4, 6, 8, 10, 12 };

    // The main menu's unlock steps already shown.
    public bool[] loadingBoolList = new bool[8];
    public List<string> AnnounceList = new List<string>();
    public bool skipguide;
    // Item purchases (shop, gift) are offered.
    public bool itempay = true;

    public static GameManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
        localdata = new LocalData();
        savedata = SaveData.Load();
        // The start sequence (TestLoginPanel, then StartPanel, then the story or the main menu) begins here.
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    #region money and rewards
    /// <summary>
    /// Charges count of a currency (1 coin, 2 diamonds) when the player has enough; otherwise
    /// charges nothing and, if notice, tells the player.
    /// </summary>
    public bool IsMoneyEnough(int type, int count, bool notice)
    {
        AccountSave a = savedata.account;
        if ((type == 1 ? a.coin : a.diamond) < count)
        {
            if (notice)
            {
                UIManager.GetInstance().Notice(type == 1 ? "铜钱不足！" : "元宝不足！");
            }
            return false;
        }
        if (type == 1)
            a.coin -= count;
        else
            a.diamond -= count;
        savedata.Save();
        return true;
    }

    /// <summary>
    /// Grants the rewards and returns what each did. A hero or weapon already owned turns into
    /// the pieces of one (UpCount), and its process has no herosave/equipsave; a new one carries it.
    /// </summary>
    public List<RewardProcess> ToGetReward(List<Reward> rewards, bool save)
    {
        List<RewardProcess> list = new List<RewardProcess>();
        AccountSave a = savedata.account;
        for (int i = 0; i < rewards.Count; i++)
        {
            Reward r = rewards[i];
            RewardProcess p = new RewardProcess(r, default(RewardActionType));
            switch (r.type)
            {
                case RewardType.Coin:
                    a.coin += r.count;
                    break;
                case RewardType.Diamond:
                    a.diamond += r.count;
                    break;
                case RewardType.Power:
                    a.power += r.count;
                    break;
                case RewardType.Exp:
                    if (savedata.countrysave != null)
                        savedata.AddCountryExp(r.count);
                    break;
                case RewardType.Hero:
                    if (savedata.GetHeroSave(r.id) == null)
                    {
                        HeroSave hero = new HeroSave(r.id, 1, 1);
                        savedata.herolist.Add(hero);
                        p.SetHeroSave(hero);
                    }
                    else
                    {
                        p.UpCount = localdata.GetComposeAllCount(localdata.GetHeroInfo(r.id).quality);
                        AddPiece(savedata.heropiecesaves, r.id, p.UpCount);
                    }
                    break;
                case RewardType.HeroPiece:
                    AddPiece(savedata.heropiecesaves, r.id, r.count);
                    break;
                case RewardType.Equip:
                    if (savedata.GetEquipSave(r.id) == null)
                    {
                        EquipSave equip = new EquipSave();
                        equip.id = r.id;
                        savedata.equiplist.Add(equip);
                        p.SetEquipSave(equip);
                    }
                    else
                    {
                        p.UpCount = localdata.GetComposeAllCount(localdata.GetEquipInfo(r.id).quality);
                        AddPiece(savedata.equippiecesaves, r.id, p.UpCount);
                    }
                    break;
                case RewardType.EquipPiece:
                    AddPiece(savedata.equippiecesaves, r.id, r.count);
                    break;
                case RewardType.Material:
                    MaterialSave m = savedata.GetMaterialSave(r.id);
                    if (m == null)
                    {
                        m = new MaterialSave();
                        m.id = r.id;
                        savedata.materialsaves.Add(m);
                    }
                    m.count += r.count;
                    break;
                case RewardType.Chest:
                    ChestSave c = savedata.chestsaves.Find(x => x.id == r.id);
                    if (c == null)
                    {
                        c = new ChestSave();
                        c.id = r.id;
                        savedata.chestsaves.Add(c);
                    }
                    c.count += r.count;
                    break;
            }
            list.Add(p);
        }
        if (save)
        {
            savedata.Save();
        }
        return list;
    }

    private void AddPiece(List<HeroPieceSave> pieces, int id, int count)
    {
        HeroPieceSave p = pieces.Find(x => x.id == id);
        if (p == null)
        {
            p = new HeroPieceSave();
            p.id = id;
            pieces.Add(p);
        }
        p.count += count;
        p.isNew = true;
    }

    private void AddPiece(List<EquipPieceSave> pieces, int id, int count)
    {
        EquipPieceSave p = pieces.Find(x => x.id == id);
        if (p == null)
        {
            p = new EquipPieceSave();
            p.id = id;
            pieces.Add(p);
        }
        p.count += count;
        p.isNew = true;
    }
    #endregion

    #region heroes and team
    public AttributeInfo GetHeroAttribute(HeroSave save)
    {
        // Only the player's own hero wears a weapon; a save made for an enemy does not.
        bool own = savedata.GetHeroSave(save.id) == save;
        return GetHeroAttribute(save.id, save.lv, save.star, own, own ? savedata.GetEquipSaveByHero(save.id) : null, 0, save);
    }

    /// <summary>
    /// Stats of hero id at lv and star: the hero's base grows 10% a level and 20% a star above the
    /// first. With isself the player's weapon (equip, or the one worn when null) adds its quality and
    /// levels in percent of attack, and the fixed equipment of the player's save adds its bonus.
    /// Each strengthlv adds 10% to every stat (rival bases).
    /// </summary>
    public AttributeInfo GetHeroAttribute(int id, int lv, int star, bool isself, EquipSave equip, int strengthlv)
    {
        return GetHeroAttribute(id, lv, star, isself, isself && equip == null ? savedata.GetEquipSaveByHero(id) : equip, strengthlv, isself ? savedata.GetHeroSave(id) : null);
    }

    private AttributeInfo GetHeroAttribute(int id, int lv, int star, bool isself, EquipSave equip, int strengthlv, HeroSave fixedsave)
    {
        HeroInfo info = localdata.GetHeroInfo(id);
        float grow = (1 + (lv - 1) * 0.1f) * (1 + (star - 1) * 0.2f) * (1 + strengthlv * 0.1f);
        AttributeInfo a = new AttributeInfo();
        a.id = id;
        a.lv = lv;
        a.star = star;
        a.maxhp = (int)(info.hp * grow);
        a.att = (int)(info.attack * grow);
        a.def = (int)(info.defense * grow);
        if (isself && equip != null)
        {
            a.att += a.att * ((int)equip.GetInfo().quality * 5 + equip.lv + equip.star * 5) / 100;
        }
        if (fixedsave != null)
        {
            for (int i = 0; i < localdata.fixedequiplist.Count && i < fixedsave.fixedequiplvlist.Count; i++)
            {
                AddtionInfo add = GetFixedEquipAddition(localdata.fixedequiplist[i], fixedsave.fixedequiplvlist[i], fixedsave.fixedequipsteplist[i]);
                if (add.type == 0)
                    a.att += add.addvalue;
                else if (add.type == 1)
                    a.def += add.addvalue;
                else
                    a.maxhp += add.addvalue;
            }
        }
        // Skill resistance follows defence and the star.
        a.def2 = a.def * (star + 1) / 10;
        a.fightpower = a.maxhp / 5 + a.att * 2 + a.def + a.def2;
        return a;
    }

    /// <summary>The team's fight power (heroes and special heroes on it); also keeps the highest ever.</summary>
    public int GetFightPower()
    {
        int power = 0;
        List<int> team = savedata.account.teamlist;
        for (int i = 0; i < team.Count; i++)
        {
            HeroSave save = team[i] > 0 ? savedata.GetHeroSave(team[i]) : null;
            if (save != null)
                power += GetHeroAttribute(save).fightpower;
        }
        for (int i = 0; i < savedata.specialherolist.Count; i++)
        {
            SpecialHeroSave s = savedata.specialherolist[i];
            if (s.on)
                power += GetHeroAttribute(GetSpecialHeroID(s.step), s.lv, s.step, false, null, 0).fightpower;
        }
        if (power > savedata.account.MaxHistoryFightPower)
        {
            savedata.account.MaxHistoryFightPower = power;
            savedata.Save();
        }
        return power;
    }

    public HeroInfo GetTeamBest()
    {
        return GetTeamBest(new List<int>());
    }

    /// <summary>The strongest hero on the team that is not one of except; null when there is none.</summary>
    public HeroInfo GetTeamBest(List<int> except)
    {
        HeroInfo best = null;
        int bestpower = -1;
        List<int> team = savedata.account.teamlist;
        for (int i = 0; i < team.Count; i++)
        {
            HeroSave save = team[i] > 0 && !except.Contains(team[i]) ? savedata.GetHeroSave(team[i]) : null;
            if (save == null)
                continue;
            int power = GetHeroAttribute(save).fightpower;
            if (power > bestpower)
            {
                bestpower = power;
                best = save.GetInfo();
            }
        }
        return best;
    }

    /// <summary>The hero id a special hero shows at step (1-3).</summary>
    public int GetSpecialHeroID(int step)
    {
        return 1000 + step;
    }

    /// <summary>Ids of owned heroes not on the team.</summary>
    public List<int> GetUnUsedHeroList()
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < savedata.herolist.Count; i++)
        {
            if (savedata.IsOnBattle(savedata.herolist[i].id) == 0)
                ids.Add(savedata.herolist[i].id);
        }
        return ids;
    }

    /// <summary>An owned hero could join the team: it is off the team and not away on a mission.</summary>
    public bool CheckCanUpHero()
    {
        for (int i = 0; i < savedata.herolist.Count; i++)
        {
            int id = savedata.herolist[i].id;
            if (savedata.IsOnBattle(id) == 0 && !savedata.IsOnCountryMission(id))
                return true;
        }
        return false;
    }

    /// <summary>The team button's red point: after the first guides, a free place and a hero for it, or a special hero off the team.</summary>
    public bool GetTeamRedPoint()
    {
        if (savedata.account.guide[0] <= 4)
            return false;
        if (savedata.GetTeamCount() < savedata.account.teamlist.Count && CheckCanUpHero())
            return true;
        return savedata.account.guide[1] > 0 && savedata.specialherolist.Exists(s => !s.on);
    }

    /// <summary>Usable heroes of the quality not yet owned.</summary>
    public List<HeroInfo> GetHeroByQuality(Quality quality)
    {
        return GetHeroByQuaAndCountry(quality, Country.All);
    }

    public List<HeroInfo> GetHeroByQuaAndCountry(Quality quality, Country country)
    {
        return localdata.GetHeroInfoByQuaAndCountry(quality, country).FindAll(h => savedata.GetHeroSave(h.id) == null);
    }

    /// <summary>Heroes the flash sale may offer: usable orange heroes not yet owned.</summary>
    public List<HeroInfo> GetSendHero()
    {
        return GetHeroByQuality(Quality.Orange);
    }

    /// <summary>The weapons of the list not yet owned.</summary>
    public List<EquipInfo> GetEquipByChestList(List<int> ids)
    {
        List<EquipInfo> list = new List<EquipInfo>();
        for (int i = 0; i < ids.Count; i++)
        {
            if (savedata.GetEquipSave(ids[i]) == null)
                list.Add(localdata.GetEquipInfo(ids[i]));
        }
        return list;
    }

    /// <summary>Heroes of the encyclopedia owned.</summary>
    public int GetDicHave()
    {
        return savedata.herolist.FindAll(h => localdata.GetHeroInfo(h.id).canuse).Count;
    }

    public int GetDicAll()
    {
        return localdata.herolist.FindAll(h => h.canuse).Count;
    }
    #endregion

    #region unlocks and fixed equipment
    /// <summary>
    /// The level whose first clear unlocks a feature, e.g. "通关第二章第6关": the building when
    /// isbuilding, else the model (special heroes).
    /// </summary>
    public string GetUnlockTips(UnlockModelType model, UnlockBuildingType building, bool isbuilding)
    {
        int index = 0;
        if (isbuilding)
        {
            switch (building)
            {
                case UnlockBuildingType.Treasure:
                case UnlockBuildingType.Arena: index = 1; break;
                case UnlockBuildingType.Daily: index = 3; break;
                case UnlockBuildingType.Country: index = 4; break;
            }
        }
        LevelInfo level = localdata.GetLevelInfo(UnlockLevel[index]);
        return "通关第" + GetNumText(level.mapID) + "章" + level.name;
    }

    /// <summary>The star at which skill i (0-based) opens: 1, 2, 3, ...</summary>
    public int GetUnlockStar(int i, Quality quality)
    {
        return i + 1;
    }

    /// <summary>The level at which talent i (0-based) opens: 10, 20, 30, ...</summary>
    public int GetUnlockLv(int i)
    {
        return (i + 1) * 10;
    }

    public AddtionInfo GetFixedEquipAddition(FixedEquip info, int lv, int step)
    {
        return info.GetAddtion(lv, step);
    }

    /// <summary>The levels and coin to raise a fixed equipment from lv to the next multiple of ten.</summary>
    public FixedEquipUpData GetFixedEquipAddLevel(int lv, Quality quality)
    {
        FixedEquipUpData data = new FixedEquipUpData();
        data.addLevel = lv / 10 * 10 + 10 - lv;
        for (int l = lv; l < lv + data.addLevel; l++)
        {
            data.toMaxCoin += localdata.GetFixedEquipPrice(l, quality);
        }
        return data;
    }

    #endregion

    #region text
    /// <summary>An inline icon of a currency for rich text.</summary>
    public string GetPictrue(RewardType type)
    {
        string icon = type == RewardType.Coin ? "UI_zjm_tqb" : type == RewardType.Diamond ? "UI_zjm_ybb" : "UI_zjm_bzb";
        return "<img src='ui://Lib/" + icon + "' width='40' height='40'/>";
    }

    /// <summary>A number from 1 to 99 in Chinese numerals, e.g. 12 gives 十二.</summary>
    public string GetNumText(int n)
    {
        string[] d = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
        if (n < 10)
            return d[n];
        return (n / 10 > 1 ? d[n / 10] : "") + "十" + (n % 10 > 0 ? d[n % 10] : "");
    }

    public List<T> Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
        return list;
    }
    #endregion

    public GameType gameType = GameType.Normal;

    // The start: the shared packages, the payment SDK, then the test gate in front of StartPanel.
    void Start()
    {
        UIPackage.AddPackage("ui/Lib");
        UIPackage.AddPackage("ui/start");
        GSDKpay.GetInstance().Init();
        TestLoginPanel.GetInstance().Show(true);
    }

    /// <summary>Owned heroes to choose from for type, of country (All for any), in that list's order.</summary>
    public List<HeroSave> GetMyHeroList(ChooseHeroType type, Country country)
    {
        List<HeroSave> list = savedata.herolist.FindAll(h => country == Country.All || h.GetInfo().country == country);
        switch (type)
        {
            case ChooseHeroType.TEAM: list.Sort(new HeroComparerTeam()); break;
            case ChooseHeroType.TEAMAlreadyHave: list.Sort(new HeroComparerTeamAlreadyHave()); break;
            case ChooseHeroType.TRAIN: list.Sort(new HeroComparerTrain()); break;
            case ChooseHeroType.MissionSend: list.Sort(new HeroComparerMissionSend(country)); break;
        }
        return list;
    }

    /// <summary>
    /// Starts the guide that is due at the main menu. True when it takes the screen over (the tutorial
    /// battle's guide), so the menu closes; the other guides lead over the menu's own buttons.
    /// </summary>
    public bool CheckGuide()
    {
        int[] g = savedata.account.guide;
        if (g[0] < 2)
        {
            Guide01.GetInstance().Show(true);
            return true;
        }
        if (g[0] == 2)
            Guide02.GetInstance().Show(true);
        else if (g[0] == 3)
            Guide03.GetInstance().Show(true);
        else if (g[1] == 1)
            GuideSpecial.GetInstance().Show(true);
        else if (g[2] == 1 || g[2] == 2)
            GuideTreasure.GetInstance().Show(true);
        return false;
    }
}
