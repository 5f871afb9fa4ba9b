using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// The player's save: one JSON file in persistentDataPath, written on each change. Methods that
/// change it write it themselves; callers that change a field directly call Save (or the Save*
/// method of that part) afterwards.
/// </summary>
public class SaveData
{
    private const string FileName = "savedata.json";

    public AccountSave account = new AccountSave();
    public List<HeroSave> herolist = new List<HeroSave>();
    public List<EquipSave> equiplist = new List<EquipSave>();
    public List<EquipPieceSave> equippiecesaves = new List<EquipPieceSave>();
    public List<HeroPieceSave> heropiecesaves = new List<HeroPieceSave>();
    public List<ChestSave> chestsaves = new List<ChestSave>();
    public List<MaterialSave> materialsaves = new List<MaterialSave>();
    public List<SpecialHeroSave> specialherolist = new List<SpecialHeroSave>();
    public List<TrainSave> trainsaves = new List<TrainSave>();
    public List<LevelSave> levelsaves = new List<LevelSave>();
    public List<MapSceneSave> mapscenesaves = new List<MapSceneSave>();
    public int NewLevelID = 1;
    public CountrySave countrysave;
    public List<CountryFightSave> countryfightsaves = new List<CountryFightSave>();
    public List<CountrySpecialFightSave> countryspecialfightsaves = new List<CountrySpecialFightSave>();
    public List<CountryMissionSave> countrymissionsaves = new List<CountryMissionSave>();
    public List<CountryFightRecordSave> countryfightrecordsaves = new List<CountryFightRecordSave>();
    public List<LuckDrawSave> luckdrawsaves = new List<LuckDrawSave>();
    public List<DailyTaskSave> dailytasksaves = new List<DailyTaskSave>();
    public DailyTaskProgress dailytaskprogress = new DailyTaskProgress();
    public List<paystrInfo> paystrlist = new List<paystrInfo>();

    public static string GetPath()
    {
        return Path.Combine(Application.persistentDataPath, FileName);
    }

    /// <summary>Reads the save file; a new player (no file) starts from a fresh save.</summary>
    public static SaveData Load()
    {
        string path = GetPath();
        if (!File.Exists(path))
        {
            SaveData data = new SaveData();
            // The starting hero, at team position 1, which the first guide empties for the pub's hero.
            data.herolist.Add(new HeroSave(402, 1, 1));
            return data;
        }
        return JsonMapper.ToObject<SaveData>(File.ReadAllText(path));
    }

    public void Save()
    {
        File.WriteAllText(GetPath(), JsonMapper.ToJson(this));
    }

    #region account
    public void SetGuide(int index, int value)
    {
        account.guide[index] = value;
        Save();
    }

    public void SetGuideStep(int index, int value)
    {
        account.guidestep[index] = value;
        Save();
    }

    public string GetAction(string key)
    {
        JsonData j = JsonMapper.ToObject(account.action);
        return j.ContainsKey(key) ? j[key].ToString() : "0";
    }

    private void SetAction(string key, JsonData value)
    {
        JsonData j = JsonMapper.ToObject(account.action);
        j[key] = value;
        account.action = j.ToJson();
    }

    public void SetNickName(string name)
    {
        account.nickname = name;
        Save();
    }

    public void SetAccountID(string id)
    {
        account.AccountID = id;
        Save();
    }

    public void SetCdkUid(string uid)
    {
        account.cdk_uid = uid;
        Save();
    }

    public void UpdateSaveUnlock(int value)
    {
        account.saveUnlock = value;
        Save();
    }

    public void UsePower(int count)
    {
        account.power -= count;
        Save();
    }

    public void SetFreeMopUpCount(int count)
    {
        account.freemopupcount = count;
        Save();
    }

    /// <summary>Adds a payment (in yuan) to the total paid; a payment ends the run of days without one.</summary>
    public void AddPayCount(int yuan)
    {
        SetAction("pay", int.Parse(GetAction("pay")) + yuan);
        SetAction("nopayday", 0);
        Save();
    }

    public void InsertPayStr(paystrInfo info)
    {
        paystrlist.Add(info);
        Save();
    }

    public void DeletePayStr(string orderid)
    {
        paystrlist.RemoveAll(p => p.orderid == orderid);
        Save();
    }

    /// <summary>Records a flash-sale offer of a hero: one more offer today, shown from now on.</summary>
    public void AddSendHeroCount(int heroid)
    {
        SetAction("sendherotoday", int.Parse(GetAction("sendherotoday")) + 1);
        SetAction("sendherocount", heroid);
        SetAction("sendherodate", DateTime.Now.ToString());
        SetAction("canshow", "0");
        Save();
    }

    /// <summary>
    /// Called at start and every minute. On the first call of a new day it resets what is daily
    /// (tries, offers, plunder chests, beaten special events), counts one more day without
    /// payment, runs the task, lucky draw and mission screens' next-day code, replaces the
    /// plundered bases, and returns true.
    /// </summary>
    public bool Login()
    {
        DateTime last;
        if (DateTime.TryParse(account.logindate, out last) && last.Date == DateTime.Now.Date)
        {
            return false;
        }
        account.logindate = DateTime.Now.ToString();
        SetAction("nopayday", int.Parse(GetAction("nopayday")) + 1);
        SetAction("sendherotoday", 0);
        for (int i = 0; i < levelsaves.Count; i++)
        {
            levelsaves[i].challengeTimes = 0;
        }
        for (int i = 0; i < mapscenesaves.Count; i++)
        {
            mapscenesaves[i].challengeTimes = 0;
        }
        if (countrysave != null)
        {
            countrysave.boxIndex = 0;
        }
        countryspecialfightsaves.RemoveAll(s => s.bad == 1);
        // The special events left keep ids 1..n, which new events follow.
        for (int i = 0; i < countryspecialfightsaves.Count; i++)
        {
            countryspecialfightsaves[i].id = i + 1;
        }
        Save();
        DailyTaskPanel.GetInstance().onNextDay();
        LuckDrawPanel.GetInstance().onNextDay();
        MissionPanel.GetInstance().onNextDay();
        CountryFightPanel.GetInstance().RefreshData();
        return true;
    }
    #endregion

    #region arena
    /// <summary>A win: one more star, or with three stars the next rank at zero stars.</summary>
    public void AddRankStar()
    {
        if (account.rankstar < 3)
        {
            account.rankstar++;
        }
        else if (GameManager.localdata.GetRankInfo(account.rank + 1) != null)
        {
            account.rank++;
            account.rankstar = 0;
        }
        Save();
    }

    /// <summary>A loss: one star less, or with none the rank below at two stars.</summary>
    public void MinusRankStar()
    {
        if (account.rankstar > 0)
        {
            account.rankstar--;
        }
        else if (account.rank > 1)
        {
            account.rank--;
            account.rankstar = 2;
        }
        Save();
    }

    /// <summary>The rank box of the next rank has been granted.</summary>
    public void SetHighestRank()
    {
        if (account.highestRank < account.rank)
        {
            account.highestRank++;
            Save();
        }
    }

    /// <summary>Marks an arena battle as running or over.</summary>
    public void IsAIBattling(bool b)
    {
        account.aibattling = b;
        Save();
    }
    #endregion

    #region heroes and team
    public HeroSave GetHeroSave(int id)
    {
        return herolist.Find(h => h.id == id);
    }

    /// <summary>The hero's team position (1..6), 0 when not on the team.</summary>
    public int IsOnBattle(int heroid)
    {
        return heroid > 0 ? account.teamlist.IndexOf(heroid) + 1 : 0;
    }

    public int GetTeamCount()
    {
        int n = 0;
        for (int i = 0; i < account.teamlist.Count; i++)
        {
            if (account.teamlist[i] > 0)
                n++;
        }
        return n;
    }

    public void SetHeroOn(int pos, int heroid)
    {
        account.teamlist[pos - 1] = heroid;
        Save();
    }

    public void SetHeroOffByPos(int pos)
    {
        account.teamlist[pos - 1] = 0;
        Save();
    }

    /// <summary>Takes the hero off the team; returns the position it left, 0 if it was not on.</summary>
    public int SetHeroOffByHero(int heroid)
    {
        int pos = IsOnBattle(heroid);
        if (pos > 0)
        {
            SetHeroOffByPos(pos);
        }
        return pos;
    }

    /// <summary>Raises the hero to level lv (never lowers it) and returns its save.</summary>
    public HeroSave UpToLvHeroSave(int heroid, int lv)
    {
        HeroSave save = GetHeroSave(heroid);
        if (save.lv < lv)
        {
            save.lv = Math.Min(lv, GameManager.GetInstance().HeroMaxLevel);
            Save();
        }
        return save;
    }

    /// <summary>A hero of that quality (and soldier type) not yet owned, picked at random; null when all are owned.</summary>
    public Reward PubHeroByQuality(Quality quality, SoldierType soldiertype)
    {
        List<HeroInfo> list = GameManager.GetInstance().GetHeroByQuality(quality);
        if (soldiertype != SoldierType.All)
        {
            list.RemoveAll(h => GameManager.localdata.GetSoldierInfo(h.soldierid).type != soldiertype);
        }
        if (list.Count == 0)
        {
            return null;
        }
        return new Reward(RewardType.Hero, list[UnityEngine.Random.Range(0, list.Count)].id, 1);
    }

    public SpecialHeroSave GetSpecialHeroSave(int id)
    {
        return specialherolist.Find(s => s.id == id);
    }

    public void SetSpecialHeroOn(int id, bool on)
    {
        GetSpecialHeroSave(id).on = on;
        Save();
    }
    #endregion

    #region equipment, pieces, chests and materials
    public EquipSave GetEquipSave(int id)
    {
        return equiplist.Find(e => e.id == id);
    }

    public List<EquipSave> GetEquipSaveList()
    {
        return new List<EquipSave>(equiplist);
    }

    public EquipSave GetEquipSaveByHero(int heroid)
    {
        return equiplist.Find(e => e.host == heroid);
    }

    public void UnWearEquipHeroPos(int heroid)
    {
        EquipSave save = GetEquipSaveByHero(heroid);
        if (save != null)
        {
            save.host = 0;
            Save();
        }
    }

    /// <summary>Every special weapon of that quality is owned.</summary>
    public bool HasAllEquipByQuality(Quality quality)
    {
        List<EquipInfo> all = GameManager.localdata.equiplist;
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].quality == quality && GetEquipSave(all[i].id) == null)
                return false;
        }
        return true;
    }

    public EquipPieceSave GetEquipPieceSave(int id)
    {
        return equippiecesaves.Find(p => p.id == id);
    }

    public bool hasChest()
    {
        return chestsaves.Exists(c => c.count > 0);
    }

    public MaterialSave GetMaterialSave(int id)
    {
        return materialsaves.Find(m => m.id == id);
    }

    /// <summary>Spends count of a material; when short nothing is spent and, if notice, the player is told.</summary>
    public bool UseMaterial(int id, int count, bool notice)
    {
        MaterialSave save = GetMaterialSave(id);
        if (save == null || save.count < count)
        {
            if (notice)
            {
                UIManager.GetInstance().Notice("材料不足！");
            }
            return false;
        }
        save.count -= count;
        Save();
        return true;
    }

    /// <summary>Raises the level of fixed equipment slot (1-based) of a hero.</summary>
    public void AddFixedEquipLv(int heroid, int slot, int count)
    {
        GetHeroSave(heroid).fixedequiplvlist[slot - 1] += count;
        Save();
    }

    public void AddFixedEquipStar(int heroid, int slot)
    {
        GetHeroSave(heroid).fixedequipsteplist[slot - 1]++;
        Save();
    }
    #endregion

    #region training
    public TrainSave GetTrainSave(int id)
    {
        return trainsaves.Find(t => t.id == id);
    }

    public void AddTrainSave(int id)
    {
        if (GetTrainSave(id) == null)
        {
            TrainSave save = new TrainSave();
            save.id = id;
            trainsaves.Add(save);
            Save();
        }
    }

    public void DeleteTrainSave(int id)
    {
        trainsaves.RemoveAll(t => t.id == id);
        Save();
    }

    /// <summary>Starts training a hero in slot id up to level lv, from now.</summary>
    public void SetTrainHero(int id, int heroid, int lv)
    {
        TrainSave save = GetTrainSave(id);
        save.heroid = heroid;
        save.targetlv = lv;
        save.traintime = DateTime.Now.ToString();
        dailytaskprogress.traintimes++;
        Save();
    }

    /// <summary>Empties training slot id.</summary>
    public void SetTrainOver(int id)
    {
        TrainSave save = GetTrainSave(id);
        if (save != null)
        {
            save.heroid = 0;
            save.targetlv = 0;
            save.traintime = "0";
            Save();
        }
    }

    public bool IsOnTrain(int heroid)
    {
        return trainsaves.Exists(t => t.heroid == heroid);
    }

    /// <summary>Heroes below the top level and not training; onlyteam counts only those on the team.</summary>
    public int GetCanTrainHeroNum(bool onlyteam)
    {
        int n = 0;
        for (int i = 0; i < herolist.Count; i++)
        {
            HeroSave h = herolist[i];
            if (h.lv < GameManager.GetInstance().HeroMaxLevel && !IsOnTrain(h.id) && (!onlyteam || IsOnBattle(h.id) > 0))
                n++;
        }
        return n;
    }
    #endregion

    #region levels
    /// <summary>The level's save; a level never played gets a blank one (not stored).</summary>
    public LevelSave GetLevelSave(int id)
    {
        LevelSave save = levelsaves.Find(l => l.id == id);
        if (save == null)
        {
            save = new LevelSave();
            save.id = id;
        }
        return save;
    }

    private LevelSave GetOrAddLevelSave(int id)
    {
        LevelSave save = levelsaves.Find(l => l.id == id);
        if (save == null)
        {
            save = new LevelSave();
            save.id = id;
            levelsaves.Add(save);
        }
        return save;
    }

    /// <summary>The chapter's save; a chapter never played gets a blank one (stored).</summary>
    public MapSceneSave GetMapSceneSave(int id)
    {
        MapSceneSave save = mapscenesaves.Find(m => m.id == id);
        if (save == null)
        {
            save = new MapSceneSave();
            save.id = id;
            mapscenesaves.Add(save);
        }
        return save;
    }

    /// <summary>
    /// A campaign level won with star stars: keeps the best stars, counts a try, and a first clear
    /// of the newest level opens the next one.
    /// </summary>
    public void UpdateLevelSave(int id, int star)
    {
        LevelSave save = GetOrAddLevelSave(id);
        save.star = Math.Max(save.star, star);
        save.challengeTimes++;
        if (id == NewLevelID && star > 0)
        {
            NewLevelID = GameManager.localdata.GetNextLevel(id)[0];
        }
        Save();
    }

    /// <summary>A daily level won: keeps the best stars; the try counts on its chapter.</summary>
    public void UpdateDailyLevelSave(int id, int star)
    {
        LevelSave save = GetOrAddLevelSave(id);
        save.star = Math.Max(save.star, star);
        GetMapSceneSave(GameManager.localdata.GetLevelInfo(id).mapID).challengeTimes++;
        Save();
    }

    /// <summary>Clears a level times without a battle: counts the tries and rolls each clear's rewards (granted by the caller).</summary>
    public List<List<Reward>> mopUpLevel(int id, int times)
    {
        LevelInfo info = GameManager.localdata.GetLevelInfo(id);
        List<List<Reward>> all = new List<List<Reward>>();
        for (int t = 0; t < times; t++)
        {
            List<Reward> rewards = new List<Reward>();
            for (int i = 0; i < info.rewardChanceList.Count; i++)
            {
                if (UnityEngine.Random.Range(0, 100) < info.rewardChanceList[i].chance)
                {
                    Reward r = info.rewardChanceList[i].reward;
                    rewards.Add(new Reward(r.type, r.id, r.count));
                }
            }
            all.Add(rewards);
        }
        if (info.isDaily)
            GetMapSceneSave(info.mapID).challengeTimes += times;
        else
            GetOrAddLevelSave(id).challengeTimes += times;
        Save();
        return all;
    }

    /// <summary>Box boxindex (1..3) of a chapter has been claimed.</summary>
    public void SetMapsceneBoxStat(int id, int boxindex)
    {
        GetMapSceneSave(id).crewardstat.BoxRewardStat = boxindex + 1;
        Save();
    }
    #endregion

    #region country
    public void UpdateCountrySave(CountrySave save)
    {
        countrysave = save;
        Save();
    }

    /// <summary>Adds base experience, levelling up while it reaches the level's need; true if the level rose.</summary>
    public bool AddCountryExp(int exp)
    {
        bool up = false;
        int top = GameManager.localdata.countryminelist[GameManager.localdata.countryminelist.Count - 1].id;
        countrysave.exp += exp;
        while (countrysave.lv < top && countrysave.exp >= countrysave.GetMineInfo().upExp)
        {
            countrysave.exp -= countrysave.GetMineInfo().upExp;
            countrysave.lv++;
            up = true;
        }
        Save();
        return up;
    }

    /// <summary>Adds to the coin mine's store, up to its cap, and stamps the time counted up to.</summary>
    public void AddCountryCoinMineMemory(float count)
    {
        countrysave.coinMemory = Math.Min(countrysave.coinMemory + count, countrysave.GetMineInfo().coinMaxMemory);
        countrysave.coinMineGetTime = DateTime.Now.ToString();
        Save();
    }

    public void AddCountryPowerMineMemory(float count)
    {
        countrysave.powerMemory = Math.Min(countrysave.powerMemory + count, countrysave.GetMineInfo().powerMaxMemory);
        countrysave.powerMineGetTime = DateTime.Now.ToString();
        Save();
    }

    /// <summary>Collects the whole coins stored into the account; returns how many.</summary>
    public int TakeCountryCoinMineMemory()
    {
        int n = (int)countrysave.coinMemory;
        countrysave.coinMemory -= n;
        account.coin += n;
        Save();
        return n;
    }

    public int TakeCountryPowerMineMemory()
    {
        int n = (int)countrysave.powerMemory;
        countrysave.powerMemory -= n;
        account.power += n;
        Save();
        return n;
    }

    /// <summary>Plunder box index has been claimed.</summary>
    public void UpdateCountryBox(int index)
    {
        countrysave.boxIndex = index;
        Save();
    }

    public CountryFightSave GetCountryFightSaveByCity(int city)
    {
        return countryfightsaves.Find(s => s.city == city);
    }

    /// <summary>Stores a rival base, replacing the one with the same id.</summary>
    public void SaveCountryFightSave(CountryFightSave save)
    {
        int i = countryfightsaves.FindIndex(s => s.id == save.id);
        if (i >= 0)
            countryfightsaves[i] = save;
        else
            countryfightsaves.Add(save);
        Save();
    }

    public CountrySpecialFightSave GetCountrySpecialFightByCity(int pos)
    {
        return countryspecialfightsaves.Find(s => s.specialcityPositionID == pos);
    }

    public void SaveCountrySpecialFightSave(CountrySpecialFightSave save)
    {
        int i = countryspecialfightsaves.FindIndex(s => s.id == save.id);
        if (i >= 0)
            countryspecialfightsaves[i] = save;
        else
            countryspecialfightsaves.Add(save);
        Save();
    }

    /// <summary>How many special events of that type are on the map.</summary>
    public int GetSpecialTypeCount(int type)
    {
        return countryspecialfightsaves.FindAll(s => s.GetInfo().type == type).Count;
    }

    /// <summary>Stores a mission slot, replacing the one with the same index.</summary>
    public void saveCountryMission(CountryMissionSave save)
    {
        int i = countrymissionsaves.FindIndex(s => s.index == save.index);
        if (i >= 0)
            countrymissionsaves[i] = save;
        else
            countrymissionsaves.Add(save);
        Save();
    }

    public CountryMissionSave GetCountryMissionSaveByIndex(int index)
    {
        return countrymissionsaves.Find(s => s.index == index);
    }

    public CountryMissionSave GetCountryMissionSaveById(int id)
    {
        return countrymissionsaves.Find(s => s.id == id);
    }

    /// <summary>Sends the heroes on the mission, which runs from now.</summary>
    public void SendHeroToCountryMission(CountryMissionSave save, List<int> heroids)
    {
        save.heroIdList = new List<int>(heroids);
        save.state = 1;
        save.beginTime = DateTime.Now;
        saveCountryMission(save);
    }

    /// <summary>The hero is away on a mission not yet claimed.</summary>
    public bool IsOnCountryMission(int heroid)
    {
        return countrymissionsaves.Exists(s => (s.state == 1 || s.state == 2) && s.heroIdList.Contains(heroid));
    }

    /// <summary>Ids of owned heroes not away on a mission.</summary>
    public List<int> GetHeroCanuseInCountry()
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < herolist.Count; i++)
        {
            if (!IsOnCountryMission(herolist[i].id))
                ids.Add(herolist[i].id);
        }
        return ids;
    }

    /// <summary>
    /// An AI lord raids the base, taking robRate of each store; returns the record, or null when the
    /// food store is too low for a raid (under 3 to take).
    /// </summary>
    public CountryFightRecordSave CountryBeRobbedByAI(AiInfo ai, float robRate)
    {
        int power = (int)(countrysave.powerMemory * robRate);
        if (power < 3)
        {
            return null;
        }
        int coin = (int)(countrysave.coinMemory * robRate);
        countrysave.powerMemory -= power;
        countrysave.coinMemory -= coin;
        CountryFightRecordSave record = new CountryFightRecordSave();
        for (int i = 0; i < countryfightrecordsaves.Count; i++)
        {
            record.id = Math.Max(record.id, countryfightrecordsaves[i].id);
        }
        record.id++;
        record.aiid = ai.id;
        record.recordType = 1;
        record.robbedCoin = coin;
        record.robbedPower = power;
        record.fightTime = DateTime.Now;
        record.isNew = true;
        countryfightrecordsaves.Add(record);
        Save();
        return record;
    }

    /// <summary>Whether a paying player's raid this time is the light one (even odds).</summary>
    public bool IsRobEnemySlightly()
    {
        return UnityEngine.Random.Range(0, 2) == 0;
    }
    #endregion

    #region daily tasks
    public void SaveDailyTaskProgress()
    {
        Save();
    }

    public void ResetDailyTaskProgress()
    {
        dailytaskprogress = new DailyTaskProgress();
        Save();
    }

    public void ClearAllDailyTask()
    {
        dailytasksaves.Clear();
        Save();
    }

    public DailyTaskSave GetDailyTaskSave(int id)
    {
        return dailytasksaves.Find(s => s.id == id);
    }

    public void SaveDailyTask(DailyTaskSave save)
    {
        int i = dailytasksaves.FindIndex(s => s.id == save.id);
        if (i >= 0)
            dailytasksaves[i] = save;
        else
            dailytasksaves.Add(save);
        Save();
    }

    /// <summary>Claims a finished task: its activity points and rewards; null if it is not finished or already claimed.</summary>
    public List<RewardProcess> FinishDailyTask(DailyTaskSave save)
    {
        DailyTaskSave own = GetDailyTaskSave(save.id);
        DailyTaskInfo info = own.GetInfo();
        if (own.state != 0 || own.GetProgress() < info.GetCondition())
        {
            return null;
        }
        own.state = 1;
        dailytaskprogress.activecount += info.activity;
        Save();
        return GameManager.GetInstance().ToGetReward(info.rewardList, true);
    }
    #endregion

    #region lucky draw
    public void ClearAllLuckDrawSave()
    {
        luckdrawsaves.Clear();
        Save();
    }

    public LuckDrawSave GetLuckDrawSave(int id)
    {
        return luckdrawsaves.Find(s => s.id == id);
    }

    public void SaveLuckDraw(LuckDrawSave save)
    {
        int i = luckdrawsaves.FindIndex(s => s.id == save.id);
        if (i >= 0)
            luckdrawsaves[i] = save;
        else
            luckdrawsaves.Add(save);
        Save();
    }

    /// <summary>Card pos (1..6) of draw id turned up value (0 bad, 1..3 a reward).</summary>
    public void LuckDrawBox(int id, int value, int pos)
    {
        GetLuckDrawSave(id).stat[pos - 1] = value;
        Save();
    }

    /// <summary>A draw was won in full; the first one is guaranteed, later ones are not.</summary>
    public void DrawLuckUse()
    {
        SetAction("drawLuck", int.Parse(GetAction("drawLuck")) + 1);
        Save();
    }
    #endregion
}
