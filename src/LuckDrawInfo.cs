using System.Collections.Generic;

/// <summary>
/// A lucky draw of activity box lv (1-3); its cards hide the three rewards of rewardlist.
/// </summary>
public class LuckDrawInfo {
    public int id;
    public int lv;
    public List<Reward> rewardlist = new List<Reward>();
}
