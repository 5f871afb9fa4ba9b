/*
 * Drives the keyboard focus framework directly, without the game host. Each test clears the shared
 * static state and builds button panels laid out as a grid. It registers them with the UIControlG
 * singleton, presses keys, and checks which button holds focus, what was clicked and which control
 * is shown. The tests share static fields, so they rely on the serial collection and on Reset
 * running first.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FrameworkTests
{
    /// <summary>
    /// Sum of the k*10 values added by clicked buttons, where k is the button's 1-based position;
    /// static so the lambdas in Panel can add to it, and zeroed by Reset.
    /// </summary>
    static int clicks;

    /// <summary>A panel with n buttons named b1..bn, each counting its clicks into the static clicks by index*10.</summary>
    static (GComponent, ControlUITVG, List<TVBtnG>) Panel(int n, int columns)
    {
        var com = new GComponent();
        GRoot.inst.AddChild(com);
        // The control sits on the same game object that the tests later pass to addUI and closeUI.
        var control = com.displayObject.gameObject.AddComponent<ControlUITVG>();
        var list = new List<TVBtnG>();
        for (int i = 1; i <= n; i++)
        {
            var b = new GButton();
            b.name = "b" + i;
            com.AddChild(b);
            // Copy of i for the lambda; with i itself captured, every click would add (n+1)*10,
            // the value i has after the loop.
            int k = i;
            b.onClick.Add(() => clicks += k * 10);
            // Each button carries a TVBtnG linked back to it through gobj, and the list of these
            // is what the table is built from.
            var t = b.displayObject.gameObject.AddComponent<TVBtnG>();
            t.gobj = b;
            list.Add(t);
        }
        // Lays the list out row by row in the given column count: Panel(6, 3) gives rows b1 b2 b3
        // and b4 b5 b6.
        control.refreshButtonsTable(list, list.Count, columns);
        return (com, control, list);
    }

    static void Key(KeyCode k)
    {
        // Presses the key, then runs two frames of 1/30 s each before the caller asserts.
        Input.Press(k);
        PlayerLoop.Step(1 / 30f);
        PlayerLoop.Step(1 / 30f);
    }

    static void Reset()
    {
        // Undoes what an earlier test left in the framework's statics: the frame loop, the control
        // stack, the shown control and both switches.
        PlayerLoop.Reset();
        UIControlG.controlList.Clear();
        UIControlG.NowShowControlUITV = null;
        UIControlG.IsOnGuideControl = false;
        UIControlG.CanResponseKeyControlUITV = true;
        clicks = 0;
    }

    [Fact]
    public void ArrowsMoveOverTheGridSkippingAndFollowingLinks()
    {
        Reset();
        var (com, control, b) = Panel(6, 3);
        // Registering the panel makes its control the shown one, with focus on the first button.
        UIControlG.GetInstance().addUI(com.displayObject.gameObject);
        Assert.Same(b[0], control.nowBtn);
        Key(KeyCode.RightArrow);
        Assert.Same(b[1], control.nowBtn);
        Key(KeyCode.DownArrow);
        Assert.Same(b[4], control.nowBtn);
        // btnIndex counts from 1, so b5 at list index 4 has index 5.
        Assert.Equal(5, b[4].btnIndex);
        // hidden and unchoosable buttons are passed over
        b[3].gobj.visible = false;
        // b4 is hidden and b5 has nothing else to its left, so focus stays on b5.
        Key(KeyCode.LeftArrow);
        Assert.Same(b[4], control.nowBtn);
        b[2].canchoose = false;
        // Up from b5 reaches b2; Right from b2 would land on b3, which cannot be chosen, so focus
        // stays on b2.
        Key(KeyCode.UpArrow);
        Key(KeyCode.RightArrow);
        Assert.Same(b[1], control.nowBtn);
        // Appoint links: n is the n-th button, 0 blocks the move
        b[1].AppointDownBtn = 6;
        // The link sends b2 down to b6, although the grid alone would go to b5.
        Key(KeyCode.DownArrow);
        Assert.Same(b[5], control.nowBtn);
        b[5].AppointUpBtn = 0;
        Key(KeyCode.UpArrow);
        Assert.Same(b[5], control.nowBtn);
        // a direction action replaces the key's move
        int ups = 0;
        control.upAction = () => ups++;
        Key(KeyCode.UpArrow);
        Assert.Equal(1, ups);
        Assert.Same(b[5], control.nowBtn);
        // past the table's edge the focus goes to the side control; closing the panel drops both
        var (sideCom, side, sb) = Panel(1, 1);
        // The side panel is never passed to addUI; it is reached only through rightControl, with
        // fromUI naming the control it came from.
        side.fromUI = control;
        control.rightControl = side;
        // b6 is in the last column, so Right leaves the table.
        Key(KeyCode.RightArrow);
        Assert.Same(side, UIControlG.NowShowControlUITV);
        // Closing the main panel empties the stack even though the side control holds focus.
        UIControlG.GetInstance().closeUI(com.displayObject.gameObject);
        Assert.Empty(UIControlG.controlList);
    }

    [Fact]
    public void OkClicksTheFocusAndBackRunsBackActionOrBackBtn()
    {
        Reset();
        var (com, control, b) = Panel(2, 2);
        UIControlG.GetInstance().addUI(com.displayObject.gameObject);
        int chosen = 0;
        b[1].tvonchoose = () => chosen++;
        // Right moves to b2, so Return clicks it: clicks becomes 20 and its tvonchoose runs once.
        Key(KeyCode.RightArrow);
        Key(KeyCode.Return);
        Assert.Equal(20, clicks);
        Assert.Equal(1, chosen);
        // With a backBtn and no backAction, Escape clicks b1: 20 + 10 = 30.
        control.backBtn = b[0];
        Key(KeyCode.Escape);
        Assert.Equal(30, clicks);
        int backs = 0;
        // A backAction takes the Escape instead of backBtn, so clicks stays at 30.
        control.backAction = () => backs++;
        Key(KeyCode.Escape);
        Assert.Equal(1, backs);
        Assert.Equal(30, clicks);
        // no keys while they are turned off
        UIControlG.CanResponseKeyControlUITV = false;
        Key(KeyCode.Return);
        UIControlG.CanResponseKeyControlUITV = true;
        Assert.Equal(30, clicks);
    }

    [Fact]
    public void ClosingAPanelGivesTheFocusBackToThePanelBelow()
    {
        Reset();
        var (top, topControl, tb) = Panel(2, 2);
        var (low, lowControl, lb) = Panel(2, 2);
        int back = 0;
        lowControl.onPanelBack = () => back++;
        // low is registered first, so top ends up above it and is the shown control.
        UIControlG.GetInstance().addUI(low.displayObject.gameObject);
        UIControlG.GetInstance().addUI(top.displayObject.gameObject);
        Assert.Same(topControl, UIControlG.NowShowControlUITV);
        // only the top control takes the key
        Key(KeyCode.Return);
        // Each panel's first button adds 10, so a total of 10 shows that a single control handled
        // the Return.
        Assert.Equal(10, clicks);
        // back closes the top panel; the same press does not reach the panel below
        int lowBacks = 0;
        lowControl.backAction = () => lowBacks++;
        topControl.backAction = () => UIControlG.GetInstance().closeUI(top.displayObject.gameObject);
        Key(KeyCode.Escape);
        Assert.Equal(0, lowBacks);
        Assert.Same(lowControl, UIControlG.NowShowControlUITV);
        Assert.Equal(1, back);
        // The lower control records the control the focus came back from.
        Assert.Same(topControl, lowControl.WhereToMeControlUITVG);
        Key(KeyCode.RightArrow);
        Key(KeyCode.Return);
        // Right then Return clicks low's b2: 10 + 20 = 30.
        Assert.Equal(30, clicks);
    }
}
