using System.Collections.Generic;

/// <summary>
/// A hero from the config table. Prefabs are "sgry/hero0" + id, icons "ui://Lib/" + icon.
/// </summary>
public class HeroInfo {
    public int id;
    public string name;
    public string icon;
    public Quality quality;
    public Country country;
    public HeroSex gender;
    public int soldierid;
    public int soldiercount;
    // A sound of "0" means the hero has no voice.
    public string sound;
    // Only usable heroes can be drawn in the pub and from chests.
    public bool canuse;
    public int attack;
    public int defense;
    public int hp;
    // Time into the skill animation at which the skill cut-in freezes the hero.
    public float skillSkeleton;
    public List<int> skilllist = new List<int>();
    public List<int> talentlist = new List<int>();
    public List<int> fatelist = new List<int>();
}
