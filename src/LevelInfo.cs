using System.Collections.Generic;

/// <summary>
/// A campaign level (ids below 1000) or a daily level (isDaily). teamlist is the enemy team.
/// </summary>
public class LevelInfo {
    public int id;
    public int mapID;
    public string name;
    public string des;
    public bool isBig;
    public bool isDaily;
    public List<HeroIDLV> teamlist = new List<HeroIDLV>();
    public List<RewardChance> rewardChanceList = new List<RewardChance>();

    /// <summary>
    /// The enemy shown on the detail screen: the highest level one, the first on a tie.
    /// </summary>
    public HeroIDLV GetShowHero() {
        HeroIDLV best = null;
        for (int i = 0; i < teamlist.Count; i++) {
            if (teamlist[i].id > 0 && (best == null || teamlist[i].lv > best.lv)) {
                best = teamlist[i];
            }
        }
        return best;
    }
}

/// <summary>
/// A possible reward and its chance in percent.
/// </summary>
public class RewardChance {
    public Reward reward;
    public int chance;
}

/// <summary>
/// A hero of a config team: id (0 for an empty place), level and star.
/// </summary>
public class HeroIDLV {
    public int id;
    public int lv;
    public int star;
}
