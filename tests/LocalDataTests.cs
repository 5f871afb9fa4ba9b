/*
 * Checks LocalData's training curve and level order against hand-worked values.
 */
using Xunit;

[Collection("Engine")]
public class LocalDataTests
{
    static readonly LocalData data = new LocalData();

    [Fact]
    public void TrainingTimeLevelAndPriceFollowOneCurve()
    {
        // Level l to l + 1 takes 2 * l minutes: 1 -> 4 takes 2 + 4 + 6.
        Assert.Equal(12f, data.GetHeroUpdateTime(1, 4));
        // Level 2 needs 2 minutes, so 1.9 stays at 1; 5 passes 2 but not the 6 for level 3; 12
        // reaches 4, and more time stays capped at 4.
        Assert.Equal(1, data.GetHeroLvByTime(1, 4, 1.9f));
        Assert.Equal(2, data.GetHeroLvByTime(1, 4, 5f));
        Assert.Equal(4, data.GetHeroLvByTime(1, 4, 12f));
        Assert.Equal(4, data.GetHeroLvByTime(1, 4, 100f));
        Assert.Equal(2, data.GetTrainPrice(1, 4));
        // No levels to climb costs nothing.
        Assert.Equal(0, data.GetTrainPrice(4, 4));
    }

    [Fact]
    public void NextLevelSkipsDailyLevelsAndStopsAtTheLast()
    {
        Assert.Equal(new[] { 2, 8, 14 }, data.GetLevelInfoListByMaterial(2).ConvertAll(l => l.id));
        Assert.Equal(new[] { 2, 1 }, data.GetNextLevel(1));
        Assert.Equal(6, data.GetNextLevel(5)[0]);
        int last = data.levellist.FindLast(l => !l.isDaily).id;
        Assert.Equal(last, data.GetNextLevel(last)[0]);
    }
}
