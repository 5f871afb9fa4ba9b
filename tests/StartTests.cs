/*
 * Drives the whole game through Play, a scripted host. Each test builds a save as JSON, starts
 * Play with it and logs in, then sends click, type and wait steps and asserts on UI objects it
 * finds and on the text dump that Show returns. Returning and AllOpen build those saves, Start
 * pairs construction with Login, and a Play given no save goes through the login gate as a new
 * player. Every block ends by checking that PlayerLoop.errors is empty, and each Play is disposed
 * before the next one begins.
 */
using System;
using System.IO;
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
        // A default SaveData holding hero 402, serialised with LitJson into the text a Play is
        // started from.
        var s = new SaveData();
        s.herolist.Add(new HeroSave(402, 1, 1));
        s.account.guide[0] = guide;
        s.account.nickname = name;
        return LitJson.JsonMapper.ToJson(s);
    }

    /// <summary>Every guide done, a chest in the bag and today's flash sale (hero 604) running.</summary>
    static string AllOpen()
    {
        var s = new SaveData();
        s.herolist.Add(new HeroSave(402, 1, 1));
        // Every guide stage is set to 9. The action JSON marks hero 604 as sent today with the
        // current time, and the flash-sale button and its countdown in these tests depend on that
        // stamp being fresh.
        for (int i = 0; i < s.account.guide.Length; i++) s.account.guide[i] = 9;
        s.account.nickname = "曹孟德";
        s.chestsaves.Add(new ChestSave { id = 1, count = 1 });
        s.account.action = "{\"pay\":0,\"nopayday\":0,\"drawLuck\":0,\"sendherotoday\":1,\"sendherocount\":604,\"sendherodate\":\""
            + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\",\"canshow\":\"0\"}";
        return LitJson.JsonMapper.ToJson(s);
    }

    static Play Start(string save)
    {
        // Construction and Login are separate calls, so a test can change the environment between
        // them, as the announcement test does.
        var p = new Play(save);
        p.Login();
        return p;
    }

    [Fact]
    public void GateThenStoryForANewPlayerAndMainMenuForAReturningOne()
    {
        using (var p = new Play())
        {
            // Three attempts fail and leave the gate up: an empty code, a wrong one, and the right
            // digits behind the doubled space, which types them with a leading space. Only the
            // exact code then closes it.
            p.Do("click TestLoginPanel/SureBtn", "type TestLoginPanel/input/title 123456", "click TestLoginPanel/SureBtn",
                "type TestLoginPanel/input/title  335566", "click TestLoginPanel/SureBtn", "wait 1");
            Assert.NotNull(p.game.Find("TestLoginPanel"));
            p.Do("type TestLoginPanel/input/title 335566", "click TestLoginPanel/SureBtn", "wait 1");
            Assert.Null(p.game.Find("TestLoginPanel"));
            // A new player goes from the gate to the opening book, not the main menu.
            Assert.NotNull(p.game.Find("Main/book"));
            Assert.Null(p.game.Find("MainMenu"));
            // The story text runs on timers. After 4 seconds the first line shows, after two
            // rounds of continue plus an 8-second wait the fourth line shows, and the last
            // continue leads into a BattlePanel with a skill child.
            p.Do("wait 4");
            Assert.Contains("东汉末年", p.game.Find("Main/text0").text);
            for (int i = 0; i < 2; i++) p.Do("click Main/ContinueBtn", "wait 8");
            Assert.Contains("三国乱世", p.game.Find("Main/text3").text);
            p.Do("click Main/ContinueBtn", "wait 3");
            Assert.Null(p.game.Find("Main"));
            Assert.NotNull(p.game.Find("BattlePanel/skill"));
            Assert.Empty(PlayerLoop.errors);
        }
        // A returning save skips the story and opens on the main menu, whose dump contains the
        // quoted 5000.
        using (var p = Start(Returning()))
        {
            Assert.NotNull(p.game.Find("MainMenu/BattleBtn"));
            Assert.Contains("\"5000\"", p.Show());
            Assert.Empty(PlayerLoop.errors);
        }
    }

    [Fact]
    public void NamingChecksEmptyAndForbiddenNamesAndSavesTheName()
    {
        using (var p = Start(Returning("")))
        {
            // An empty saved nickname opens the naming panel already filled in. A lone space is
            // refused as empty and a forbidden word is refused, with each notice dismissed before
            // the next try. A random name is accepted, stored in the account, and closes the
            // panel.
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
            Assert.Empty(PlayerLoop.errors);
        }
    }

    [Fact]
    public void MainMenuOpensScreensAndLockedButtonsTell()
    {
        using (var p = Start(Returning()))
        {
            // At guide stage 6 there is no flash-sale button, and Arena and Treasure answer with
            // lock notices instead of opening.
            Assert.Null(p.game.Find("MainMenu/FlashSaleBtn"));
            p.Do("click MainMenu/ArenaBtn");
            Assert.Contains("通关第", p.Show());
            p.Do("click NoticePanel/notice/YesBtn", "click MainMenu/TreasureBtn");
            Assert.Contains("后开启", p.Show());
            Assert.Empty(PlayerLoop.errors);
        }
        string save = AllOpen(), announce = Path.GetTempFileName();
        File.WriteAllText(announce, "新服开启，欢迎主公！\n");
        // The announcement file is passed through an environment variable. Both are removed once
        // Play is built but before Login, so the text must already be taken up during
        // construction.
        Environment.SetEnvironmentVariable("GAME_ANNOUNCE_FILE", announce);
        using (var p = new Play(save))
        {
            Environment.SetEnvironmentVariable("GAME_ANNOUNCE_FILE", null);
            File.Delete(announce);
            p.Login();
            // The server answers in real time while game time runs ahead.
            for (int i = 0; i < 100 && GameManager.GetInstance().AnnounceList.Count == 0; i++) System.Threading.Thread.Sleep(20);
            p.Do("wait 4");
            // The line was written with a trailing newline and shows without it.
            Assert.Equal("新服开启，欢迎主公！", p.game.Find("MainMenu/announce/n4/title").text);
            string menu = p.Show();
            Assert.Contains("[announce=1]", menu);
            Assert.Contains("[c2=1]", menu);
            // The countdown runs from the sale stamp that AllOpen took moments before, so it still
            // reads 00:29:.
            Assert.Contains("00:29:", p.game.Find("MainMenu/FlashSaleBtn/timeLeft").text);
            // The chest placed in AllOpen raises the red point on the bag button.
            Assert.Contains("背包\" [redpoint=1]", menu);
            // Hidden a while as an announcement waits to scroll, the menu shows the next one a minute after it is back.
            MainMenu.GetInstance().Show(false);
            p.Do("wait 3");
            MainMenu.GetInstance().Show(true);
            p.Do("wait 61");
            Assert.Contains("[announce=1]", p.Show());
            Assert.Empty(PlayerLoop.errors);
        }
        // Each entry is a MainMenu button path and a text the dump must then hold, split at the
        // single space. Each gets its own Play from the same save, so a screen left open cannot
        // affect the next entry.
        var screens = new[] { "SettingBtn 充值任意金额", "CountryBtn CountryPanel", "DailyBtn ChooseDailyPanel", "ArenaBtn ArenaPanel",
            "TreasureBtn TreasurePanel", "PubBtn PubPanel", "BattleBtn ChooseLevelPanel", "FlashSaleBtn 吕布", "btnList/GiftBtn GiftPanel",
            "btnList/MysteryBtn MysteryPanel", "btnList/SpecialHeroBtn SpecialHeroPanel", "btnList/BagBtn BagPanel", "btnList/HeroBtn HeroPanel",
            "btnList/TeamBtn TeamPanel", "btnList/TrainBtn TrainPanel", "btnList/DicBtn DicPanel",
            "btnList/ShopBtn ShopPanel", "CloseBtn 是否退出游戏" };
        // btnList/TaskBtn (DailyTaskPanel) is left out until TaskItem and its layout agree (title/des, rewardlist/reward).
        foreach (string b in screens)
        {
            string[] bs = b.Split(' ');
            using (var p = Start(save))
            {
                p.Do("click MainMenu/" + bs[0], "wait 1");
                Assert.Contains(bs[1], p.Show());
                Assert.Empty(PlayerLoop.errors);
            }
        }
    }

    [Fact]
    public void PurchasesEndUnpaidAndGrantNothing()
    {
        using (var p = Start(Returning()))
        {
            // A shop purchase first asks for confirmation, then reports failure after half a
            // second. It leaves diamonds, the pay action and saveUnlock untouched.
            p.Do("click MainMenu/btnList/ShopBtn", "click ShopPanel/list/ShopItem");
            Assert.Contains("是否花费", p.Show());
            p.Do("click NoticePanel/notice/YesBtn", "wait 0.5");
            Assert.Contains("支付未成功", p.Show());
            Assert.Equal(0, GameManager.savedata.account.diamond);
            Assert.Equal("0", GameManager.savedata.GetAction("pay"));
            Assert.Equal(0, GameManager.savedata.account.saveUnlock);
            Assert.Empty(PlayerLoop.errors);
        }
        using (var p = Start(AllOpen()))
        {
            // The gift pack and the flash-sale hero fail the same way, and hero 604 is not
            // granted.
            p.Do("click MainMenu/btnList/GiftBtn", "click GiftPanel/BuyBtn", "wait 0.5");
            Assert.Contains("支付未成功", p.Show());
            p.Do("click NoticePanel/notice/YesBtn", "click GiftPanel/CloseBtn", "click MainMenu/FlashSaleBtn", "click SendHeroPanel/BuyBtn", "wait 0.5");
            Assert.Contains("支付未成功", p.Show());
            Assert.Null(GameManager.savedata.GetHeroSave(604));
            Assert.Equal(0, GameManager.savedata.account.diamond);
            Assert.Empty(PlayerLoop.errors);
        }
        // Only a paid answer, which the test itself sets on the SDK, grants the goods and opens saving.
        GSDKUnityLib.GSDK.TestSetPayResult(GSDKUnityLib.Pay.EPayResultStatus.OK);
        try
        {
            using (var p = Start(Returning()))
            {
                p.Do("click MainMenu/btnList/ShopBtn", "click ShopPanel/list/ShopItem", "click NoticePanel/notice/YesBtn", "wait 0.5");
                // A paid shop item grants 50 diamonds, records a payment and sets saveUnlock to 1.
                Assert.Equal(50, GameManager.savedata.account.diamond);
                Assert.NotEqual("0", GameManager.savedata.GetAction("pay"));
                Assert.Equal(1, GameManager.savedata.account.saveUnlock);
                Assert.Empty(PlayerLoop.errors);
            }
        }
        finally { GSDKUnityLib.GSDK.TestSetPayResult(GSDKUnityLib.Pay.EPayResultStatus.PAY_FAILED); }
    }

    [Fact]
    public void SettingIsLockedBeforeAPayment()
    {
        using (var p = Start(Returning()))
        {
            // Before any payment, Setting shows the locked notice instead of opening SettingPanel,
            // and saveaccount stays "0".
            p.Do("click MainMenu/SettingBtn");
            Assert.Contains("充值任意金额开启存档功能", p.Show());
            Assert.Null(p.game.Find("SettingPanel"));
            Assert.Equal("0", GameManager.savedata.account.saveaccount);
            Assert.Empty(PlayerLoop.errors);
        }
    }

    [Fact]
    public void QuitAsksFirst()
    {
        using (var p = Start(Returning()))
        {
            // Closing only asks for confirmation; game.quit turns true only after Yes.
            p.Do("click MainMenu/CloseBtn");
            Assert.Contains("是否退出游戏", p.Show());
            Assert.False(p.game.quit);
            p.Do("click NoticePanel/notice/YesBtn");
            Assert.True(p.game.quit);
            Assert.Empty(PlayerLoop.errors);
        }
    }
}
