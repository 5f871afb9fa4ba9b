/*
 * One animated Spine figure inside TrainDetailPanel, either the hero or a soldier. Init places the
 * skeleton in a FairyGUI graph through a GoWrapper, sets its scale and speed, subscribes to Spine
 * events, and attaches a MonoComponent whose Update and FixedUpdate drive speech bubbles and
 * movement. Soldiers behave by type: sword and spear loop their attack, horses run between x 0 and
 * x 1136, and bow and magic units attack every 5 to 5.5 seconds from a coroutine. Spine attack
 * events spawn a flying weapon when the soldier data names one. Over sets isOver, which ends the
 * attack loop and horse movement and changes the speech lines.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using Spine.Unity;
using DG.Tweening;
using System.Collections.Generic;
using Spine;

public class TrainRole
{
    /// <summary>
    /// The last speech bubble created; while it exists, it is moved to follow the figure.
    /// </summary>
    private GComponent talkCom;
    /// <summary>
    /// Multiplies the run speed of 100 units per second in MoveToTarget.
    /// </summary>
    private float speed = 1;
    private Vector3 targetpos;
    private GGraph gcom;
    private SoldierInfo soldierinfo;
    private bool isHero;
    /// <summary>
    /// Seconds accumulated while no bubble is showing; CheckTalk acts once this passes 5.
    /// </summary>
    private float timecounting;
    private SkeletonAnimation skeleton;
    private bool isOver;
    public void Init(SkeletonAnimation sa, GGraph graph, bool h, SoldierInfo si)
    {
        skeleton = sa;
        soldierinfo = si;
        gcom = graph;
        isHero = h;
        if (isHero)
        {
            skeleton.transform.localScale = new Vector3(75, 75, 75);
            skeleton.state.SetAnimation(0, "victory", true);
            skeleton.state.TimeScale = 0.6f;
        }
        else
        {
            // The negative x scale mirrors soldiers relative to the hero.
            skeleton.transform.localScale = new Vector3(-120, 120, 120);
            skeleton.state.TimeScale = 0.6f;
        }
        skeleton.state.Event += HandleEvent;
        GoWrapper w = new GoWrapper(skeleton.gameObject);
        graph.SetNativeObject(w);
        MonoComponent mono = graph.displayObject.gameObject.AddComponent<MonoComponent>();
        // The update callbacks live on the graph's game object, so they run only while that object
        // exists.
        mono.OnUpdate = Update;
        mono.OnFixedUpdate = FixedUpdate;
        if (!isHero)
        {
            switch (si.type)
            {
                case SoldierType.SWORD:
                case SoldierType.SPEAR:
                    SetAniamtion("attack", true, true);
                    break;
                case SoldierType.HORSE:
                    // Horses play at double speed, and their first target is x 0 at their own
                    // height.
                    skeleton.timeScale = 2;
                    targetpos = new Vector3(0, graph.position.y, 0);
                    break;
                case SoldierType.BOW:
                case SoldierType.MAGIC:
                    // Bow and magic units are shifted 100 units right before their attack loop
                    // starts.
                    graph.position = graph.position + Vector3.right * 100;
                    mono.StartCoroutine(AttackLogic());
                    break;

            }
        }
    }
    /// <summary>
    /// Waits one physics step, then repeats: attack once, queue idle for when the attack ends, and
    /// wait 5 to 5.5 seconds. The loop ends at the first check after isOver is set.
    /// </summary>
    IEnumerator AttackLogic()
    {
        yield return new WaitForFixedUpdate();
        while (!isOver)
        {
            SetAniamtion("attack", true, false);
            // Idle is queued with a delay equal to the attack's length, so it follows the attack.
            AddAniamtion("idle", getAnimationLength("attack"));
            yield return new WaitForSeconds(Random.Range(5f, 5.5f));
        }
    }
    void Attack()
    {
        // A weapon value of "0" spawns nothing.
        if (soldierinfo.weapon != "0")
        {
            GGraph weapon = new GGraph();
            // The spawn point is 70 units to the side given by flipX (right when flipX is true)
            // and 35 units up.
            weapon.position = gcom.position + new Vector3(skeleton.skeleton.flipX ? 70 : -70, -35);
            weapon.SetPivot(0.5f, 1);
            TrainDetailPanel.GetInstance().gcom.AddChild(weapon);
            GameObject prefab = Resources.Load("sgry/weapon/" + soldierinfo.weapon) as GameObject;
            GameObject w = (GameObject)Object.Instantiate(prefab, skeleton.transform.position, prefab.transform.rotation);
            w.transform.localScale = new Vector3(100, 100, 100);
            Weapon weaponScript = w.GetComponent<Weapon>();

            TrainWeapon tw = w.AddComponent<TrainWeapon>();
            tw.type = weaponScript.type;
            tw.gobj = weapon;
            // TrainWeapon receives the new graph and a target 190 units left of the spawn point.
            tw.targetpos = weapon.position + Vector3.left * 190;
            // The Weapon component is removed once its type has been copied to TrainWeapon.
            Object.Destroy(weaponScript);
            GoWrapper wrapper = new GoWrapper(w);
            weapon.SetNativeObject(wrapper);
        }else
        {

        }
        
    }
    void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Each listed attack event name spawns a weapon, and the dead event does nothing.
        switch (e.Data.name)
        {
            case "attack":
            case "attack1":
            case "attack2":
            case "attack3":
            case "attack4":
            case "closeattack":
                Attack();
                break;
            case "dead":
                break;
        }
    }
    void Update()
    {
        // While a bubble exists, it follows the hp child. The counter advances only when there is
        // no bubble, so a new line needs more than 5 seconds without one.
        if (talkCom != null && talkCom.displayObject.gameObject)
        {
            talkCom.position = UIControlG.GetInstance().UIToUIPoint(skeleton.transform.FindChild("hp").position, TrainDetailPanel.GetInstance().gcom);
        }
        else
        {
            timecounting += Time.deltaTime;
        }
        CheckTalk();
    }
    void FixedUpdate()
    {
        if (isHero)
        {

        }
        else
        {
            switch (soldierinfo.type)
            {
                case SoldierType.SWORD:
                case SoldierType.SPEAR:

                    break;
                case SoldierType.HORSE:
                    // When a horse arrives within 3 units, its target flips: a target below x 500
                    // becomes x 1136, and any other becomes x 0.
                    if (!isOver && MoveToTarget())
                    {
                        if (targetpos.x < 500)
                        {
                            targetpos = new Vector3(1136, gcom.position.y);
                        }
                        else
                        {
                            targetpos = new Vector3(0, gcom.position.y, 0);
                        }
                    }
                    break;
                case SoldierType.BOW:

                    break;
                case SoldierType.MAGIC:

                    break;
            }
        }
    }
    public void CheckTalk()
    {
        if (isHero)
        {
            if (timecounting > 5)
            {
                // The hero speaks every time the counter passes 5, and Talk resets the counter.
                if (isOver)
                    Talk("弟兄们辛苦了！", 5);
                else
                    Talk("为了主公的荣耀！", 5);
            }
        }
        else
        {
            if (timecounting > 5)
            {
                // A soldier speaks with a 30 percent chance. Otherwise the counter is reset, so
                // the next try comes after another 5 seconds.
                if (Random.Range(0, 100) < 30)
                {
                    if (isOver)
                        Talk("好累啊", 3);
                    else
                    {
                        switch (soldierinfo.type)
                        {
                            case SoldierType.SWORD:
                                Talk("打起精神!", 3);
                                break;
                            case SoldierType.SPEAR:
                                Talk("打起精神!", 3);
                                break;
                            case SoldierType.HORSE:
                                Talk("驾！", 3);
                                break;
                            case SoldierType.BOW:
                                Talk("瞄准射击！", 3);
                                break;
                            case SoldierType.MAGIC:
                                Talk("集中精力！", 3);
                                break;
                        }
                    }
                }
                else
                {
                    timecounting = 0;
                }
            }
        }
    }
    public void Talk(string s, float sec)
    {
        // Resetting here makes the next line wait for the counter to pass 5 again.
        timecounting = 0;
        string resname = "talk01";
        if (!isHero)
        {
            resname = "talk02";
        }
        // The hero uses bubble style talk01 and soldiers use talk02. WaitDispose is given the sec
        // duration.
        GObject talkObj = UIPackage.CreateObject("Lib", resname);
        TrainDetailPanel.GetInstance().gcom.AddChild(talkObj);
        talkObj.text = s;
        WaitDispose wd= talkObj.displayObject.gameObject.AddComponent<WaitDispose>();
        wd.StartDispose(talkObj,sec);
        talkCom = talkObj.asCom;
        talkCom.position = UIControlG.GetInstance().UIToUIPoint(skeleton.transform.FindChild("hp").position, TrainDetailPanel.GetInstance().gcom);
    }
    public float getAnimationLength(string n)
    {
        Spine.Animation ani = skeleton.skeleton.data.FindAnimation(n);
        return ani.duration;
    }
    /// <summary>
    /// Restarts the animation when it differs from the current one or when r is true; l sets
    /// looping. Track 0 must already hold an animation, because its name is read first.
    /// </summary>
    public void SetAniamtion(string n, bool r, bool l)
    {
        if (skeleton.state.GetCurrent(0).animation.name != n || r)
        {
            skeleton.state.SetAnimation(0, n, l);
        }
    }
    public void AddAniamtion(string n, float time)
    {
        skeleton.state.AddAnimation(0, n, true, time);
    }
    bool MoveToTarget()
    {
        // Counts as arrived within 3 units. Otherwise the figure moves 100 * speed units per
        // second toward the target, flips to face that way, and keeps the run animation going
        // without restarting it.
        if (Vector2.Distance(gcom.position, targetpos) < 3)
        {
            return true;
        }
        else
        {
            Vector3 dir = (targetpos - gcom.position).normalized;
            if (dir.x > 0)
            {
                skeleton.skeleton.flipX = true;
            }
            else
            {
                skeleton.skeleton.flipX = false;
            }
            gcom.position = gcom.position + (dir * 100) * speed * Time.deltaTime;
            SetAniamtion("run", false, true);
            return false;
        }
    }
    /// <summary>
    /// The hero switches to a looping idle. A soldier plays dead, has the state advanced by 1
    /// second, and is then frozen with TimeScale 0.
    /// </summary>
    public void Over()
    {
        isOver = true;
        if (isHero)
        {
            SetAniamtion("idle", true, true);
        }
        else
        {
            SetAniamtion("dead", true, true);
            skeleton.state.Update(1);
            skeleton.state.TimeScale = 0;
        }

    }
}
