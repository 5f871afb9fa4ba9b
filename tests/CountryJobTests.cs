/*
 * Drives the lord's-base screens and the daily systems through the host: mines, missions, plunder
 * fights, raids, daily tasks, the lucky draw and the guides. Each case builds a SaveData with Save
 * or its helpers, edits it, and Start serializes it and logs a Play in. Commands then go through
 * Play.Do, and the checks read Show text, GameManager.savedata and PlayerLoop.errors. Several
 * cases change GameManager.savedata while the game runs (team, login date, mission start times) to
 * reach states that would otherwise take hours or days. Lead drives one guide with OK or
 * right-arrow presses until its saved stage reaches the end.
 */
using System;
using Xunit;

// Job tests 16-22 through the host.
[Collection("Engine")]
public class CountryJobTests
{
    static SaveData Save(int countryGuide = 3)
    {
        SaveData save = new SaveData();
        // Every guide slot gets 9, whatever the array's length; slot 8 alone then takes
        // countryGuide, which Save(0) uses to start the country guide from its beginning.
        for (int i = 0; i < save.account.guide.Length; i++) save.account.guide[i] = 9;
        save.account.guide[8] = countryGuide;
        save.account.nickname = "曹孟德";
        save.herolist.Add(new HeroSave(402, 1, 1));
        return save;
    }

    static Play Start(SaveData save)
    {
        // The save is turned into JSON here, so edits to the SaveData object after Start no longer
        // reach the game; live changes go through GameManager.savedata.
        var p = new Play(LitJson.JsonMapper.ToJson(save));
        p.Login();
        return p;
    }

    /// <summary>
    /// Show holds the whole visible tree, so the text may match anywhere on screen.
    /// </summary>
    static void Sees(Play p, string text) { Assert.Contains(text, p.Show()); }

    [Fact]
    public void BaseMinesFillOfflineAndAreCollected()
    {
        SaveData s = Save();
        s.countrysave = new CountrySave();
        // Both mines were last collected two hours ago, so they have filled while the player was
        // away.
        s.countrysave.coinMineGetTime = s.countrysave.powerMineGetTime = DateTime.Now.AddHours(-2).ToString();
        using (var p = Start(s))
        {
            p.Do("click MainMenu/CountryBtn", "wait 1");
            Sees(p, "主公府等级：1");
            p.Do("click CountryPanel/MineBtn", "wait 1");
            // Two hours of filling show 200 against the mine's 1000.
            Sees(p, "200/1000");
            p.Do("click BuildingPanel/scaler/CoinMine", "wait 1");
            Sees(p, "X200");
            // Starting coin is 5000, and collecting adds the 200 stored: 5200.
            Assert.Equal(5200, GameManager.savedata.account.coin);
            p.Do("click NoticePanel/notice/YesBtn", "click BuildingPanel/scaler/CoinMine", "wait 1");
            // A second collect finds the mine empty and leaves coin unchanged.
            Sees(p, "没有铜钱可以收取");
            Assert.Equal(5200, GameManager.savedata.account.coin);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void MissionsSendConfirmWaitAndClaim()
    {
        SaveData s = Save();
        s.herolist.Add(new HeroSave(101, 1, 1));
        s.herolist.Add(new HeroSave(201, 60, 5));
        foreach (int e in new[] { 31, 32, 39 }) s.equiplist.Add(new EquipSave { id = e });
        // Index 1 is an idle mission to send.
        s.countrymissionsaves.Add(new CountryMissionSave { id = 11, index = 1 });
        // Index 2 started just now, with hero 101, and is still running.
        s.countrymissionsaves.Add(new CountryMissionSave { id = 1, index = 2, state = 1, beginTime = DateTime.Now, heroIdList = { 101 } });
        // Index 3 has run two hours with the strong hero 201 (level 60, 5), enough to finish.
        s.countrymissionsaves.Add(new CountryMissionSave { id = 1, index = 3, state = 1, beginTime = DateTime.Now.AddHours(-2), heroIdList = { 201 } });
        using (var p = Start(s))
        {
            p.Do("click MainMenu/CountryBtn", "wait 1", "click CountryPanel/SendBtn", "wait 1", "click MissionPanel/scaler/list/MissionIcon", "wait 1",
                "click MissionDetailPanel/scaler/SureBtn", "wait 1");
            Sees(p, "需要任意武将");
            // Hero 402 is picked; 101 and 201 are away on missions.
            p.Do("click NoticePanel/notice/YesBtn", "click MissionDetailPanel/scaler/heroicon1", "wait 1", "click ChooseHeroPanel/herolist/herochoose", "wait 1",
                "click NoticePanel/notice/YesBtn", "wait 1", "click MissionDetailPanel/scaler/SureBtn", "wait 1");
            Sees(p, "战力未达到目标要求");
            // The low-strength warning waits for a choice, so the mission is not sent yet.
            Assert.Equal(0, GameManager.savedata.GetCountryMissionSaveByIndex(1).state);
            p.Do("click NoticePanel/notice/YesBtn", "wait 1");
            // Confirming the warning sends the mission anyway: state 1, and hero 402 is away.
            Assert.Equal(1, GameManager.savedata.GetCountryMissionSaveByIndex(1).state);
            Assert.True(GameManager.savedata.IsOnCountryMission(402));
            p.Do("click MissionPanel/scaler/list/MissionIcon", "wait 1");
            Sees(p, "任务还未完成.");
            // Two down-arrow presses move focus to the finished mission, and Return opens its
            // result.
            p.Do("click NoticePanel/notice/YesBtn", "key DownArrow", "key DownArrow", "key Return", "wait 1");
            Assert.NotNull(p.game.Find("MissionOverPanel/heroList"));
            // The strong hero wins; with all blue equipment owned, the blue pieces chest comes as a copper chest.
            Assert.Equal(20, GameManager.savedata.countrysave.exp);
            Assert.Equal(1, Assert.Single(GameManager.savedata.chestsaves).id);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void FightsPlunderBasesAndEventsAndRefreshDaily()
    {
        SaveData s = Save();
        s.herolist.Clear();
        int[] ids = { 402, 108, 203, 204, 303, 102 };
        // Six level 60 heroes fill all six team slots.
        for (int i = 0; i < 6; i++) { s.herolist.Add(new HeroSave(ids[i], 60, 5)); s.account.teamlist[i] = ids[i]; }
        // Special events sit at city positions 1 to 3.
        for (int i = 1; i <= 3; i++) s.countryspecialfightsaves.Add(new CountrySpecialFightSave { id = i, specialid = 1, specialcityPositionID = i });
        using (var p = Start(s))
        {
            var team = new System.Collections.Generic.List<int>(GameManager.savedata.account.teamlist);
            // The team is copied, then emptied in the live save to get the empty-team refusal; it
            // is put back before the real fight.
            GameManager.savedata.account.teamlist = new System.Collections.Generic.List<int> { 0, 0, 0, 0, 0, 0 };
            p.Do("click MainMenu/CountryBtn", "wait 1", "click CountryPanel/FightBtn", "wait 2", "click CountryFightPanel/Map/city1", "wait 1", "click CountryFightDetailPanel/fightBtn", "wait 1");
            Sees(p, "至少上阵1个武将才能");
            GameManager.savedata.account.teamlist = team;
            // The rival's name is read before the fight, as the win message names it.
            string rival = GameManager.savedata.GetCountryFightSaveByCity(1).GetAiInfo().name;
            p.Do("click NoticePanel/notice/YesBtn", "click CountryFightDetailPanel/fightBtn", "wait 90");
            Sees(p, "成功掠夺" + rival + "的主公府！");
            // The city's fight save is marked beaten (bad = 1).
            Assert.Equal(1, GameManager.savedata.GetCountryFightSaveByCity(1).bad);
            Assert.True(GameManager.savedata.account.coin > 5000);
            p.Do("click BattleWinCountryPanel/SureBtn", "wait 3", "click NoticePanel/notice/YesBtn", "click CountryFightPanel/Map/city1", "click CountryFightPanel/Map/city1", "wait 1");
            // Show writes a newline as a backslash and n, so the expected text carries the two
            // characters.
            Sees(p, rival + "的主公府\\n已被您掠夺");
            p.Do("click NoticePanel/notice/YesBtn", "click CountryFightPanel/Map/specialcity1", "click CountryFightPanel/Map/specialcity1", "wait 1",
                "wait 1");
            Sees(p, "劫掠商队");
            p.Do("click CountryFightDetailPanel/fightBtn", "wait 90");
            Assert.NotNull(p.game.Find("BattleWinNoStarPanel"));
            Assert.Equal(1, GameManager.savedata.countryspecialfightsaves.Find(x => x.specialcityPositionID == 1).bad);
            // Setting the login date to yesterday makes the return to the map a new day, which
            // refreshes the fights and clears every bad flag.
            GameManager.savedata.account.logindate = DateTime.Now.AddDays(-1).ToString();
            p.Do("click BattleWinNoStarPanel/NextBtn", "wait 3");
            Sees(p, "争夺已刷新！");
            Assert.DoesNotContain(GameManager.savedata.countryfightsaves, f => f.bad == 1);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void RaidsByRivalLordsAreAvenged()
    {
        SaveData s = Save();
        s.herolist.Clear();
        int[] ids = { 402, 108, 203, 204, 303, 102 };
        for (int i = 0; i < 6; i++) { s.herolist.Add(new HeroSave(ids[i], 60, 5)); s.account.teamlist[i] = ids[i]; }
        string now = DateTime.Now.ToString();
        // The base was set up three days ago and holds 800 coin and 40 food.
        s.countrysave = new CountrySave { dataInitTime = DateTime.Now.AddDays(-3), coinMemory = 800, powerMemory = 40, coinMineGetTime = now, powerMineGetTime = now };
        // A raid by lord 2 that took 300 coin and 10 food, dated a minute ahead.
        s.countryfightrecordsaves.Add(new CountryFightRecordSave { id = 1, aiid = 2, recordType = 1, robbedCoin = 300, robbedPower = 10, fightTime = DateTime.Now.AddMinutes(1) });
        using (var p = Start(s))
        {
            p.Do("click MainMenu/CountryBtn", "wait 1");
            Sees(p, "掠夺了您的主公府，抢走铜钱");
            // Entering the base runs further raids, which take coin from the store and add
            // records.
            Assert.True(GameManager.savedata.countrysave.coinMemory < 800);
            Assert.True(GameManager.savedata.countryfightrecordsaves.Count > 1);
            // The record is looked up after entry, as the raids above change the list.
            var raid = GameManager.savedata.countryfightrecordsaves.Find(r => r.id == 1);
            p.Do("click CountryNoticePanel/SureBtn", "wait 1", "click CountryPanel/HistoryBtn", "wait 1");
            Sees(p, raid.GetAiInfo().name);
            int coin = GameManager.savedata.account.coin;
            p.Do("click CountryHistoryPanel/scaler/list/FightRecordItem", "wait 90");
            Sees(p, "成功取得被" + raid.GetAiInfo().name + "掠夺的资源！");
            // Taking back the resources turns the record from type 1 to type 2.
            Assert.Equal(2, raid.recordType);
            // Coin rises by exactly the record's robbed coin.
            Assert.Equal(coin + raid.robbedCoin, GameManager.savedata.account.coin);
            p.Do("click BattleWinCountryPanel/SureBtn", "wait 3");
            // After the win screen, the game returns to the history screen.
            Assert.NotNull(p.game.Find("CountryHistoryPanel"));
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void RaidsTakeWhatTheFoodStoreAllows()
    {
        // The same setup runs with a food store of 10 and of 50.
        foreach (int power in new[] { 10, 50 })
        {
            SaveData s = Save();
            s.herolist.Clear();
            int[] ids = { 402, 108, 203, 204, 303, 102 };
            for (int i = 0; i < 6; i++) { s.herolist.Add(new HeroSave(ids[i], 60, 5)); s.account.teamlist[i] = ids[i]; }
            string now = DateTime.Now.ToString();
            // The base was set up eleven days ago with 1000 coin, and the last raid was an hour
            // ago.
            s.countrysave = new CountrySave { dataInitTime = DateTime.Now.AddDays(-11), coinMemory = 1000, powerMemory = power, coinMineGetTime = now, powerMineGetTime = now };
            s.countryfightrecordsaves.Add(new CountryFightRecordSave { id = 1, aiid = 2, recordType = 1, fightTime = DateTime.Now.AddHours(-1), isNew = true });
            using (var p = Start(s))
            {
                p.Do("click MainMenu/CountryBtn", "wait 1");
                var raids = GameManager.savedata.countryfightrecordsaves;
                // Too little food to take is no raid, and the last one stays new; a full store ten days on is raided by several lords.
                Assert.Equal(power == 10, raids[0].isNew);
                Assert.Equal(power == 10, raids.Count == 1);
                Assert.Empty(UnityEngine.PlayerLoop.errors);
            }
        }
    }

    static SaveData DailySave(int activity)
    {
        SaveData s = Save();
        // A login date of today keeps the login from resetting the daily tasks.
        s.account.logindate = DateTime.Now.ToString();
        s.dailytasksaves.Add(new DailyTaskSave { id = 3 });
        s.dailytasksaves.Add(new DailyTaskSave { id = 8 });
        s.dailytaskprogress.activecount = activity;
        return s;
    }

    [Fact]
    public void DailyTasksProgressFromPlayAndAreClaimedOnce()
    {
        // Activity 25 sits just under the first box's 30.
        SaveData s = DailySave(25);
        s.dailytasksaves.Add(new DailyTaskSave { id = 1 });
        for (int i = 1; i <= 3; i++) s.countrymissionsaves.Add(new CountryMissionSave { id = 1, index = i });
        using (var p = Start(s))
        {
            // An arena battle, here lost, counts for the arena task, the first in the list, claimed below.
            p.Do("click MainMenu/ArenaBtn", "wait 1", "click ArenaPanel/BattleBtn", "wait 30", "click AILosePanel/BackBtn", "wait 3");
            p.Do("click MainMenu/CountryBtn", "wait 1", "click CountryPanel/SendBtn", "wait 1", "click MissionPanel/scaler/list/MissionIcon", "wait 1",
                "click MissionDetailPanel/scaler/heroicon1", "wait 1", "click ChooseHeroPanel/herolist/herochoose", "wait 1", "click NoticePanel/notice/YesBtn", "wait 1",
                "click MissionDetailPanel/scaler/SureBtn", "wait 1", "click MissionPanel/CloseBtn", "wait 1", "click CountryPanel/CloseBtn", "wait 1", "click MainMenu/btnList/TaskBtn", "wait 1");
            Sees(p, "派遣任务1次");
            Sees(p, "\"1/1\"");
            p.Do("click DailyTaskPanel/ActivBtn1");
            // At 25 activity the first box is still shut.
            Sees(p, "活跃度达到30开启");
            int coin = GameManager.savedata.account.coin;
            // Closing the notice puts focus back on the list, and Return claims the first task:
            // 200 coin and 10 activity, taking 25 to 35.
            p.Do("click NoticePanel/notice/YesBtn", "key Return", "wait 1");
            Assert.Equal(coin + 200, GameManager.savedata.account.coin);
            Assert.Equal(35, GameManager.savedata.dailytaskprogress.activecount);
            // OK closes the reward; OK again on the claimed task does nothing (the closed box's notice was shown before).
            p.Do("wait 5", "key Return", "wait 1", "key Return", "wait 1");
            Assert.NotNull(p.game.Find("DailyTaskPanel/list"));
            Assert.Equal(coin + 200, GameManager.savedata.account.coin);
            Assert.Equal(35, GameManager.savedata.dailytaskprogress.activecount);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void AnUnfinishedTaskOpensWhereItIsDone()
    {
        SaveData s = DailySave(0);
        s.dailytasksaves.Clear();
        // Only task 13 is listed, unfinished.
        s.dailytasksaves.Add(new DailyTaskSave { id = 13 });
        using (var p = Start(s))
        {
            p.Do("click MainMenu/btnList/TaskBtn", "wait 1", "click DailyTaskPanel/list/TaskItem", "wait 1");
            // Clicking the unfinished task opens the daily level choice.
            Assert.NotNull(p.game.Find("ChooseDailyPanel"));
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void LuckyDrawFlipsCardsUntilABadOne()
    {
        // Activity 30 opens the first box, which starts the lucky draw.
        using (var p = Start(DailySave(30)))
        {
            p.Do("click MainMenu/btnList/TaskBtn", "wait 1", "click DailyTaskPanel/ActivBtn1", "wait 1", "click LuckDrawPanel/BeginBtn", "wait 2");
            // Cards are flipped in order until state 2, the bad card, or until all six are turned.
            for (int i = 1; i <= 6 && GameManager.savedata.dailytaskprogress.drawboxstat1 != 2; i++) p.Do("click LuckDrawPanel/box" + i, "wait 2");
            Assert.Equal(2, GameManager.savedata.dailytaskprogress.drawboxstat1);
            Assert.NotEqual("", p.game.Find("LuckDrawPanel/TipsText").text);
            // The same box then shows the reward as already claimed.
            p.Do("click LuckDrawPanel/SureBtn", "wait 1", "click DailyTaskPanel/ActivBtn1");
            Sees(p, "奖励已领取");
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    /// <summary>Leads the guide of slot from the screen it starts on (pre) with OK (right where its page asks) to its saved end.</summary>
    static Play Lead(SaveData s, int slot, int end, params string[] pre)
    {
        var p = Start(s);
        p.Do(pre);
        // The wait lets the guide take control before the check.
        p.Do("wait 2");
        Assert.True(UIControlG.IsOnGuideControl, "guide of slot " + slot + " starts");
        // The loop runs until the slot reaches the end stage and the guide lets go, at most 60
        // rounds.
        for (int i = 0; i < 60 && (GameManager.savedata.account.guide[slot] < end || UIControlG.IsOnGuideControl); i++)
        {
            // Each round moves running missions' start an hour back, so their timers finish within
            // the loop.
            foreach (var m in GameManager.savedata.countrymissionsaves) if (m.state == 1) m.beginTime = m.beginTime.AddHours(-1);
            // A page that asks for the right key gets RightArrow; any other page gets Return.
            p.Do(p.Show().Contains("右键") ? "key RightArrow" : "key Return", "wait 1");
        }
        Assert.Equal(end, GameManager.savedata.account.guide[slot]);
        Assert.False(UIControlG.IsOnGuideControl);
        Assert.Empty(UnityEngine.PlayerLoop.errors);
        return p;
    }

    static SaveData Stage(int slot, int stage, int level = 1)
    {
        SaveData s = Save();
        s.account.guide[slot] = stage;
        // NewLevelID puts the campaign at the level the guide stage expects.
        s.NewLevelID = level;
        return s;
    }

    [Fact]
    public void GuidesStartAtTheirStageLeadTheirStepsAndSaveTheirEnd()
    {
        // The first guide's stage 2 leads into a battle, which is still open when stage 3 is
        // saved.
        using (var p = Lead(Stage(0, 2, 2), 0, 3)) Assert.NotNull(p.game.Find("BattlePanel"));
        Lead(Stage(0, 3, 3), 0, 4).Dispose();
        Lead(Stage(1, 1, 5), 1, 2).Dispose();
        SaveData t = Stage(2, 1, 7);
        t.herolist.Add(new HeroSave(108, 5, 1));
        // The guide of slot 2 needs a second hero and one material.
        t.materialsaves.Add(new MaterialSave { id = 1, count = 1 });
        Lead(t, 2, 3).Dispose();
        Lead(Stage(6, 0), 6, 1, "click MainMenu/ArenaBtn").Dispose();
        Lead(Stage(7, 0), 7, 1, "click MainMenu/DailyBtn").Dispose();
        Lead(Stage(9, 0), 9, 1, "click MainMenu/CountryBtn", "wait 1", "click CountryPanel/FightBtn").Dispose();
        // A player who left the tutorial battle gets the story and that battle again.
        using (var p = Start(Stage(0, 1)))
        {
            // Guide 0 at stage 1 brings the story panel back at login.
            Assert.NotNull(StoryPanel.GetInstance().gcom);
            Assert.True(StoryPanel.GetInstance().gcom.visible);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
        // Save(0) starts the country guide from 0; leading it to 3 leaves the mission result open.
        using (var p = Lead(Save(0), 8, 3, "click MainMenu/CountryBtn"))
        {
            // A new day (the main menu checks each minute) resets the daily state: the open task screen
            // is refreshed, the plunder chests start again and a beaten special event makes room for a new one.
            GameManager.savedata.dailytaskprogress.activecount = 50;
            // A plunder chest is marked opened, and a beaten special event is added.
            GameManager.savedata.countrysave.boxIndex = 1;
            GameManager.savedata.countryspecialfightsaves.Add(new CountrySpecialFightSave { id = 1, specialid = 1, specialcityPositionID = 1, bad = 1 });
            // The login date is set to yesterday, so the next check finds a new day.
            GameManager.savedata.account.logindate = DateTime.Now.AddDays(-1).ToString();
            // 61 seconds on the task screen passes the main menu's once-a-minute check.
            p.Do("click MissionOverPanel/CloseBtn", "wait 3", "click MissionPanel/CloseBtn", "wait 1", "click CountryPanel/CloseBtn", "wait 1", "click MainMenu/btnList/TaskBtn", "wait 61");
            Assert.NotNull(p.game.Find("MainMenu/CountryBtn"));
            // The reset sets the shown activity back to 0.
            Assert.Equal("0", p.game.Find("DailyTaskPanel/activ").text);
            p.Do("click DailyTaskPanel/CloseBtn", "wait 1", "click MainMenu/CountryBtn", "wait 1", "click CountryPanel/FightBtn", "wait 2");
            // Page 0 of controller c1 is the unopened first chest.
            Assert.Equal(0, p.game.Find("CountryFightPanel/box1").asCom.GetController("c1").selectedIndex);
            // Each opening of the map rolls an even chance of a new event.
            for (int i = 0; i < 5 && GameManager.savedata.countryspecialfightsaves.Count == 0; i++) p.Do("key Escape", "wait 1", "click CountryPanel/FightBtn", "wait 2");
            Assert.NotNull(p.game.Find("CountryFightPanel/Map/specialcity" + GameManager.savedata.countryspecialfightsaves[0].specialcityPositionID));
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }
}
