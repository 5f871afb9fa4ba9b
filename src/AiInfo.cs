using System.Collections.Generic;

/// <summary>
/// A rival lord: an arena opponent at its rank and a country-fight base at its countryLv.
/// teamlist has the six team places (id 0 empty); in specialherolist the star is the step.
/// </summary>
public class AiInfo {
    public int id;
    public string name;
    public int rank;
    public int countryLv;
    public List<HeroIDLV> teamlist = new List<HeroIDLV>();
    public List<HeroIDLV> specialherolist = new List<HeroIDLV>();

    /// <summary>
    /// The team's best hero: the highest quality, then the highest level.
    /// </summary>
    public HeroInfo GetBestHero() {
        HeroInfo best = null;
        int bestlv = 0;
        for (int i = 0; i < teamlist.Count; i++) {
            if (teamlist[i].id <= 0) {
                continue;
            }
            HeroInfo info = GameManager.localdata.GetHeroInfo(teamlist[i].id);
            if (best == null || info.quality > best.quality || (info.quality == best.quality && teamlist[i].lv > bestlv)) {
                best = info;
                bestlv = teamlist[i].lv;
            }
        }
        return best;
    }

    /// <summary>
    /// The fight power of the team and the special heroes, counted as for the player's.
    /// </summary>
    public int GetFightPower() {
        GameManager gm = GameManager.GetInstance();
        int power = 0;
        for (int i = 0; i < teamlist.Count; i++) {
            if (teamlist[i].id > 0) {
                power += gm.GetHeroAttribute(teamlist[i].id, teamlist[i].lv, teamlist[i].star, false, null, 0).fightpower;
            }
        }
        for (int i = 0; i < specialherolist.Count; i++) {
            if (specialherolist[i].star > 0) {
                power += gm.GetHeroAttribute(gm.GetSpecialHeroID(specialherolist[i].star), specialherolist[i].lv, specialherolist[i].star, false, null, 0).fightpower;
            }
        }
        return power;
    }

    /// <summary>
    /// Puts the team in a random order.
    /// </summary>
    public void Shuffle() {
        for (int i = teamlist.Count - 1; i > 0; i--) {
            int j = UnityEngine.Random.Range(0, i + 1);
            HeroIDLV t = teamlist[i];
            teamlist[i] = teamlist[j];
            teamlist[j] = t;
        }
    }
}
