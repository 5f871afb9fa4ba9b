using System.Collections.Generic;

/// <summary>
/// An arena rank: its name, icon, shop discount in tenths and the rewards for first reaching it.
/// </summary>
public class RankInfo {
    public int id;
    public string name;
    public string icon;
    public int discount;
    public List<Reward> rewardList = new List<Reward>();
}
