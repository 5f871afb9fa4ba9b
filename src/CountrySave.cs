using System;

/// <summary>
/// The player's base: level and experience, the coin and power mines' stores and collect times,
/// the plunder box reached and the times of the city and raid refreshes.
/// </summary>
public class CountrySave
{
    public int lv = 1;
    public int exp;
    public float coinMemory;
    public string coinMineGetTime = "0";
    public float powerMemory;
    public string powerMineGetTime = "0";
    public DateTime dataInitTime = DateTime.MinValue;
    public int hasDiamondMission;
    public int boxIndex;
    public DateTime cityRefreshTime = DateTime.MinValue;
    public DateTime cityRefreshMineTime = DateTime.MinValue;
    public DateTime lastAiFightTime = DateTime.MinValue;

    public CountryMineInfo GetMineInfo()
    {
        return GameManager.localdata.GetCountryMineInfo(lv);
    }
}
