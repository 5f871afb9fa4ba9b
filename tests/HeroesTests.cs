/*
 * Plays the game end to end through Play for the hero, bag, pub, treasure, training, special hero
 * and encyclopedia screens. Save builds a seeded save. Start serialises it to JSON, starts a game
 * over it, logs in, runs the given commands and waits one more second. The tests then check
 * results in the live save through Saved and screen text through Show, and check that the frame
 * loop logged no errors.
 */
using System;
using Xunit;

/// <summary>
/// Jobs 9-15 through the host: heroes, bag, pub, treasure, training, special heroes, encyclopedia.
/// </summary>
[Collection("Engine")]
public class HeroesTests
{

    /// <summary>A player past the guides with heroes 402 and 108 and the given money.</summary>
    static SaveData Save(int coin, int diamond)
    {
        var s = new SaveData();
        // Hero 402 leads the team through teamlist[0]; 108 is a second owned hero that the
        // training test relies on.
        s.herolist.Add(new HeroSave(402, 1, 1));
        s.herolist.Add(new HeroSave(108, 1, 1));
        s.account.teamlist[0] = 402;
        s.account.guide[0] = 6;
        s.account.guide[1] = 2;
        s.account.guide[2] = 3;
        s.account.nickname = "曹孟德";
        s.account.coin = coin;
        s.account.diamond = diamond;
        return s;
    }

    static Play Start(SaveData s, params string[] commands)
    {
        // The save goes in as JSON through LitJson, the form Play writes into its folder before
        // the game starts.
        var p = new Play(LitJson.JsonMapper.ToJson(s));
        p.Login();
        p.Do(commands);
        // Runs one more second after the commands before the caller checks anything.
        p.Do("wait 1");
        return p;
    }

    /// <summary>
    /// The save of the running game, not the SaveData passed to Start: tests read it for results
    /// and write to it mid-run to set up the next check.
    /// </summary>
    static SaveData Saved { get { return GameManager.savedata; } }

    [Fact]
    public void HeroesFixedEquipmentChecksAndSpecialWeapon()
    {
        var s = Save(0, 0);
        // Fixed equipment 1 of hero 402 starts at level 50, which the first upgrade attempt
        // rejects as already at full level.
        s.herolist[0].fixedequiplvlist[0] = 50;
        // One unit of material 1 is not enough for the upgrade from level 10 that follows.
        s.materialsaves.Add(new MaterialSave { id = 1, count = 1 });
        using (var p = Start(s, "click MainMenu/btnList/HeroBtn"))
        {
            Assert.Contains("HeroPanel", p.Show());
            p.Do("click HeroPanel/out/equip/fixedequiplist/f1", "wait 0.5", "click FixedEquipPanel/button");
            Assert.Contains("已升至满级", p.Show());
            p.Do("click NoticePanel/notice/YesBtn");
            // Lowering the level in the live save sets up the next refusal, a material shortage.
            Saved.GetHeroSave(402).fixedequiplvlist[0] = 10;
            p.Do("click FixedEquipPanel/button");
            Assert.Contains("材料不足", p.Show());
            // At level 1 the material is enough but the coins, 0 from Save(0, 0), are not, so the
            // level stays 1.
            Saved.GetHeroSave(402).fixedequiplvlist[0] = 1;
            p.Do("click QuickGetPanel/CloseBtn", "wait 3", "click FixedEquipPanel/button");
            Assert.Contains("铜钱不足", p.Show());
            Assert.Equal(1, Saved.GetHeroSave(402).fixedequiplvlist[0]);
            p.Do("wait 3", "click FixedEquipPanel/CloseBtn", "click HeroPanel/out/equip/equip");
            Assert.Contains("没有可穿戴的神兵", p.Show());
            p.Do("click NoticePanel/notice/NoBtn");
            // Weapons 31 and 32 are added to the live save only after the notice for an empty
            // weapon list has been checked.
            Saved.equiplist.Add(new EquipSave { id = 31 });
            Saved.equiplist.Add(new EquipSave { id = 32 });
            // Choosing the first listed item makes 402 its host.
            p.Do("click HeroPanel/out/equip/equip", "wait 0.5", "click ChangeEquipPanel/itemList/EquipItem");
            Assert.Equal(402, Saved.GetEquipSaveByHero(402).host);
            int worn = Saved.GetEquipSaveByHero(402).id;
            // Up, then choosing an item, swaps to a weapon with another id.
            p.Do("click HeroPanel/out/equip/equip", "click DirChoosePanel/Up", "wait 0.5", "click ChangeEquipPanel/itemList/EquipItem");
            Assert.NotEqual(worn, Saved.GetEquipSaveByHero(402).id);
            // Down leaves hero 402 with no weapon.
            p.Do("click HeroPanel/out/equip/equip", "click DirChoosePanel/Down");
            Assert.Null(Saved.GetEquipSaveByHero(402));
            p.Do("click HeroPanel/out/equip/equip", "wait 0.5", "click ChangeEquipPanel/itemList/EquipItem");
            // e is the live EquipSave, so its level can be read and set between clicks.
            EquipSave e = Saved.GetEquipSaveByHero(402);
            // Right opens the weapon's own panel, where one upgrade brings it to level 2 and a
            // second runs short of material.
            p.Do("click HeroPanel/out/equip/equip", "click DirChoosePanel/Right", "click EquipPanel/upBtn");
            Assert.Equal(2, e.lv);
            p.Do("click EquipPanel/upBtn");
            Assert.Contains("材料不足", p.Show());
            // Level 50 is then rejected as the highest level.
            e.lv = 50;
            p.Do("wait 3", "click EquipPanel/upBtn");
            Assert.Contains("已达最高等级", p.Show());
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void BagOpensAChestAndComposesPieces()
    {
        var s = Save(0, 0);
        // Two chests, so one left after opening shows exactly one was used.
        s.chestsaves.Add(new ChestSave { id = 1, count = 2 });
        // 100 pieces of hero 604; after one compose the panel shows 20/80.
        s.heropiecesaves.Add(new HeroPieceSave { id = 604, count = 100 });
        using (var p = Start(s, "click MainMenu/btnList/BagBtn", "click BagPanel/scaler/chestBtn",
            "click BagPanel/scaler/itemList/EquipItem", "click BagDetailPanel/useBtn", "wait 1"))
        {
            Assert.Equal(1, Saved.chestsaves[0].count);
            // Coins start at 0, so at least 100 after opening means the chest paid out coins.
            Assert.True(Saved.account.coin >= 100);
            p.Do("click ShowReward/sureBtn", "click ShowChestPanel/sureBtn", "click BagPanel/scaler/heroPieceBtn",
                "click BagPanel/scaler/itemList/EquipItem", "click BagDetailPanel/useBtn", "wait 1");
            Assert.NotNull(Saved.GetHeroSave(604));
            Assert.Contains("\"20/80\"", p.Show());
            // Composing again for the now owned 604 is refused with a notice.
            p.Do("click ShowReward/sureBtn", "click BagPanel/scaler/itemList/EquipItem", "click BagDetailPanel/useBtn");
            Assert.Contains("已拥有", p.Show());
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void PubChecksMoneyAndCollectedHeroes()
    {
        var s = Save(0, 100);
        // Gives the player every Blue hero in the local data, so the coin draw has no blue hero
        // left to give.
        foreach (HeroInfo h in new LocalData().herolist)
        {
            if (h.quality == Quality.Blue && s.GetHeroSave(h.id) == null) s.herolist.Add(new HeroSave(h.id, 1, 1));
        }
        using (var p = Start(s, "click MainMenu/PubBtn", "click PubPanel/coinBtn"))
        {
            Assert.Contains("已集齐所有蓝将", p.Show());
            p.Do("click NoticePanel/notice/YesBtn", "click PubPanel/diamondBigBtn");
            // 100 diamonds do not cover the big draw, while the single draw spends all 100 and
            // opens ShowPubPanel.
            Assert.Contains("元宝不足", p.Show());
            p.Do("wait 3", "click PubPanel/diamondBtn", "wait 0.5");
            Assert.Equal(0, Saved.account.diamond);
            Assert.Contains("ShowPubPanel", p.Show());
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void TreasureDrawsAWeapon()
    {
        // A diamond draw with 100 diamonds leaves 0 diamonds and exactly one weapon, and the next
        // draw is refused.
        using (var p = Start(Save(0, 100), "click MainMenu/TreasureBtn", "click TreasurePanel/diamondBtn", "wait 0.5"))
        {
            Assert.Single(Saved.equiplist);
            Assert.Equal(0, Saved.account.diamond);
            p.Do("click ShowPubPanel/okBtn", "click TreasurePanel/diamondBtn");
            Assert.Contains("元宝不足", p.Show());
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void TrainingChecksHeroesLevelAndDiamonds()
    {
        var s = Save(0, 0);
        // 402 at level 100 is the only hero free for slot 1, since 108 is already training in slot
        // 2, so choosing it shows the max level notice.
        s.herolist[0].lv = 100;
        s.trainsaves.Add(new TrainSave { id = 1 });
        s.trainsaves.Add(new TrainSave { id = 2, heroid = 108, targetlv = 20, traintime = DateTime.Now.ToString() });
        using (var p = Start(s, "click MainMenu/btnList/TrainBtn", "click TrainPanel/1/n14", "click ChooseHeroPanel/herolist/herochoose"))
        {
            Assert.Contains("武将已经满级", p.Show());
        }
        // The same SaveData is changed and started as a fresh game: 402 now trains in slot 1 and
        // slot 3 is empty, so no free hero is left for slot 3.
        s.herolist[0].lv = 1;
        s.trainsaves[0].heroid = 402;
        s.trainsaves[0].targetlv = 20;
        s.trainsaves[0].traintime = DateTime.Now.ToString();
        s.trainsaves.Add(new TrainSave { id = 3 });
        using (var p = Start(s, "click MainMenu/btnList/TrainBtn", "click TrainPanel/3/n14"))
        {
            Assert.Contains("没有其他武将可以训练", p.Show());
            // Speeding up slot 1 needs diamonds, of which Save(0, 0) gives none, so 402 stays at
            // level 1.
            p.Do("click NoticePanel/notice/NoBtn", "click TrainPanel/1/n14", "click TrainDetailPanel/QuickBtn");
            Assert.Contains("元宝不足", p.Show());
            Assert.Equal(1, Saved.GetHeroSave(402).lv);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void SpecialHeroUnlockLevelAndStep()
    {
        var s = Save(1000, 200);
        s.materialsaves.Add(new MaterialSave { id = 1, count = 5 });
        // The first click unlocks special hero 1 at level 1 and spends all 200 diamonds; the
        // second click raises it to level 2.
        using (var p = Start(s, "click MainMenu/btnList/SpecialHeroBtn", "click SpecialHeroPanel/special1"))
        {
            Assert.Equal(1, Saved.GetSpecialHeroSave(1).lv);
            Assert.Equal(0, Saved.account.diamond);
            p.Do("click SpecialHeroPanel/special1");
            Assert.Equal(2, Saved.GetSpecialHeroSave(1).lv);
            // With the level set to 10 in the live save, the next click is followed by the step
            // panel's button, and the step reaches 2.
            Saved.GetSpecialHeroSave(1).lv = 10;
            p.Do("click SpecialHeroPanel/special1", "click SpecialHeroStepPanel/stepBtn");
            Assert.Equal(2, Saved.GetSpecialHeroSave(1).step);
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }

    [Fact]
    public void EncyclopediaShowsAHero()
    {
        // Opening the first hero card in the encyclopedia shows its detail panel.
        using (var p = Start(Save(0, 0), "click MainMenu/btnList/DicBtn", "click DicPanel/dicContent/HeroList/HeroList/heroCard", "wait 0.5"))
        {
            Assert.Contains("DicDetailPanel", p.Show());
            Assert.Empty(UnityEngine.PlayerLoop.errors);
        }
    }
}
