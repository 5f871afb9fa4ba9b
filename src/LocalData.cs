using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The config tables, read once from the JSON files in Resources/data/. Infos that carry
/// reward lists, and lists of infos, are handed out as copies, since callers change them in
/// place (swapping chests, removing entries).
/// </summary>
public class LocalData {
    // Pieces needed to compose one item, by quality.
    static int[] composeCount = { 0, 10, 10, 20, 40, 80 };

    public List<HeroInfo> herolist = Load<HeroInfo>("heroes");
    public List<SoldierInfo> soldierlist = Load<SoldierInfo>("soldiers");
    public List<SkillInfo> skilllist = Load<SkillInfo>("skills");
    public List<TalentInfo> talentlist = Load<TalentInfo>("talents");
    public List<FateInfo> fatelist = Load<FateInfo>("fates");
    public List<DicInfo> diclist = Load<DicInfo>("dics");
    public List<EquipInfo> equiplist = Load<EquipInfo>("equips");
    // One entry per fixed-equipment slot, in slot order.
    public List<FixedEquip> fixedequiplist = Load<FixedEquip>("fixedequips");
    public List<ChestInfo> chestlist = Load<ChestInfo>("chests");
    public List<MaterialInfo> materiallist = Load<MaterialInfo>("materials");
    public List<LevelInfo> levellist = Load<LevelInfo>("levels");
    public List<MapSceneInfo> mapscenelist = Load<MapSceneInfo>("mapscenes");
    public List<AiInfo> ais = Load<AiInfo>("ais");
    public List<RankInfo> ranklist = Load<RankInfo>("ranks");
    public List<CountryMineInfo> countryminelist = Load<CountryMineInfo>("countrymines");
    public List<CountryMissionInfo> countrymissionlist = Load<CountryMissionInfo>("countrymissions");
    public List<CountrySpecialFightInfo> countryspecialfightlist = Load<CountrySpecialFightInfo>("countryspecialfights");
    // The rewards of the three country boxes.
    public List<List<Reward>> countryBoxRewardList = Load<List<Reward>>("countryboxes");
    public List<DialogInfo> dialoglist = Load<DialogInfo>("dialogs");
    public List<GuideTextInfo> guidetextlist = Load<GuideTextInfo>("guidetexts");
    public List<DailyTaskInfo> dailytasklist = Load<DailyTaskInfo>("dailytasks");
    public List<LuckDrawInfo> luckdrawlist = Load<LuckDrawInfo>("luckdraws");
    public List<SpecialHeroInfo> specialherolist = Load<SpecialHeroInfo>("specialheroes");

    static List<T> Load<T>(string name) {
        return JsonMapper.ToObject<List<T>>(Resources.Load<TextAsset>("data/" + name).text);
    }

    static T Copy<T>(T o) {
        return o == null ? o : JsonMapper.ToObject<T>(JsonMapper.ToJson(o));
    }

    static List<T> Copies<T>(List<T> list, Predicate<T> match) {
        return list.FindAll(match).ConvertAll(Copy);
    }

    public HeroInfo GetHeroInfo(int id) {
        return herolist.Find(x => x.id == id);
    }

    /// <summary>
    /// Usable heroes of a quality and country (Country.All for any country).
    /// </summary>
    public List<HeroInfo> GetHeroInfoByQuaAndCountry(Quality quality, Country country) {
        return herolist.FindAll(x => x.canuse && x.quality == quality && (country == Country.All || x.country == country));
    }

    public List<HeroInfo> GetHeroInfoByCountry(Country country) {
        return herolist.FindAll(x => x.canuse && (country == Country.All || x.country == country));
    }

    public SoldierInfo GetSoldierInfo(int id) {
        return soldierlist.Find(x => x.id == id);
    }

    public SkillInfo GetSkillInfo(int id) {
        return skilllist.Find(x => x.id == id);
    }

    public TalentInfo GetTalentInfo(int id) {
        return talentlist.Find(x => x.id == id);
    }

    public FateInfo GetFateInfo(int id) {
        return fatelist.Find(x => x.id == id);
    }

    public DicInfo GetDicInfoByHeroID(int heroid) {
        return diclist.Find(x => x.id == heroid);
    }

    public EquipInfo GetEquipInfo(int id) {
        return equiplist.Find(x => x.id == id);
    }

    public ChestInfo GetChestById(int id) {
        return chestlist.Find(x => x.id == id);
    }

    public MaterialInfo GetMaterialById(int id) {
        return materiallist.Find(x => x.id == id);
    }

    public List<MaterialInfo> GetMaterialByQuality(Quality quality) {
        return materiallist.FindAll(x => x.quality == quality);
    }

    public int GetComposeAllCount(Quality quality) {
        return composeCount[(int)quality];
    }

    public LevelInfo GetLevelInfo(int id) {
        return Copy(levellist.Find(x => x.id == id));
    }

    public List<LevelInfo> GetLevelInfoListByMap(int mapID) {
        return Copies(levellist, x => x.mapID == mapID);
    }

    /// <summary>
    /// Campaign levels that may drop the material (the daily trials have their own screen).
    /// </summary>
    public List<LevelInfo> GetLevelInfoListByMaterial(int materialID) {
        return Copies(levellist, x => !x.isDaily && x.rewardChanceList.Exists(r => r.reward.type == RewardType.Material && r.reward.id == materialID));
    }

    /// <summary>
    /// The campaign level after this one and its map: { id, mapID }. The last level gives itself.
    /// </summary>
    public int[] GetNextLevel(int id) {
        LevelInfo next = null;
        foreach (LevelInfo l in levellist) {
            if (!l.isDaily && l.id > id && (next == null || l.id < next.id)) {
                next = l;
            }
        }
        if (next == null) {
            next = levellist.Find(x => x.id == id);
        }
        return new int[] { next.id, next.mapID };
    }

    public MapSceneInfo GetMapSceneInfo(int id) {
        return Copy(mapscenelist.Find(x => x.id == id));
    }

    public AiInfo GetAiInfo(int id) {
        return ais.Find(x => x.id == id);
    }

    public RankInfo GetRankInfo(int id) {
        return Copy(ranklist.Find(x => x.id == id));
    }

    public CountryMineInfo GetCountryMineInfo(int lv) {
        return countryminelist.Find(x => x.id == lv);
    }

    public CountryMissionInfo GetCountryMissionInfo(int id) {
        return Copy(countrymissionlist.Find(x => x.id == id));
    }

    public List<CountryMissionInfo> GetCountryMissionByDiff(int diff) {
        return Copies(countrymissionlist, x => x.difficulty == diff);
    }

    public CountrySpecialFightInfo GetCountrySpecialFightInfo(int id) {
        return Copy(countryspecialfightlist.Find(x => x.id == id));
    }

    public List<CountrySpecialFightInfo> GetCountrySpecialFightInfoByType(int type) {
        return Copies(countryspecialfightlist, x => x.type == type);
    }

    /// <summary>
    /// The lines of a dialogue, in order.
    /// </summary>
    public List<DialogInfo> GetDialogInfo(int id) {
        return dialoglist.FindAll(x => x.id == id);
    }

    /// <summary>
    /// The lines of a random dialogue of a special type; empty when there is none.
    /// </summary>
    public List<DialogInfo> GetRandomSpecialDialogInfo(int type) {
        List<int> ids = new List<int>();
        foreach (DialogInfo d in dialoglist) {
            if (d.type == type && !ids.Contains(d.id)) {
                ids.Add(d.id);
            }
        }
        return ids.Count == 0 ? new List<DialogInfo>() : GetDialogInfo(ids[UnityEngine.Random.Range(0, ids.Count)]);
    }

    /// <summary>
    /// The texts of a guide (200, 300, 1100, ...): ids from the guide's number to the next hundred.
    /// </summary>
    public List<GuideTextInfo> GetGuideText(int guide) {
        List<GuideTextInfo> list = guidetextlist.FindAll(x => x.id / 100 * 100 == guide);
        list.Sort((a, b) => a.id.CompareTo(b.id));
        return list;
    }

    public DailyTaskInfo GetDailyTaskInfo(int id) {
        return Copy(dailytasklist.Find(x => x.id == id));
    }

    public LuckDrawInfo GetLuckDrawInfo(int id) {
        return Copy(luckdrawlist.Find(x => x.id == id));
    }

    /// <summary>
    /// Coin for raising a fixed equipment from lv to lv + 1 on a hero of this quality.
    /// </summary>
    public int GetFixedEquipPrice(int lv, Quality quality) {
        return (lv + 1) * 10 * (int)quality;
    }

    // Training a hero from level l to l + 1 takes 2 * l minutes.
    static float LevelTime(int lv) {
        return 2 * lv;
    }

    /// <summary>
    /// Minutes of training from lv to targetlv.
    /// </summary>
    public float GetHeroUpdateTime(int lv, int targetlv) {
        float t = 0;
        for (int l = lv; l < targetlv; l++) {
            t += LevelTime(l);
        }
        return t;
    }

    /// <summary>
    /// The level a hero training from lv to targetlv has reached after some minutes.
    /// </summary>
    public int GetHeroLvByTime(int lv, int targetlv, float minutes) {
        while (lv < targetlv && minutes >= LevelTime(lv)) {
            minutes -= LevelTime(lv);
            lv++;
        }
        return lv;
    }

    /// <summary>
    /// Diamonds to finish training from lv to targetlv at once: one for each started 6 minutes.
    /// </summary>
    public int GetTrainPrice(int lv, int targetlv) {
        return (int)Math.Ceiling(GetHeroUpdateTime(lv, targetlv) / 6f);
    }
}
