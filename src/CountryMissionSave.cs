using System;
using System.Collections.Generic;

/// <summary>
/// A mission slot (index 1..n) holding mission id; state 0 idle, 1 running, 2 done and unclaimed,
/// -1 claimed. heroIdList holds the heroes picked or sent.
/// </summary>
public class CountryMissionSave
{
    public int id;
    public int index;
    public int state;
    public DateTime beginTime = DateTime.MinValue;
    public List<int> heroIdList = new List<int>();

    public CountryMissionSave()
    {
    }

    public CountryMissionSave(CountryMissionSave other)
    {
        id = other.id;
        index = other.index;
        state = other.state;
        beginTime = other.beginTime;
        heroIdList = new List<int>(other.heroIdList);
    }

    public CountryMissionInfo GetInfo()
    {
        return GameManager.localdata.GetCountryMissionInfo(id);
    }

    /// <summary>Puts a hero in picked place pos (1-based).</summary>
    public void SetHeroId(int pos, int heroid)
    {
        while (heroIdList.Count < pos)
        {
            heroIdList.Add(0);
        }
        heroIdList[pos - 1] = heroid;
    }

    /// <summary>Takes the hero out of picked place pos (1-based).</summary>
    public void SetHeroOff(int pos)
    {
        if (pos <= heroIdList.Count)
        {
            heroIdList[pos - 1] = 0;
        }
    }

    public int GetHeroListPower()
    {
        int power = 0;
        for (int i = 0; i < heroIdList.Count; i++)
        {
            HeroSave save = heroIdList[i] > 0 ? GameManager.savedata.GetHeroSave(heroIdList[i]) : null;
            if (save != null)
            {
                power += GameManager.GetInstance().GetHeroAttribute(save).fightpower;
            }
        }
        return power;
    }

    /// <summary>The picked heroes' power against the mission's, as a percentage up to 100.</summary>
    public int GetSuccessRate()
    {
        int need = GetInfo().fightPower;
        if (need <= 0)
        {
            return 100;
        }
        return Math.Min(100, GetHeroListPower() * 100 / need);
    }

    /// <summary>At least one hero is picked and every picked hero meets the mission's condition.</summary>
    public bool GetQualified()
    {
        CountryMissionInfo info = GetInfo();
        int count = 0;
        for (int i = 0; i < heroIdList.Count; i++)
        {
            if (heroIdList[i] <= 0)
            {
                continue;
            }
            HeroInfo hero = GameManager.localdata.GetHeroInfo(heroIdList[i]);
            if (info.heroCamp != Country.All && hero.country != info.heroCamp)
                return false;
            if (info.heroGender != HeroSex.All && hero.gender != info.heroGender)
                return false;
            if (info.heroQuality != HeroQuality.NORMAL && hero.quality != info.heroQuality)
                return false;
            if (info.heroSoldierType != SoldierType.ALL && GameManager.localdata.GetSoldierInfo(hero.soldierid).type != info.heroSoldierType)
                return false;
            count++;
        }
        return count > 0;
    }
}
