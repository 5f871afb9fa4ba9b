using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The battle screen through the host (a level, the tutorial) and the battle engine's rules of damage, death, progress and stars.</summary>
[Collection("Engine")]
public class BattleTests
{
    static string Save(int lv)
    {
        SaveData s = new SaveData();
        s.account.guide[0] = 5;
        s.herolist.Add(new HeroSave(402, lv, 1));
        return LitJson.JsonMapper.ToJson(s);
    }

    /// <summary>Level 1 from the main menu: its detail, the preview, then the fight.</summary>
    static void Fight(Play p)
    {
        p.Do("click MainMenu/BattleBtn", "wait 1", "click ChooseLevelPanel/maplist/map1/levels/level1", "wait 1",
            "click LevelDetailPanel/scaler/details/BattleBtn", "wait 1", "click BattlePreviewPanel/FightBtn", "wait 1.5");
    }

    /// <summary>Waits until the first skill button shows its skill ready.</summary>
    static void WaitSkill(Play p)
    {
        for (int i = 0; i < 100 && p.game.Find("BattlePanel/skill/s1").asCom.GetController("c1").selectedIndex != 0; i++) p.Do("wait 0.1");
    }

    [Fact]
    public void LevelBattleThroughTheScreenSkillsPauseGiveUpAndWinWithStars()
    {
        SaveData s = new SaveData();
        s.account.guide = new int[] { 6, 2, 3, 1, 1, 1, 1, 1, 1, 1 };
        s.account.nickname = "曹孟德";
        s.herolist.Add(new HeroSave(402, 3, 1));
        using (Play p = new Play(LitJson.JsonMapper.ToJson(s)))
        {
            p.Login();
            BattleManager bm = BattleManager.GetInstance();
            int coin = GameManager.savedata.account.coin;
            Fight(p);
            Assert.Contains("貂蝉", p.game.Find("BattlePanel/skill/s1/heroName").text);
            // The skill by key: the remote's focus starts on the first skill button.
            WaitSkill(p);
            Hero h = bm.GetHeroByID(402);
            Assert.Equal(BattleAttribute.MaxSp, h.attribute.sp);
            p.Do("key Return");
            Assert.Equal(0, h.attribute.sp);
            Assert.NotNull(p.game.Find("BattlePanel/useskill"));
            // Pause stops the clock until Continue.
            p.Do("wait 0.5", "click BattlePanel/CloseBtn");
            float t = bm.battletime;
            p.Do("wait 2");
            Assert.NotNull(p.game.Find("PausePanel/ContinueBtn"));
            Assert.Equal(t, bm.battletime);
            p.Do("click PausePanel/ContinueBtn", "wait 1");
            Assert.Null(p.game.Find("PausePanel"));
            Assert.True(bm.battletime > t);
            // The win screen: its stars, the rewards, then the damage of each hero.
            p.Do("wait 15");
            Assert.Equal(BattleProgress.WIN, bm.battleprogress);
            Assert.InRange(bm.star, 1, 3);
            Assert.Equal(bm.star, p.game.Find("BattleWinPanel").asCom.GetController("star").selectedIndex);
            Assert.Contains("x50", p.Show());
            Assert.Equal(coin + 50, SaveData.Load().account.coin);
            Assert.Equal(bm.star, GameManager.savedata.GetLevelSave(1).star);
            p.Do("click BattleWinPanel/DetailBtn", "wait 0.5");
            Assert.Contains("貂蝉", p.game.Find("BattleDetailPanel/self/d1/title").text);
            Assert.Contains("]" + h.attribute.dps + "[", p.game.Find("BattleDetailPanel/self/d1/damage").text);
            p.Do("key Escape", "click BattleWinPanel/NextBtn", "wait 2");
            Assert.Null(p.game.Find("BattlePanel"));
            Assert.NotNull(p.game.Find("ChooseLevelPanel/maplist/map1/levels/level2"));
            // The skill by click, then giving up from the pause screen (the back key) leaves for the menu.
            p.Do("click ChooseLevelPanel/CloseBtn", "wait 1");
            Fight(p);
            WaitSkill(p);
            p.Do("click BattlePanel/skill/s1");
            Assert.Equal(0, bm.GetHeroByID(402).attribute.sp);
            p.Do("wait 0.5", "key Escape");
            Assert.NotNull(p.game.Find("PausePanel/BackBtn"));
            p.Do("click PausePanel/BackBtn", "wait 2");
            Assert.Null(p.game.Find("BattlePanel"));
            Assert.NotNull(p.game.Find("MainMenu/BattleBtn"));
            Assert.Equal(1, GameManager.savedata.GetLevelSave(1).challengeTimes);
            Assert.Empty(PlayerLoop.errors);
        }
    }

    [Fact]
    public void TutorialBattleAfterTheStoryWaitsForTheSkillGuideThenLeadsToTheNextGuide()
    {
        using (Play p = new Play())
        {
            p.Login();
            for (int i = 0; i < 10 && p.game.Find("BattlePanel") == null; i++) p.Do("key Return", "wait 8");
            BattleManager bm = BattleManager.GetInstance();
            Assert.Equal(BattleType.GUIDE, bm.battletype);
            for (int i = 0; i < 100 && p.game.Find("guide01/page1") == null; i++) p.Do("wait 0.1");
            // The battle stands still on the ready skill until the player uses it.
            float t = bm.battletime;
            p.Do("wait 3");
            Assert.Equal(t, bm.battletime);
            Assert.Contains("释放技能", p.game.Find("guide01/page1/title").text);
            p.Do("key Return", "wait 8");
            Assert.Equal(BattleProgress.WIN, bm.battleprogress);
            Assert.Equal(3, p.game.Find("BattleWinPanel").asCom.GetController("star").selectedIndex);
            Assert.NotNull(p.game.Find("guide01/page2/ContinueBtn"));
            p.Do("key Return", "wait 3");
            Assert.Null(p.game.Find("BattlePanel"));
            Assert.NotNull(p.game.Find("guide02"));
            Assert.Equal(2, SaveData.Load().account.guide[0]);
            Assert.Empty(PlayerLoop.errors);
        }
    }

    [Fact]
    public void HoldingBackSkipsTheTutorialBattleToItsWinAndTheNextGuide()
    {
        using (Play p = new Play())
        {
            p.Login();
            for (int i = 0; i < 10 && p.game.Find("BattlePanel") == null; i++) p.Do("key Return", "wait 8");
            for (int i = 0; i < 60; i++) { Input.Press(KeyCode.Escape); PlayerLoop.Step(Host.Game.Frame); }
            p.Do("wait 8");
            Assert.Equal(BattleProgress.WIN, BattleManager.GetInstance().battleprogress);
            Assert.NotNull(p.game.Find("guide01/page2/ContinueBtn"));
            p.Do("key Return", "wait 3");
            Assert.NotNull(p.game.Find("guide02"));
            Assert.Equal(2, GameManager.savedata.account.guide[0]);
            Assert.Empty(PlayerLoop.errors);
        }
    }

    [Fact]
    public void DamageDeathSkillsTimeAndStars()
    {
        using (Play p = new Play(Save(1)))
        {
            BattleManager bm = BattleManager.GetInstance();
            bm.StartBattle(GameManager.localdata.GetLevelInfo(1));
            Hero self = bm.GetHeroByID(402);
            Hero enemy = bm.herolist.Find(h => h.teamtype == TeamType.ENEMY);
            Assert.False(self.UseSkill());
            p.Do("wait 1.5");
            // Damage is attack less half the defence, at least 1; the attacker's hero counts it.
            int hp = enemy.attribute.hp;
            self.Attack(enemy);
            int d = Mathf.Max(1, self.attribute.att - enemy.attribute.def / 2);
            Assert.Equal(hp - d, enemy.attribute.hp);
            Assert.Equal(d, self.attribute.dps);
            Assert.Equal(10, self.attribute.sp);
            // A full hero's skill hits every enemy and spends the points; a death counts as a defeat.
            self.attribute.sp = BattleAttribute.MaxSp;
            enemy.attribute.hp = 1;
            Assert.True(self.UseSkill());
            Assert.Equal(0, self.attribute.sp);
            Assert.True(enemy.IsDead());
            Assert.True(self.attribute.defeat >= 1);
            // Stars follow the share of the team's strength left.
            foreach (Role r in bm.selflist) r.attribute.hp = r.attribute.maxhp * 2 / 5;
            Assert.Equal(2, bm.GetStar());
            foreach (Role r in bm.selflist) r.attribute.hp = r.attribute.maxhp / 5;
            Assert.Equal(1, bm.GetStar());
            // A weak team loses, at the latest when the time is up.
            p.Do("wait 95");
            Assert.Equal(BattleProgress.LOSE, bm.battleprogress);
            Assert.Equal(0, bm.star);
        }
    }
}
