using UnityEngine;

/// <summary>A role's battle stats: hp, skill points (heroes), and the damage dealt and kills of a hero and its soldiers.</summary>
public class BattleAttribute
{
    public const int MaxSp = 100;
    public int lv, star, maxhp, hp, att, def, def2, sp, dps, defeat;

    public float GetHpPercent() { return maxhp > 0 ? hp * 100f / maxhp : 0; }
    public float GetSpPercent() { return sp * 100f / MaxSp; }
}

/// <summary>
/// One fighter on the field, a soldier (Hero adds the leader's skill). Each fixed step it walks to the
/// nearest living enemy and, in range, hits it once a second for its attack less half the target's
/// defence (at least 1); at 0 hp it dies.
/// </summary>
public class Role : MonoBehaviour
{
    public const float Speed = 120f, Range = 80f, AttackCd = 1f;

    public TeamType teamtype;
    public BattleAttribute attribute = new BattleAttribute();
    public SkeletonAnimation skeleton;
    // The hero a soldier follows; a hero is its own leader. Its damage and kills count for the leader.
    public Hero leader;
    public Role target;
    private float cd;
    private string anim;

    public virtual bool IsHero() { return false; }

    public bool IsDead() { return attribute.hp <= 0; }

    public void Init(TeamType type, Hero lead, int maxhp, int att, int def, int def2)
    {
        teamtype = type;
        leader = lead;
        attribute.maxhp = attribute.hp = maxhp;
        attribute.att = att;
        attribute.def = def;
        attribute.def2 = def2;
        Transform t = transform.FindChild("skeleton");
        if (t != null) skeleton = t.GetComponent<SkeletonAnimation>();
        Play("idle", true);
    }

    public void Step(float dt)
    {
        if (IsDead()) return;
        if (target == null || target.IsDead()) target = BattleManager.GetInstance().GetNearestEnemy(this);
        if (target == null)
        {
            Play("idle", true);
            return;
        }
        Vector3 d = target.transform.position - transform.position;
        cd -= dt;
        if (d.magnitude > Range)
        {
            transform.position += d.normalized * Mathf.Min(Speed * dt, d.magnitude - Range);
            Play("run", true);
        }
        else if (cd <= 0)
        {
            cd = AttackCd;
            Attack(target);
        }
    }

    public virtual void Attack(Role r)
    {
        Play("attack", false);
        r.TakeDamage(Mathf.Max(1, attribute.att - r.attribute.def / 2), this);
    }

    /// <summary>Takes damage from a role; the hp lost counts as the attacker's leader's damage, a kill as its defeat.</summary>
    public virtual void TakeDamage(int damage, Role from)
    {
        if (IsDead()) return;
        damage = Mathf.Min(damage, attribute.hp);
        attribute.hp -= damage;
        if (from.leader != null) from.leader.attribute.dps += damage;
        if (IsDead())
        {
            if (from.leader != null) from.leader.attribute.defeat++;
            Play("dead", false);
        }
        BattleManager.GetInstance().Damaged(this, damage, from);
    }

    public void Play(string name, bool loop)
    {
        if (skeleton == null || (anim == name && loop)) return;
        anim = name;
        skeleton.state.SetAnimation(0, name, loop);
    }
}
