/*
 * Runs one guide overlay: a full-screen panel with a continue button, a close button, a drag
 * marker holding a hand, and an optional title line that is typed out. Init wires the two buttons
 * to the public ContinueAct and CloseAct callbacks and registers them through UIManager on a
 * ControlUITVG added to the panel. Owners then play a dialogue step with AddTypingEffect or
 * highlight an area with DigHole. Both clear canDo and set it again only when the typing or mask
 * transition finishes, so Continue ignores presses made mid-animation.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuideCom : GPanelBase
{
    /// <summary>
    /// Called by Continue only while canDo is true; owners replace it for each step to decide what
    /// a press does.
    /// </summary>
    public Action ContinueAct;
    public Action CloseAct;
    private Typer typer;
    public ControlUITVG control;
    private GObject drag;
    /// <summary>
    /// Gate for ContinueAct: DigHole and AddTypingEffect clear it, and their completion callbacks
    /// set it again.
    /// </summary>
    public bool canDo = true;
    public bool overDispose = true;

    public override void Init(GComponent c)
    {
        base.Init(c);
        // Added to the panel's own GameObject, which is where Show looks it up to set or clear
        // UIControlG.NowShowGuideControlUITV.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject ContinueBtn = c.GetChild("ContinueBtn");
        ContinueBtn.onClick.Add(Continue);
        drag = gcom.GetChild("drag");
        // A typer exists only when the package has a title field; without one, AddTypingEffect
        // logs and returns after clearing canDo.
        if (gcom.GetChild("title") != null)
        {
            typer = transform.gameObject.AddComponent<Typer>();
            typer.SetComponent(gcom.GetChild("title").asTextField, ContinueBtn.asCom, true);
        }
        GObject closeBtn = c.GetChild("CloseBtn");
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        closeBtn.onClick.Add(delegate
        {
            CloseAct();
        });
        // The table holds only the continue button, and its count of 1 is passed for both size
        // arguments. The close button is set as backBtn instead.
        List<TVBtnG> btntable = new List<TVBtnG>();
        btntable.Add(UIManager.GetInstance().AddTvBtnG(ContinueBtn));

        c.visible = false;
        control.refreshButtonsTable(btntable, btntable.Count, btntable.Count);

        gcom.MakeFullScreen();
    }

    void Continue()
    {
        if (canDo)
        {
            ContinueAct();
        }
    }

    /// <summary>
    /// The hand is a child of drag, so the target's top-centre point is converted into drag's
    /// space; a 200-wide button gives the local point (100, 0).
    /// </summary>
    public void SetHandPos(GObject targetbtn)
    {
        var pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, 0), drag);
        drag.asCom.GetChild("hand").position = pos;
    }

    /// <summary>
    /// Inserts a full-screen mask from the Lib package just below drag, so the hand and label stay
    /// above it. The mask's graph is moved to pos and, unless square, redrawn as an ellipse. A
    /// width or height of 0 keeps the graph's own size on that axis, but ContinueBtn always takes
    /// _width and _height. mod picks drag's c1 state.
    /// </summary>
    public void DigHole(Vector2 pos, Action overact, float _width = 0, float _height = 0, int size = 3, int mod = 1, string buttonText = "", bool square = false)
    {
        drag.asCom.GetController("c1").selectedIndex = mod;
        drag.asCom.GetChild("title").text = buttonText;
        canDo = false;
        GComponent maskpreb = UIPackage.CreateObject("Lib", "mask").asCom;
        GObject stencilCom = maskpreb.GetChild("graph");
        maskpreb.fairyBatching = true;
        maskpreb.MakeFullScreen();
        gcom.AddChild(maskpreb);
        // Places the mask directly before drag in gcom's child order.
        gcom.SetChildIndexBefore(maskpreb, gcom.GetChildIndex(drag));
        maskpreb.name = "mask";
        if (_width > 0)
        {
            stencilCom.width = _width;
            stencilCom.asGraph.shape.width = _width;
        }
        if (_height > 0)
        {
            stencilCom.height = _height;
            stencilCom.asGraph.shape.height = _height;
        }
        if (!square)
            stencilCom.asGraph.shape.DrawEllipse(Color.white);

        maskpreb.visible = true;
        stencilCom.position = pos;
        stencilCom.visible = true;
        drag.position = pos;
        gcom.GetChild("ContinueBtn").position = pos;
        gcom.GetChild("ContinueBtn").width = _width;
        gcom.GetChild("ContinueBtn").height = _height;

        // size selects the transition by name, so 8 plays "t8". With -1 nothing plays, canDo and
        // drag are restored at once, and overact is not called.
        if (size != -1)
        {
            maskpreb.GetTransition("t" + size).Play(delegate
            {
                drag.visible = true;
                canDo = true;
                overact?.Invoke();
            });
        }
        else
        {
            canDo = true;
            drag.visible = true;
        }
    }

    /// <summary>
    /// Null info falls back to hero 402, speaker slot 1 and a built-in line. The prefab path is
    /// built from the id, so id 5 loads "sgry/hero05".
    /// </summary>
    public void AddTypingEffect(GuideTextInfo info, Action action = null)
    {
        int id = 402;
        int pos = 1;
        string text = "表没填";
        if (info != null)
        {
            pos = info.pos;
            id = info.heroID;
            text = info.guideText;
        }

        SetControllerState("c1", pos);
        gcom.GetChild("name").text = GameManager.localdata.GetHeroInfo(id).name;
        GameObject heroRes = GameObject.Instantiate(Resources.Load<GameObject>("sgry/hero0" + id));
        SkeletonAnimation hero = heroRes.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
        hero.state.SetAnimation(0, "idle", true);
        hero.dontusetimescale = true;
        GoWrapper wrapper = new GoWrapper(hero.gameObject);
        // Slot 1 places the skeleton in role2, mirrored by the x scale of -100; any other slot
        // places it in role1 unmirrored.
        if (pos == 1)
        {
            hero.transform.localScale = new Vector3(-100, 100, 100);
            gcom.GetChild("role2").asGraph.SetNativeObject(wrapper);
        }
        else
        {
            gcom.GetChild("role1").asGraph.SetNativeObject(wrapper);
            hero.transform.localScale = new Vector3(100, 100, 100);
        }
        GameObject.Destroy(heroRes);

        // Cleared before typing starts and set again in the typer's completion callback, which
        // then runs action.
        canDo = false;
        if (typer == null)
        {
            Debug.Log("没有typer");
            return;
        }
        typer.StartType(text, delegate
        {
            canDo = true;
            action?.Invoke();
        });
    }

    /// <summary>
    /// Showing publishes this panel's controller as the global guide controller. Hiding clears that
    /// reference only if it still points here, then disposes the panel.
    /// </summary>
    public override void Show(bool b)
    {
        base.Show(b);
        if (b)
        {
            gcom.visible = true;
            UIControlG.NowShowGuideControlUITV = transform.gameObject.GetComponent<ControlUITVG>();
        }
        else
        {
            if (UIControlG.NowShowGuideControlUITV == transform.gameObject.GetComponent<ControlUITVG>())
            {
                UIControlG.NowShowGuideControlUITV = null;
            }
            Dispose();

        }
    }
}
