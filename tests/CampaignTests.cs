/*
 * Drives the campaign level, chapter box, mop-up, daily level, arena and team screens through the
 * host, one typed command at a time. Every case builds its save with Seed, optionally edited by a
 * lambda, and Start logs a fresh Play in on it. Play.Do then clicks and waits, and the assertions
 * read the shown UI text, GameManager.savedata and PlayerLoop.errors. Cases sit in separate using
 * blocks so each begins from its own save. The mop-up test sets the SDK's pay result and puts back
 * the failed result in a finally block.
 */
using System;
using Xunit;

/// <summary>
/// Jobs 4-8 through the host: campaign level, mop-up, daily levels, arena, team.
/// </summary>
[Collection("Engine")]
public class CampaignTests
{
    /// <summary>
    /// Path prefix of the level detail panel's children. Cases append a child name such as
    /// BattleBtn, MopUpBtn or poweruse, and the daily levels open the same panel.
    /// </summary>
    const string Detail = "LevelDetailPanel/scaler/details/";

    /// <summary>A player past the guides with chapters 1-2 won at three stars; edit changes the save.</summary>
    static string Seed(Action<SaveData> edit = null)
    {
        // Seed leaves stamina, coin, diamonds and the team list at SaveData's defaults. The arena
        // case shows the stamina is 60, since it stays 60 after a failed purchase.
        var s = new SaveData();
        s.herolist.Add(new HeroSave(402, 10, 1));
        s.herolist.Add(new HeroSave(108, 10, 1));
        s.account.guide = new int[] { 6, 2, 3, 1, 1, 1, 1, 1, 1, 1 };
        s.account.nickname = "曹孟德";
        // A login date of today means the start is not a new day; the mop-up case clears it to get
        // new-day behaviour.
        s.account.logindate = DateTime.Now.ToString();
        s.NewLevelID = 11;
        // levelsaves[i - 1] holds level i. So levelsaves[9] is level 10 and levelsaves[3] is level
        // 4, which is how the cases below edit single levels.
        for (int i = 1; i <= 10; i++) s.levelsaves.Add(new LevelSave { id = i, star = 3 });
        // The edit runs after the defaults, so it can overwrite any of them, and before
        // serialization, so the game loads the edited save.
        if (edit != null) edit(s);
        return LitJson.JsonMapper.ToJson(s);
    }

    static Play Start(string save)
    {
        // The Play is returned undisposed and logged in, and the caller owns it through a using
        // block.
        var p = new Play(save);
        p.Login();
        return p;
    }

    /// <summary>Opens level id of chapter map from the main menu, which opens at chapter 3 (NewLevelID 11).</summary>
    static void OpenLevel(Play p, int map, int id)
    {
        p.Do("click MainMenu/BattleBtn", "wait 1");
        // The menu opens at chapter 3, so each PrevBtn click goes back one chapter. For map 1 the
        // loop runs for i = 1 and 2, giving two clicks; for map 3 it makes none.
        for (int i = map; i < 3; i++) p.Do("click ChooseLevelPanel/PrevBtn");
        p.Do("click ChooseLevelPanel/maplist/map" + map + "/levels/level" + id, "wait 1");
    }

    /// <summary>Shows the notice, then closes it.</summary>
    static void Told(Play p, string text)
    {
        // Show dumps the whole visible tree, so the text may match anywhere on screen, not only in
        // the notice.
        Assert.Contains(text, p.Show());
        // The wait lets the notice close before the next command.
        p.Do("click NoticePanel/notice/YesBtn", "wait 3");
    }

    [Fact]
    public void CampaignLevelChecksTeamTriesAndStaminaThenStartsTheBattle()
    {
        // A team list of six zeros means no hero is placed, which the battle button refuses.
        using (var p = Start(Seed(s => { s.account.teamlist = new System.Collections.Generic.List<int> { 0, 0, 0, 0, 0, 0 }; })))
        {
            // Level 12 cannot open before level 11, the NewLevelID, is won.
            OpenLevel(p, 3, 12);
            Told(p, "请先通关上一关");
            OpenLevel(p, 3, 11);
            p.Do("click " + Detail + "BattleBtn");
            Told(p, "至少上阵1个武将");
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // Level 1's three tries are used up, and 2 stamina is too little for level 11 further on.
        using (var p = Start(Seed(s => { s.levelsaves[0].challengeTimes = 3; s.account.power = 2; })))
        {
            OpenLevel(p, 1, 1);
            // The remaining tries show in red as 0 of 3.
            Assert.Contains("[color=#FF0000]0[/color]/3", p.Show());
            p.Do("click " + Detail + "BattleBtn");
            Told(p, "本关今日挑战次数已用完");
            // Two NextBtn clicks move from chapter 1 back to chapter 3. Level 11 still has tries,
            // so the stamina shortfall brings up the quick-get panel instead.
            p.Do("click LevelDetailPanel/CloseBtn", "click ChooseLevelPanel/NextBtn", "click ChooseLevelPanel/NextBtn", "click ChooseLevelPanel/maplist/map3/levels/level11", "wait 1", "click " + Detail + "BattleBtn");
            Assert.NotNull(p.game.Find("PowerQuickGetPanel/scaler/shopBtn"));
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // Level 60 heroes, with 108 added in slot 1, win level 11.
        using (var p = Start(Seed(s => { s.herolist.ForEach(h => h.lv = 60); s.account.teamlist[1] = 108; })))
        {
            OpenLevel(p, 3, 11);
            p.Do("click " + Detail + "BattleBtn", "wait 1");
            Assert.NotNull(p.game.Find("BattlePreviewPanel/enemy1"));
            // The cost is read from the detail panel before the fight closes it. Starting from 60
            // stamina, a shown cost of 6 would leave 54 expected afterwards.
            int power = 60 - int.Parse(p.game.Find(Detail + "poweruse").text);
            p.Do("click BattlePreviewPanel/FightBtn", "wait 1");
            Assert.Null(p.game.Find("BattlePreviewPanel"));
            Assert.Null(p.game.Find("LevelDetailPanel"));
            // speed-up stays locked without a payment
            p.Do("click BattlePanel/SpeedBtn");
            Assert.Contains("充值任意金额开启加速功能", p.Show());
            // Ninety seconds of game time lets the battle run to its end.
            p.Do("wait 90");
            Assert.True(GameManager.savedata.GetLevelSave(11).star > 0);
            // Winning the newest level moves NewLevelID on by one, from 11 to 12.
            Assert.Equal(12, GameManager.savedata.NewLevelID);
            Assert.Equal(power, GameManager.savedata.account.power);
            p.Do("click BattleWinPanel/NextBtn", "wait 5");
            // Page 0 of the lock controller is unlocked; the loss case below expects page 1.
            Assert.Equal(0, p.game.Find("ChooseLevelPanel/maplist/map3/levels/level12").asCom.GetController("lock").selectedIndex);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // a loss (the day's two flash-sale offers already made) leads back to the level, the next one still locked
        using (var p = Start(Seed(s => { s.herolist.ForEach(h => h.lv = 1); s.account.action = s.account.action.Replace("\"sendherotoday\":0", "\"sendherotoday\":2"); })))
        {
            // The Replace on the action text changes only an exact "sendherotoday":0 in it; any
            // other form of that text is left as it was.
            OpenLevel(p, 3, 11);
            // Level 1 heroes lose, and 95 seconds outlasts the battle's time limit.
            p.Do("click " + Detail + "BattleBtn", "wait 1", "click BattlePreviewPanel/FightBtn", "wait 95", "click BattleLosePanel/BackBtn", "wait 3");
            Assert.Equal(11, GameManager.savedata.NewLevelID);
            Assert.Equal(1, p.game.Find("ChooseLevelPanel/maplist/map3/levels/level12").asCom.GetController("lock").selectedIndex);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void ChapterBoxesOpenInTurnAtTheirStars()
    {
        // Zeroing levels 8 to 10 leaves chapter 2 with levels 6 and 7 at three stars each, so 6
        // stars: short of box 3's nine.
        using (var p = Start(Seed(s => { for (int i = 7; i < 10; i++) s.levelsaves[i].star = 0; })))
        {
            // One PrevBtn click goes from chapter 3 to chapter 2.
            p.Do("click MainMenu/BattleBtn", "wait 1", "click ChooseLevelPanel/PrevBtn", "click ChooseLevelPanel/box3");
            Assert.Contains("集齐9颗星可领取", p.Show());
            // Box 2 is refused while box 1 is unclaimed; the boxes open only in order.
            p.Do("wait 3", "click ChooseLevelPanel/box2");
            Assert.Contains("请先领取上一个宝箱", p.Show());
            int coin = GameManager.savedata.account.coin;
            p.Do("wait 3", "click ChooseLevelPanel/box1", "click BoxPanel/BoxBtn", "wait 3");
            // Box 1 pays 400 coins.
            Assert.Equal(coin + 400, GameManager.savedata.account.coin);
            Assert.Equal(2, GameManager.savedata.GetMapSceneSave(2).crewardstat.BoxRewardStat);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void MopUpNeedsPaymentThreeStarsTriesAndStamina()
    {
        // a new day grants no free mop-up
        using (var p = Start(Seed(s => { s.account.logindate = string.Empty; })))
        {
            // The start of a new day gives no free mop-up without a payment, and the try count
            // stays at 0.
            OpenLevel(p, 1, 5);
            p.Do("click " + Detail + "MopUpBtn");
            Told(p, "充值任意金额开启扫荡功能");
            Assert.Equal(0, GameManager.savedata.GetLevelSave(5).challengeTimes);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // Only a paid answer, which the test itself sets on the SDK, opens mop-up.
        GSDKUnityLib.GSDK.TestSetPayResult(GSDKUnityLib.Pay.EPayResultStatus.OK);
        // The finally puts the SDK back to failed payments even when an assertion throws, so later
        // cases in the shared collection do not see the paid state.
        try
        {
            // The save has 15 stamina, level 10 at two stars and level 4's tries used, so each
            // mop-up refusal can be reached in turn.
            using (var p = Start(Seed(s => { s.account.power = 15; s.levelsaves[9].star = 2; s.levelsaves[3].challengeTimes = 3; })))
            {
                // Buying the first shop item goes through the paid SDK answer and unlocks mop-up.
                p.Do("click MainMenu/btnList/ShopBtn", "click ShopPanel/list/ShopItem", "click NoticePanel/notice/YesBtn", "wait 0.5", "click ShopPanel/CloseBtn");
                OpenLevel(p, 2, 10);
                p.Do("click " + Detail + "MopUpBtn");
                Told(p, "未达成三星");
                // PrevBtn goes from chapter 2 to chapter 1, where level 4 has no tries left.
                p.Do("click LevelDetailPanel/CloseBtn", "click ChooseLevelPanel/PrevBtn", "click ChooseLevelPanel/maplist/map1/levels/level4", "wait 1", "click " + Detail + "MopUpBtn");
                Told(p, "今日关卡挑战次数用完");
                p.Do("click LevelDetailPanel/CloseBtn", "click ChooseLevelPanel/maplist/map1/levels/level5", "wait 1", "click " + Detail + "MopUpBtn", "wait 1");
                Assert.NotNull(p.game.Find("MopUpPanel/rewardList"));
                // The mop-up of level 5 costs 10 stamina, taking 15 down to 5, and it uses one
                // try.
                Assert.Equal(5, GameManager.savedata.account.power);
                Assert.Equal(1, GameManager.savedata.GetLevelSave(5).challengeTimes);
                // A second mop-up with 5 stamina left opens the stamina quick-get panel.
                p.Do("click MopUpPanel/SureBtn", "click " + Detail + "MopUpBtn");
                Assert.NotNull(p.game.Find("PowerQuickGetPanel/scaler/shopBtn"));
                Assert.Empty(UnityEngine.PlayerLoop.errors);
            }
        }
        finally { GSDKUnityLib.GSDK.TestSetPayResult(GSDKUnityLib.Pay.EPayResultStatus.PAY_FAILED); }
    }

    [Fact]
    public void DailyLevelsShareTheirChapterTries()
    {
        // One of the chapter's three tries is used, so the list shows 2/3.
        using (var p = Start(Seed(s => { s.mapscenesaves.Add(new MapSceneSave { id = 101, challengeTimes = 1 }); s.herolist.ForEach(h => h.lv = 60); s.account.teamlist[1] = 108; })))
        {
            p.Do("click MainMenu/DailyBtn", "wait 1");
            Assert.Equal("2/3", p.game.Find("ChooseDailyPanel/dailylist/daily101/times").text);
            // The harder level 1002 needs level 1001 won first.
            p.Do("click ChooseDailyPanel/dailylist/daily101", "wait 1", "click DailyLevelDetailPanel/levellist/level1002");
            Told(p, "请先通关上一难度");
            p.Do("click DailyLevelDetailPanel/levellist/level1001", "wait 1", "click " + Detail + "BattleBtn", "wait 1", "click BattlePreviewPanel/FightBtn", "wait 90");
            // A daily battle spends the chapter's shared count, here from 1 to 2, which leaves 1/3
            // on the detail screen.
            Assert.Equal(2, GameManager.savedata.GetMapSceneSave(101).challengeTimes);
            Assert.True(GameManager.savedata.GetLevelSave(1001).star > 0);
            p.Do("click BattleWinPanel/NextBtn", "wait 5");
            Assert.Equal("1/3", p.game.Find("DailyLevelDetailPanel/challengeTimes").text);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // All three tries are used, so the chapter refuses even its first level.
        using (var p = Start(Seed(s => { s.mapscenesaves.Add(new MapSceneSave { id = 101, challengeTimes = 3 }); })))
        {
            p.Do("click MainMenu/DailyBtn", "wait 1", "click ChooseDailyPanel/dailylist/daily101", "wait 1",
                "click DailyLevelDetailPanel/levellist/level1001", "wait 1", "click " + Detail + "BattleBtn");
            Told(p, "本关今日挑战次数已用完");
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void ArenaNeedsATeamFindsAnOpponentAndShowsRanksAndShop()
    {
        // A team list of zeros makes the arena refuse the battle.
        using (var p = Start(Seed(s => { s.account.teamlist = new System.Collections.Generic.List<int> { 0, 0, 0, 0, 0, 0 }; })))
        {
            p.Do("click MainMenu/ArenaBtn", "wait 1", "click ArenaPanel/BattleBtn");
            Told(p, "至少上阵1个武将");
            p.Do("click ArenaPanel/RankBtn", "wait 1");
            // The rank list includes the player's own nickname.
            Assert.Contains("曹孟德", p.Show());
            p.Do("click TopPanel/CloseBtn", "click ArenaPanel/RankShopBtn", "wait 1", "click RankShopPanel/goodslist/goods1");
            // Goods 1 needs more diamonds than the seed holds, and the failed purchase leaves
            // stamina at 60.
            Assert.Contains("元宝不足", p.Show());
            Assert.Equal(60, GameManager.savedata.account.power);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // Rank 2 above a highest rank of 0 counts as newly reached, so entering the arena grants
        // the box: 20 diamonds, with highestRank raised to 2.
        using (var p = Start(Seed(s => { s.account.rank = 2; })))
        {
            p.Do("click MainMenu/ArenaBtn", "wait 1");
            // reaching rank 2 grants its box at once
            Assert.NotNull(p.game.Find("BoxPanel/BoxBtn"));
            Assert.Equal(20, GameManager.savedata.account.diamond);
            Assert.Equal(2, GameManager.savedata.account.highestRank);
            p.Do("click BoxPanel/BoxBtn", "wait 3");
            // Page 1 of controller c2 is the opened box.
            Assert.Equal(1, p.game.Find("BoxPanel").asCom.GetController("c2").selectedIndex);
            // OK on the focused (hidden) box button closes the box
            p.Do("key Return", "wait 1");
            Assert.Null(p.game.Find("BoxPanel"));
            Assert.NotNull(p.game.Find("ArenaPanel/BattleBtn"));
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        using (var p = Start(Seed(s => { s.herolist.ForEach(h => h.lv = 60); s.account.teamlist[1] = 108; })))
        {
            p.Do("click MainMenu/ArenaBtn", "wait 1", "click ArenaPanel/DescriptionBtn");
            Assert.NotNull(p.game.Find("RankNotePanel/scaler/des/level7"));
            p.Do("click RankNotePanel/CloseBtn", "click ArenaPanel/BattleBtn", "wait 1");
            Assert.NotNull(p.game.Find("ChooseEnemyPanel"));
            // Six seconds lets the opponent search finish and show the ready screen.
            p.Do("wait 6");
            Assert.NotNull(p.game.Find("AIReadyPanel/enemy01"));
            p.Do("wait 100");
            // An arena win adds one rank star.
            Assert.Equal(1, GameManager.savedata.account.rankstar);
            Assert.NotNull(p.game.Find("AIWinPanel"));
            p.Do("click AIWinPanel/BackBtn", "wait 3");
            Assert.NotNull(p.game.Find("BestHeroPanel/title"));
            p.Do("click BestHeroPanel/BackBtn", "wait 3");
            Assert.NotNull(p.game.Find("ArenaPanel/BattleBtn"));
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // a loss at no stars drops a rank
        using (var p = Start(Seed(s => { s.herolist.ForEach(h => h.lv = 1); s.account.rank = s.account.highestRank = 5; })))
        {
            // At level 1 the team loses. The 107 seconds cover the search and the battle, and rank
            // 5 drops to 4.
            p.Do("click MainMenu/ArenaBtn", "wait 1", "click ArenaPanel/BattleBtn", "wait 107");
            Assert.NotNull(p.game.Find("AILosePanel/BackBtn"));
            Assert.Equal(4, GameManager.savedata.account.rank);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void TeamSlotsLockAndHeroesOnAMissionStayOff()
    {
        // State 1 with hero 108 in the list puts 108 on a running mission.
        var mission = new CountryMissionSave { id = 1, index = 1, state = 1 };
        mission.heroIdList.Add(108);
        // Guide slot 1 at 0 keeps team slot 1 locked behind a level, so its click gives the
        // clear-level notice.
        using (var p = Start(Seed(s => { s.account.guide[1] = 0; s.countrymissionsaves.Add(mission); })))
        {
            p.Do("click MainMenu/btnList/TeamBtn", "wait 1", "click TeamPanel/slot1");
            Told(p, "通关第");
            // the picker lists 402 (on the team) then 108 (on a mission)
            p.Do("click TeamPanel/slot6", "wait 1", "key RightArrow", "key Return");
            Told(p, "正在主公府派遣中");
            // The refused hero 108 is not placed on the team.
            Assert.Equal(0, GameManager.savedata.IsOnBattle(108));
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // with no other hero to place, the picker closes and the team screen stays under the recruit notice
        using (var p = Start(Seed(s => s.herolist.RemoveAt(1))))
        {
            // With only 402 owned, the free slot has no one to offer.
            p.Do("click MainMenu/btnList/TeamBtn", "wait 1", "click TeamPanel/slot6", "wait 1");
            Assert.Contains("是否前往招募", p.Show());
            Assert.Null(p.game.Find("ChooseHeroPanel"));
            Assert.NotNull(p.game.Find("TeamPanel/slot6"));
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // Hero 402 is the team's best at level 30, and hero 604 joins at level 20.
        using (var p = Start(Seed(s => { s.herolist[0].lv = 30; s.herolist.RemoveAt(1); s.herolist.Add(new HeroSave(604, 20, 1)); })))
        {
            p.Do("click MainMenu/btnList/TeamBtn", "wait 1", "click TeamPanel/slot6", "wait 1");
            // Up to three presses move the picker's focus until it shows 604's name. If none
            // reaches it, Return picks whatever has focus and the team check fails.
            for (int i = 0; i < 3 && p.game.Find("ChooseHeroPanel/teamdetail/name").text != "吕布"; i++) p.Do("key RightArrow");
            p.Do("key Return", "wait 0.1");
            Assert.Equal(604, GameManager.savedata.account.teamlist[1]);
            Assert.NotNull(p.game.Find("PowerChangePanel"));
            // 604 at level 20 may rise 5 levels (not past the team's best, 30) for half the training price
            Assert.Equal("Lv25", p.game.Find("StrongPanel/newlv").text);
            // The price of 20 is what the diamond balance lacks; setting diamonds to exactly 20
            // after the refusal lets the same press succeed.
            Assert.Equal("20", p.game.Find("StrongPanel/price").text);
            p.Do("click StrongPanel/SureBtn");
            Told(p, "元宝不足");
            // A refused purchase leaves the hero's level unchanged.
            Assert.Equal(20, GameManager.savedata.GetHeroSave(604).lv);
            GameManager.savedata.account.diamond = 20;
            p.Do("click StrongPanel/SureBtn");
            Assert.Equal("LV.25", p.game.Find("TeamPanel/detailsui/lv").text);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }
}
