/*
 * Checks the reward popup of ShowAllRewardManager against a GameManager in a fresh save folder. It
 * covers granted rewards paged one screen at a time, the over callback, and rewards the popup
 * grants itself. The constructor first clears PlayerLoop and UIControlG's static lists and fields,
 * since they outlive each test instance, then loads the ui/Lib package.
 */
using System.Collections.Generic;
using System.IO;
using FairyGUI;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class WidgetsTests : System.IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "widgets-" + System.Guid.NewGuid().ToString("N"));

    public WidgetsTests()
    {
        PlayerLoop.Reset();
        UIControlG.controlList.Clear();
        UIControlG.NowShowControlUITV = null;
        UIControlG.NowShowGuideControlUITV = null;
        Application.persistentDataPath = dir;
        new GameObject("Main Camera").AddComponent<GameManager>();
        UIPackage.AddPackage("ui/Lib");
    }

    public void Dispose()
    {
        Application.persistentDataPath = null;
        Directory.Delete(dir, true);
    }

    [Fact]
    public void GrantedRewardsShowOneAfterAnotherThenTheOverCallbackRuns()
    {
        var m = ShowAllRewardManager.GetInstance();
        int coin = GameManager.savedata.account.coin, overs = 0;
        m.SetOverCallBack(() => overs++);
        // 402 is owned from the start, so it shows as the pieces it turned into
        var done = GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.Coin, 0, 100), new Reward(RewardType.Hero, 402, 1) }, true);
        // After BeginShow with true, coin is still up by exactly 100, so rewards already granted
        // by ToGetReward are not added again; the first page lists only the coin.
        m.BeginShow(done, true);
        Assert.Equal(coin + 100, GameManager.savedata.account.coin);
        GList list = m.gcom.GetChild("rewardlist").asList;
        Assert.Equal(1, list.numChildren);
        Assert.Equal("x100", list.GetChildAt(0).asCom.GetChild("count").text);
        // Each sureBtn click moves to the next page, where the hero shows as pieces. Only the
        // click after the last page runs the callback and disposes the panel.
        m.gcom.GetChild("sureBtn").onClick.Call();
        Assert.EndsWith("碎片", m.gcom.GetChild("rewardlist").asList.GetChildAt(0).asCom.GetChild("title").text);
        Assert.Equal(0, overs);
        m.gcom.GetChild("sureBtn").onClick.Call();
        Assert.Equal(1, overs);
        Assert.True(m.gcom.isDisposed);
        // plain rewards are granted, then shown together
        m.BeginShow(new List<Reward> { new Reward(RewardType.Coin, 0, 5), new Reward(RewardType.Diamond, 0, 2) });
        Assert.Equal(2, m.gcom.GetChild("rewardlist").asList.numChildren);
        Assert.Equal(coin + 105, GameManager.savedata.account.coin);
        m.gcom.GetChild("sureBtn").onClick.Call();
        Assert.Equal(1, overs);
    }
}
