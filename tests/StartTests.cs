using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1-3, 23-25 through the host: the gate, the start sequence, naming, the main menu, purchases,
/// the cloud save's lock and quitting.
/// </summary>
[Collection("Engine")]
public class StartTests
{

    /// <summary>A returning player past the first guides (stage 6), named unless name is given.</summary>
    static string Returning(string name = "曹孟德", int guide = 6)
    {
        var s = new SaveData();
        s.herolist.Add(new HeroSave(402, 1, 1));
        s.account.guide[0] = guide;
        s.account.nickname = name;
        return LitJson.JsonMapper.ToJson(s);
    }

    static Play Start(string save)
    {
        var p = new Play(save);
        p.Login();
        return p;
    }

    [Fact]
    public void GateThenStoryForANewPlayerAndMainMenuForAReturningOne()
    {
        using (var p = new Play())
        {
            p.Do("click TestLoginPanel/SureBtn", "type TestLoginPanel/input/title 123456", "click TestLoginPanel/SureBtn",
                "type TestLoginPanel/input/title  335566", "click TestLoginPanel/SureBtn", "wait 1");
            Assert.NotNull(p.game.Find("TestLoginPanel"));
            p.Do("type TestLoginPanel/input/title 335566", "click TestLoginPanel/SureBtn", "wait 1");
            Assert.Null(p.game.Find("TestLoginPanel"));
            Assert.NotNull(p.game.Find("Main/book"));
            Assert.Null(p.game.Find("MainMenu"));
        }
        using (var p = Start(Returning()))
        {
            Assert.NotNull(p.game.Find("MainMenu/BattleBtn"));
            Assert.Contains("\"5000\"", p.Show());
        }
    }

    [Fact]
    public void NamingChecksEmptyAndForbiddenNamesAndSavesTheName()
    {
        using (var p = Start(Returning("")))
        {
            Assert.NotEqual("", p.game.Find("NamePanel/input/title").text);
            p.Do("type NamePanel/input/title  ", "click NamePanel/SureBtn");
            Assert.Contains("昵称不能为空", p.Show());
            p.Do("click NoticePanel/notice/YesBtn", "type NamePanel/input/title 大坏蛋", "click NamePanel/SureBtn");
            Assert.Contains("包含非法字符", p.Show());
            p.Do("click NoticePanel/notice/YesBtn", "click NamePanel/RandomBtn");
            string name = p.game.Find("NamePanel/input/title").text;
            p.Do("click NamePanel/SureBtn");
            Assert.Equal(name, GameManager.savedata.account.nickname);
            Assert.Null(p.game.Find("NamePanel"));
        }
    }

    [Fact]
    public void MainMenuOpensScreensAndLockedButtonsTell()
    {
        using (var p = Start(Returning()))
        {
            p.Do("click MainMenu/ArenaBtn");
            Assert.Contains("通关第", p.Show());
            p.Do("click NoticePanel/notice/YesBtn", "click MainMenu/TreasureBtn");
            Assert.Contains("后开启", p.Show());
            p.Do("click NoticePanel/notice/YesBtn", "click MainMenu/btnList/ShopBtn");
            Assert.NotNull(p.game.Find("ShopPanel/list"));
        }
    }

    [Fact]
    public void PurchasesEndUnpaidAndGrantNothing()
    {
        using (var p = Start(Returning()))
        {
            p.Do("click MainMenu/btnList/ShopBtn", "click ShopPanel/list/ShopItem");
            Assert.Contains("是否花费", p.Show());
            p.Do("click NoticePanel/notice/YesBtn", "wait 0.5");
            Assert.Contains("支付未成功", p.Show());
            Assert.Equal(0, GameManager.savedata.account.diamond);
            Assert.Equal("0", GameManager.savedata.GetAction("pay"));
            Assert.Equal(0, GameManager.savedata.account.saveUnlock);
        }
    }

    [Fact]
    public void SettingIsLockedBeforeAPayment()
    {
        using (var p = Start(Returning()))
        {
            p.Do("click MainMenu/SettingBtn");
            Assert.Contains("充值任意金额开启存档功能", p.Show());
            Assert.Null(p.game.Find("SettingPanel"));
            Assert.Equal("0", GameManager.savedata.account.saveaccount);
        }
    }

    [Fact]
    public void QuitAsksFirst()
    {
        using (var p = Start(Returning()))
        {
            p.Do("click MainMenu/CloseBtn");
            Assert.Contains("是否退出游戏", p.Show());
            Assert.False(p.game.quit);
            p.Do("click NoticePanel/notice/YesBtn");
            Assert.True(p.game.quit);
        }
    }
}
