/// <summary>
/// A chapter (map scene): its star boxes claimed and today's tries shared by its daily levels.
/// </summary>
public class MapSceneSave
{
    public int id;
    public int challengeTimes;
    public MapSceneRewardStat crewardstat = new MapSceneRewardStat();

    public MapSceneInfo GetInfo()
    {
        return GameManager.localdata.GetMapSceneInfo(id);
    }
}

/// <summary>
/// Box n of a chapter is claimed when BoxRewardStat is above n.
/// </summary>
public class MapSceneRewardStat
{
    public int BoxRewardStat;
}
