/*
 * Runs SaveData and GameManager together against a real save kept in a throwaway folder. It covers
 * rewards by type, charging money, hero attributes, level progress, the daily reset, the team,
 * country levels, and writing and reading back the save file. xUnit builds a new instance for each
 * test, so the constructor points the persistent path at a fresh folder and adds a GameManager,
 * and Dispose removes that folder. Every test then changes the GameManager's static savedata
 * directly. Most asserts compare against values read before the action, because the starting save
 * already holds hero 402 on the team.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Shares the Engine collection, so xUnit runs these tests one at a time; each of them swaps static
/// state such as the persistent path and GameManager.savedata.
/// </summary>
[Collection("Engine")]
public class SaveDataTests : System.IDisposable
{
    /// <summary>
    /// A new GUID per instance, and one instance per test, so no two tests share a save folder.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "savedata-" + System.Guid.NewGuid().ToString("N"));
    readonly GameManager gm;
    readonly SaveData sd;

    public SaveDataTests()
    {
        // Set before the GameManager exists, so the save it works on lives in this test's empty
        // folder.
        Application.persistentDataPath = dir;
        gm = new GameObject("Main Camera").AddComponent<GameManager>();
        // Read after AddComponent, so sd is the same object the new GameManager put in the static
        // field, and changes through either are seen by both.
        sd = GameManager.savedata;
    }

    public void Dispose()
    {
        Application.persistentDataPath = null;
        Directory.Delete(dir, true);
    }

    static System.Collections.Generic.List<Reward> Rewards(params Reward[] r)
    {
        return new System.Collections.Generic.List<Reward>(r);
    }

    [Fact]
    public void RewardsAreGrantedByType()
    {
        // Coin and power start from whatever the new save holds, so they are checked as gains;
        // diamonds are checked as an absolute 7, which requires the fresh save to start with none.
        int coin = sd.account.coin, power = sd.account.power;
        // Eight rewards give eight results, one per entry even when two share a type and id: the
        // two Material 2 entries add 3 + 1 = 4, and the hero comes last, so its result is done[7].
        var done = gm.ToGetReward(Rewards(new Reward(RewardType.Coin, 0, 100), new Reward(RewardType.Diamond, 0, 7),
            new Reward(RewardType.Power, 0, 5), new Reward(RewardType.Material, 2, 3), new Reward(RewardType.Material, 2, 1),
            new Reward(RewardType.Chest, 1, 2), new Reward(RewardType.EquipPiece, 39, 4), new Reward(RewardType.Hero, 108, 1)), true);
        Assert.Equal(8, done.Count);
        Assert.Equal(coin + 100, sd.account.coin);
        Assert.Equal(7, sd.account.diamond);
        Assert.Equal(power + 5, sd.account.power);
        Assert.Equal(4, sd.GetMaterialSave(2).count);
        Assert.True(sd.hasChest());
        Assert.Equal(4, sd.GetEquipPieceSave(39).count);
        Assert.Equal(108, done[7].herosave.id);
        Assert.NotNull(sd.GetHeroSave(108));

        // A hero already owned comes as the pieces of one.
        var again = gm.ToGetReward(Rewards(new Reward(RewardType.Hero, 108, 1)), true);
        // The repeat yields no new HeroSave and the hero list keeps a single 108; the pieces
        // granted equal the compose count for orange quality.
        Assert.Null(again[0].herosave);
        Assert.Single(sd.herolist.FindAll(h => h.id == 108));
        Assert.Equal(GameManager.localdata.GetComposeAllCount(Quality.Orange), sd.heropiecesaves.Find(p => p.id == 108).count);
    }

    [Fact]
    public void MoneyIsChargedOnlyWhenEnough()
    {
        // Type 1 draws on coin and type 2 on diamond. Trace: 100 − 60 leaves 40; a second 60 fails
        // and leaves 40 untouched; 11 fails against 10 diamonds, while exactly 10 passes and
        // leaves 0, so an equal balance counts as enough.
        sd.account.coin = 100;
        sd.account.diamond = 10;
        Assert.True(gm.IsMoneyEnough(1, 60, false));
        Assert.Equal(40, sd.account.coin);
        Assert.False(gm.IsMoneyEnough(1, 60, false));
        Assert.Equal(40, sd.account.coin);
        Assert.False(gm.IsMoneyEnough(2, 11, false));
        Assert.True(gm.IsMoneyEnough(2, 10, false));
        Assert.Equal(0, sd.account.diamond);
    }

    [Fact]
    public void AttributesGrowWithLevelStarAndFixedEquipment()
    {
        // Only the second or only the third argument changes from the 402, 1, 1 baseline, and each
        // change must raise every stat checked.
        AttributeInfo a = gm.GetHeroAttribute(new HeroSave(402, 1, 1));
        AttributeInfo lv = gm.GetHeroAttribute(new HeroSave(402, 10, 1));
        AttributeInfo star = gm.GetHeroAttribute(new HeroSave(402, 1, 3));
        Assert.True(lv.maxhp > a.maxhp && lv.att > a.att && lv.def > a.def && lv.fightpower > a.fightpower);
        Assert.True(star.maxhp > a.maxhp && star.att > a.att && star.def2 > a.def2 && star.fightpower > a.fightpower);

        // Fixed equipment slot 1 adds to its attribute only.
        HeroSave own = sd.GetHeroSave(402);
        AttributeInfo before = gm.GetHeroAttribute(own);
        // Slot 1 reads from fixedequiplist[0] and starts at level 1, so adding 5 takes it to level
        // 6; the expected gain is the level 6 addvalue minus the level 1 addvalue. maxhp staying
        // equal shows the slot touches attack only.
        sd.AddFixedEquipLv(402, 1, 5);
        AttributeInfo after = gm.GetHeroAttribute(own);
        int gain = GameManager.localdata.fixedequiplist[0].GetAddtion(6, 1).addvalue - GameManager.localdata.fixedequiplist[0].GetAddtion(1, 1).addvalue;
        Assert.Equal(before.att + gain, after.att);
        Assert.Equal(before.maxhp, after.maxhp);
        // GetFightPower with no hero given must be no less than this hero's own value.
        Assert.True(gm.GetFightPower() >= after.fightpower);

        // A worn weapon adds attack; taken off, the hero is back to its own stats.
        gm.ToGetReward(Rewards(new Reward(RewardType.Equip, 31, 1)), true);
        // The weapon goes on by setting its host to 402 directly. UnWearEquipHeroPos then takes it
        // off, and attack must return exactly to the value measured after the slot upgrade.
        sd.GetEquipSave(31).host = 402;
        AttributeInfo armed = gm.GetHeroAttribute(402, own.lv, own.star, true, null, 0);
        Assert.True(armed.att > after.att);
        sd.UnWearEquipHeroPos(402);
        Assert.Equal(after.att, gm.GetHeroAttribute(own).att);
    }

    [Fact]
    public void LevelsKeepBestStarsCountTriesAndOpenTheNext()
    {
        // Level 1 is open on a fresh save. Trace: clearing it with 2 stars opens level 2; a 1-star
        // replay keeps the best 2 stars and leaves NewLevelID alone but counts a second try; one
        // mop-up returns one result and makes three tries. An unplayed level 5 still answers, with
        // 0 stars.
        Assert.Equal(1, sd.NewLevelID);
        sd.UpdateLevelSave(1, 2);
        Assert.Equal(2, sd.NewLevelID);
        sd.UpdateLevelSave(1, 1);
        Assert.Equal(2, sd.GetLevelSave(1).star);
        Assert.Equal(2, sd.GetLevelSave(1).challengeTimes);
        Assert.Equal(2, sd.NewLevelID);
        Assert.Single(sd.mopUpLevel(1, 1));
        Assert.Equal(3, sd.GetLevelSave(1).challengeTimes);
        Assert.Equal(0, sd.GetLevelSave(5).star);
    }

    [Fact]
    public void ANewDayResetsDailyState()
    {
        // Login returns true only for the first login of a day.
        Assert.True(sd.Login());
        Assert.False(sd.Login());
        sd.UpdateLevelSave(1, 3);
        sd.dailytaskprogress.pubtimes = 4;
        sd.dailytaskprogress.activecount = 30;
        sd.SaveLuckDraw(new LuckDrawSave { id = 1, infoid = 1 });
        sd.AddSendHeroCount(108);
        int nopay = int.Parse(sd.GetAction("nopayday"));

        // Writing yesterday into logindate makes the next Login a new day. Tries drop to 0 while
        // stars stay, the daily counters and luck draws clear, today's hero sends reset, and the
        // no-pay day count rises by one.
        sd.account.logindate = System.DateTime.Now.AddDays(-1).ToString();
        Assert.True(sd.Login());
        Assert.Equal(0, sd.GetLevelSave(1).challengeTimes);
        Assert.Equal(3, sd.GetLevelSave(1).star);
        Assert.Equal(0, sd.dailytaskprogress.pubtimes);
        Assert.Equal(0, sd.dailytaskprogress.activecount);
        Assert.Empty(sd.luckdrawsaves);
        Assert.Equal("0", sd.GetAction("sendherotoday"));
        Assert.Equal(nopay + 1, int.Parse(sd.GetAction("nopayday")));
        // A payment resets the no-pay day count to 0, and the pay action records the amount.
        sd.AddPayCount(6);
        Assert.Equal("0", sd.GetAction("nopayday"));
        Assert.Equal("6", sd.GetAction("pay"));
    }

    [Fact]
    public void HeroesGoOnAndOffTheTeam()
    {
        gm.ToGetReward(Rewards(new Reward(RewardType.Hero, 108, 1)), true);
        // The fresh save has 402 at position 1. IsOnBattle gives a hero's position, or 0 when it
        // is off the team, and a granted hero such as 108 is not placed until SetHeroOn.
        Assert.Equal(1, sd.IsOnBattle(402));
        Assert.Equal(1, sd.GetTeamCount());
        sd.SetHeroOn(3, 108);
        Assert.Equal(3, sd.IsOnBattle(108));
        Assert.Equal(2, sd.GetTeamCount());
        // Taking 402 off returns 1, and asking again returns 0 because it is already off; it then
        // counts as unused. Clearing position 3 removes 108, which leaves the team empty.
        Assert.Equal(1, sd.SetHeroOffByHero(402));
        Assert.Equal(0, sd.SetHeroOffByHero(402));
        Assert.Equal(0, sd.IsOnBattle(402));
        Assert.Contains(402, gm.GetUnUsedHeroList());
        sd.SetHeroOffByPos(3);
        Assert.Equal(0, sd.GetTeamCount());
    }

    [Fact]
    public void CountryExperienceLevelsUp()
    {
        // A new CountrySave starts at level 1. Trace: upExp − 1 is one short, so no level-up; 11
        // more makes upExp + 10, which reaches level 2 and carries the extra 10 over as exp.
        sd.UpdateCountrySave(new CountrySave());
        int need = sd.countrysave.GetMineInfo().upExp;
        Assert.False(sd.AddCountryExp(need - 1));
        Assert.Equal(1, sd.countrysave.lv);
        Assert.True(sd.AddCountryExp(11));
        Assert.Equal(2, sd.countrysave.lv);
        Assert.Equal(10, sd.countrysave.exp);
    }

    [Fact]
    public void TheSaveIsWrittenAndReadBack()
    {
        // The fresh folder has no save file yet; at least one of the calls below writes it.
        Assert.False(File.Exists(SaveData.GetPath()));
        sd.SetNickName("孙权");
        sd.UpdateCountrySave(new CountrySave { dataInitTime = new System.DateTime(2026, 1, 2, 3, 4, 5) });
        sd.AddCountryPowerMineMemory(2.5f);
        sd.SetGuide(2, 3);
        sd.AddTrainSave(1);
        sd.SetTrainHero(1, 402, 5);
        sd.InsertPayStr(new paystrInfo { orderid = "o1", propid = "2" });
        Assert.True(File.Exists(SaveData.GetPath()));

        // Load builds a separate SaveData, so each assert compares what was written against what
        // sd holds or was given, including the full 10-slot guide array and the exact DateTime.
        SaveData back = SaveData.Load();
        Assert.Equal("孙权", back.account.nickname);
        Assert.Equal(3, back.account.guide[2]);
        Assert.Equal(10, back.account.guide.Length);
        Assert.Equal(sd.account.teamlist, back.account.teamlist);
        Assert.Equal(402, back.GetTrainSave(1).heroid);
        Assert.Equal(2.5f, back.countrysave.powerMemory);
        Assert.Equal(new System.DateTime(2026, 1, 2, 3, 4, 5), back.countrysave.dataInitTime);
        Assert.Equal(sd.GetHeroSave(402).fixedequiplvlist, back.GetHeroSave(402).fixedequiplvlist);
        Assert.Equal("o1", back.paystrlist[0].orderid);
        // Recording a pay order does not count as a payment, so the pay action is still 0.
        Assert.Equal("0", back.GetAction("pay"));
    }
}
