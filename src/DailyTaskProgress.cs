/// <summary>
/// Today's activity: points from claimed tasks, the three activity boxes (0 closed, 1 opened, 2 taken)
/// and a count for each kind of daily task.
/// </summary>
public class DailyTaskProgress
{
    /// <summary>
    /// Activity points earned today from claimed tasks.
    /// </summary>
    public int activecount;
    public int drawboxstat1;
    public int drawboxstat2;
    public int drawboxstat3;
    /// <summary>
    /// Each count from here down is returned by GetCount for its DailyTaskType.
    /// </summary>
    public int arenafighttimes;
    public int arenavictorytimes;
    public int battlemopuptimes;
    public int challengedifftimes;
    public int countrymissionsendtimes;
    public int countrymissionsuccesstimes;
    public int countryvictorytimes;
    public int equipuplvtimes;
    public int godequipuplvtimes;
    public int mysterybuytimes;
    public int pubtimes;
    public int rankshopbuytimes;
    public int specialherouplvtimes;
    public int traintimes;
    public int treasuretimes;

    /// <summary>
    /// Maps a task type to its count, e.g. TreasureTimes returns treasuretimes. A type with no case
    /// here returns 0, so its task never shows progress; a new task type needs both a field and a
    /// case.
    /// </summary>
    public int GetCount(DailyTaskType type)
    {
        switch (type)
        {
            case DailyTaskType.ArenaFight: return arenafighttimes;
            case DailyTaskType.ArenaVictory: return arenavictorytimes;
            case DailyTaskType.BattleMopUpTimes: return battlemopuptimes;
            case DailyTaskType.ChallengeDiffOnce: return challengedifftimes;
            case DailyTaskType.CountryMissionSendTimes: return countrymissionsendtimes;
            case DailyTaskType.CountryMissionSuccessTimes: return countrymissionsuccesstimes;
            case DailyTaskType.CountryVictory: return countryvictorytimes;
            case DailyTaskType.EquipUpLvTimes: return equipuplvtimes;
            case DailyTaskType.GodEquipUpLvTimes: return godequipuplvtimes;
            case DailyTaskType.MysteryBuyTimes: return mysterybuytimes;
            case DailyTaskType.PubTimes: return pubtimes;
            case DailyTaskType.RankShopBuyTimes: return rankshopbuytimes;
            case DailyTaskType.SpecialHeroUpLvTimes: return specialherouplvtimes;
            case DailyTaskType.TrainTimes: return traintimes;
            case DailyTaskType.TreasureTimes: return treasuretimes;
        }
        // Reached for any type without a case.
        return 0;
    }
}
