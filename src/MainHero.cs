/*
 * Drives one Spine hero figure on a FairyGUI graph. Either Init overload builds the skeleton,
 * wraps it into the graph and hooks Update to a MonoComponent on the skeleton so it runs every
 * frame. Each frame Update keeps any speech bubble pinned to the hero's hp anchor, fires
 * AutoActions whose x threshold the graph has passed, and steps the graph toward targetpos while
 * playing the run animation. Talk creates the bubble that Update then follows, and Dispose frees
 * the bubble and the graph.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 选择主角界面放置的英雄
/// </summary>
public class MainHero
{
    public int roleid;
    int actionid;
    MainHeroType type;
    public GGraph gcom;
    GComponent talkCom;
    Vector3 targetpos;
    SkeletonAnimation skeleton;
    float timecountingTalk;
    float speed = 1;
    /// <summary>
    /// Each entry fires once, when the graph's x first exceeds its greaterX, and is then removed.
    /// </summary>
    public List<AutoAction> actionlist = new List<AutoAction>();

    public void Init(int id, GGraph graph)
    {
        roleid = id;

        gcom = graph;
        // Loads prefab sgry/hero0 plus id, e.g. id 3 gives sgry/hero03; the hp child is moved
        // under the skeleton so it stays with it after the root is destroyed and can anchor speech
        // bubbles.
        GameObject obj = GameObject.Instantiate(Resources.Load("sgry/hero0" + id)) as GameObject;
        skeleton = obj.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
        obj.transform.FindChild("hp").parent = skeleton.transform;
        skeleton.transform.localScale = new Vector3(-70, 70, 70);
        MonoComponent mono = skeleton.gameObject.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;

        skeleton.state.SetAnimation(0, "idle", true);
        GoWrapper goc = new GoWrapper(skeleton.gameObject);
        if (graph.displayObject != null)
        {
            graph.displayObject.Dispose();
        }
        graph.SetNativeObject(goc);
        // The wrapper now holds the skeleton, so the leftover instantiated root is destroyed.
        GameObject.Destroy(obj);
        // Target equals the current position, so MoveToTarget finds a distance below 1 and the
        // hero stays in place.
        targetpos = graph.position;

        timecountingTalk = UnityEngine.Random.Range(10f, 15f);

        type = MainHeroType.STAND;
    }

    public void Init(GameObject obj, Vector3 scale, Vector3 pos, int targetx, int orderindex, MainHeroType mht, int ai)
    {
        actionid = ai;
        GGraph graph = new GGraph();
        graph.SetSize(60, 100);
        graph.SetPivot(0.5f, 1);
        MainMenu.GetInstance().gcom.AddChild(graph);
        MainMenu.GetInstance().gcom.SetChildIndexBefore(graph, orderindex);
        gcom = graph;
        // With size 60x100 and pivot at bottom centre, pos (100, 400) places the graph at (130,
        // 300).
        gcom.SetPosition(pos.x + graph.size.x * 0.5f, pos.y - graph.size.y * 1, pos.z);
        obj = GameObject.Instantiate(obj);
        skeleton = obj.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
        obj.transform.FindChild("hp").parent = skeleton.transform;
        skeleton.transform.localScale = scale;
        MonoComponent mono = skeleton.gameObject.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;
        GoWrapper goc = new GoWrapper(skeleton.gameObject);
        if (graph.displayObject != null)
        {
            graph.displayObject.Dispose();
        }
        graph.SetNativeObject(goc);
        GameObject.Destroy(obj);
        // Only x comes from the argument; y stays at the graph's own y, so runners move
        // horizontally.
        targetpos = new Vector3(targetx, graph.y);
        type = mht;
        switch (type)
        {
            case MainHeroType.RUNHERO:
                AutoAction oneact = new AutoAction();
                oneact.greaterX = 200;
                oneact.action = () =>
                {
                    Talk("我们的口号是什么?", 4);
                };
                actionlist.Add(oneact);
                break;
            case MainHeroType.RUNSOLDIER:
                AutoAction soldieract = new AutoAction();
                soldieract.greaterX = 500;
                string content = string.Empty;
                // actionid 1 to 4 picks one of four one-character lines; any other id leaves
                // content empty.
                switch (actionid)
                {
                    case 1:
                        content = "主！";
                        break;
                    case 2:
                        content = "公！";
                        break;
                    case 3:
                        content = "万！";
                        break;
                    case 4:
                        content = "岁！";
                        break;
                }
                soldieract.action = () =>
                {
                    Talk(content, 0.5f);
                };
                actionlist.Add(soldieract);
                break;
            case MainHeroType.RUNSPECIAL:
                // Slows movement to 30 units per second instead of 100.
                speed = 0.3f;
                break;
        }
    }

    void Update()
    {
        if (talkCom != null && talkCom.displayObject.gameObject)
        {
            talkCom.position = UIControlG.GetInstance().UIToUIPoint(skeleton.transform.FindChild("hp").position, MainMenu.GetInstance().gcom);
        }
        // Iterates backwards so RemoveAt does not skip the next entry.
        for (int i = actionlist.Count - 1; i >= 0; i--)
        {
            if (gcom.position.x > actionlist[i].greaterX)
            {
                actionlist[i].action();
                actionlist.RemoveAt(i);
            }
        }
        switch (type)
        {
            case MainHeroType.STAND:
                break;
            case MainHeroType.RUNHERO:
                break;
            case MainHeroType.RUNSOLDIER:
                break;
        }
        MoveToTarget();
    }

    public void Talk(string s, float sec)
    {
        string tn = "talk01";
        if (type != MainHeroType.RUNHERO)
        {
            tn = "talk02";
        }
        GObject ob = UIPackage.CreateObject("Lib", tn);
        MainMenu.GetInstance().gcom.AddChild(ob);
        ob.text = s;
        // WaitDispose disposes the bubble after sec seconds; talkCom keeps the reference so Update
        // can reposition it.
        ob.displayObject.gameObject.AddComponent<WaitDispose>().StartDispose(ob, sec);
        talkCom = ob.asCom;
        talkCom.position = UIControlG.GetInstance().UIToUIPoint(skeleton.transform.FindChild("hp").position, MainMenu.GetInstance().gcom);
    }

    bool MoveToTarget()
    {
        if (Vector2.Distance(gcom.position, targetpos) < 1)
        {
            return true;
        }
        else
        {
            Vector3 p = (targetpos - gcom.position).normalized;
            if (p.x > 0)
            {
                skeleton.skeleton.flipX = false;
            }
            else
            {
                skeleton.skeleton.flipX = true;
            }
            // Step is 100 times speed units per second along the unit direction, e.g. 1.6 units at
            // speed 1 and a 0.016 s frame.
            gcom.position = gcom.position + p * 100 * speed * Time.deltaTime;
            // Passing false for restart means calling this every frame keeps the run loop going
            // instead of restarting it.
            SetAniamtion("run", false, true);
            return false;
        }
    }

    public void SetAniamtion(string n, bool r, bool l)
    {
        // Restarts only when a different animation is asked for or r forces it; l sets looping.
        if (skeleton.state.GetCurrent(0).animation.name != n || r)
        {
            skeleton.state.SetAnimation(0, n, l);
        }
    }

    public void AddAniamtion(string n, float time)
    {
        skeleton.state.AddAnimation(0, n, true, time);
    }
    public void Dispose()
    {
        if (talkCom != null)
        {
            talkCom.Dispose();
        }
        gcom.Dispose();
    }
}
public class AutoAction
{
    public float greaterX;
    public float lowerX;
    public Action action;
}
