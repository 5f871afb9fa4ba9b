/// <summary>
/// A hero on the field: a Role with the hero's info, which gains skill points by hitting (10) and
/// being hit (5) and, when full, may use its skill.
/// </summary>
public class Hero : Role
{
    public HeroInfo info;
    public SkillInfo skill;
    public string skill2anim = "skill2";

    public override bool IsHero() { return true; }

    public override void Attack(Role r)
    {
        base.Attack(r);
        AddSp(10);
    }

    public override void TakeDamage(int damage, Role from)
    {
        if (!IsDead()) AddSp(5);
        base.TakeDamage(damage, from);
    }

    private void AddSp(int n)
    {
        bool full = attribute.sp >= BattleAttribute.MaxSp;
        attribute.sp = UnityEngine.Mathf.Min(BattleAttribute.MaxSp, attribute.sp + n);
        if (!full && attribute.sp >= BattleAttribute.MaxSp) BattleManager.GetInstance().SkillReady(this);
    }

    /// <summary>
    /// With full skill points, alive, while fighting: spends them and hits every living enemy for
    /// twice the hero's attack less the target's skill resistance (at least 1). False if it can't.
    /// </summary>
    public bool UseSkill()
    {
        BattleManager bm = BattleManager.GetInstance();
        if (bm.battleprogress != BattleProgress.FIGHTING || IsDead() || attribute.sp < BattleAttribute.MaxSp) return false;
        attribute.sp = 0;
        Play(skill2anim, false);
        bm.SkillUsed(this);
        foreach (Role r in bm.GetTeam(teamtype == TeamType.SELF ? TeamType.ENEMY : TeamType.SELF).ToArray())
        {
            if (!r.IsDead()) r.TakeDamage(UnityEngine.Mathf.Max(1, attribute.att * 2 - r.attribute.def2), this);
        }
        return true;
    }
}
