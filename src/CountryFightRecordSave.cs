using System;

/// <summary>
/// A raid record: the AI lord (aiid), what it took, when, and its type (1 raided, can strike back).
/// </summary>
public class CountryFightRecordSave
{
    public int id;
    public int aiid;
    public int recordType;
    public int robbedCoin;
    public int robbedPower;
    public DateTime fightTime;
    public bool isNew;

    public AiInfo GetAiInfo()
    {
        return GameManager.localdata.GetAiInfo(aiid);
    }
}
