using System.Collections.Generic;

/// <summary>
/// A country mission for the country level equal to its difficulty. Sent heroes must match each
/// condition that is set (heroCamp, heroGender, heroQuality, heroSoldierType); needTime is in
/// minutes.
/// </summary>
public class CountryMissionInfo {
    static string[] camps = { "", "蜀国", "魏国", "吴国", "群雄" };
    static string[] sexes = { "", "男性", "女性" };
    static string[] qualities = { "", "白色", "绿色", "蓝色", "紫色", "橙色" };
    static string[] soldiers = { "", "刀兵", "枪兵", "骑兵", "弓兵", "谋士" };

    public int id;
    public string name;
    public string des;
    public int difficulty;
    public int needTime;
    public int fightPower;
    public int rewardExp;
    public int failExp;
    public string win;
    public string lose;
    public Country heroCamp;
    public HeroSex heroGender;
    public Quality heroQuality;
    public SoldierType heroSoldierType;
    public List<Reward> rewardList = new List<Reward>();

    /// <summary>
    /// The conditions in words, e.g. "蜀国紫色骑兵武将"; "任意武将" when none is set.
    /// </summary>
    public string GetConditionDes() {
        string s = camps[(int)heroCamp] + sexes[(int)heroGender] + qualities[(int)heroQuality] + soldiers[(int)heroSoldierType];
        return (s.Length == 0 ? "任意" : s) + "武将";
    }
}
