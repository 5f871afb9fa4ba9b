using System;

/// <summary>
/// A rival base on the fight map (id = slot): the AI lord holding it, its city, level and strength,
/// its stores and whether it has been plundered (bad = 1).
/// </summary>
public class CountryFightSave
{
    public int id;
    public int playerid;
    public int city;
    public int lv;
    public int strengthlv;
    public float coin;
    public float power;
    public DateTime coinGetTime = DateTime.MinValue;
    public DateTime powerGetTime = DateTime.MinValue;
    public int bad;

    public AiInfo GetAiInfo()
    {
        return GameManager.localdata.GetAiInfo(playerid);
    }
}
