using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The battle engine: a campaign level fought to its result, and the rules of damage, death, progress and stars.</summary>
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

    [Fact]
    public void CampaignLevelIsFoughtToAWinWithStarsAndRewards()
    {
        using (Play p = new Play(Save(30)))
        {
            int coin = GameManager.savedata.account.coin;
            BattleManager bm = BattleManager.GetInstance();
            bm.StartBattle(GameManager.localdata.GetLevelInfo(1));
            Assert.Equal(BattleType.NORMAL, bm.battletype);
            Assert.Equal(BattleProgress.READY, bm.battleprogress);
            Assert.Equal(4, bm.selflist.Count);
            Assert.Equal(3, bm.enemylist.Count);
            p.Do("wait 1.5");
            Assert.Equal(BattleProgress.FIGHTING, bm.battleprogress);
            p.Do("wait 90");
            Assert.Equal(BattleProgress.WIN, bm.battleprogress);
            Assert.InRange(bm.star, 1, 3);
            Assert.Equal(coin + 50, GameManager.savedata.account.coin);
            Assert.Equal(coin + 50, SaveData.Load().account.coin);
            Assert.True(bm.GetDpsHeroList()[0].attribute.dps > 0);
            Assert.Equal(3, bm.herolist.FindAll(h => h.teamtype == TeamType.ENEMY && h.IsDead()).Count);
            bm.EndBattle();
            Assert.Empty(bm.herolist);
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
