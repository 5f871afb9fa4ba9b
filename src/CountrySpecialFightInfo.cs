using System.Collections.Generic;

/// <summary>
/// A special country event of a type (1-3) for country level diff, fought against AI aiid.
/// </summary>
public class CountrySpecialFightInfo {
    public int id;
    public int type;
    public int diff;
    public string name;
    public string name2;
    public int aiid;
    public List<Reward> rewardList = new List<Reward>();

    public AiInfo GetAiInfo() {
        return GameManager.localdata.GetAiInfo(aiid);
    }
}
