/*
 * Provides the step engine shared by the tutorial classes. Init wraps the guide component's
 * children in GuideCom objects and queues them, and each step takes one of them through ShowNext.
 * ContinueBtn then disposes the current wrapper or keeps it, moves pageindex on and calls
 * UpdateGuide, which subclasses override to start the next step coroutine. canDo gates both
 * ContinueBtn and CloseBtn. Subclasses set guideIndex before Init and call StartAt to begin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using FairyGUI;
using System;

public class GuideBase : GPanelBase {

    /// <summary>
    /// Wrapper shown by the latest ShowNext; ContinueBtn disposes it or keeps it.
    /// </summary>
    public GuideCom current;
    public int pageindex = 0;
    /// <summary>
    /// Added to the guide component's game object in Init; every step coroutine runs on it.
    /// </summary>
    public MonoComponent mono;
    protected int guideIndex;
    public List<GuideTextInfo> guideTextList;

    /// <summary>
    /// ContinueBtn and CloseBtn do nothing while this is false.
    /// </summary>
    public bool canDo = true;

    /// <summary>
    /// One wrapper per child component from pageindex on, each ShowNext taking one.
    /// </summary>
    public Queue<GuideCom> guideQue = new Queue<GuideCom>();
    public bool guideOver = true;

    /// <summary>
    /// Cleared by the first step a subclass starts; no shown code sets it back.
    /// </summary>
    public bool firstOpen = true;

    public List<IEnumerator> myGuide = new List<IEnumerator>();


    /// <summary>
    /// Wrappers with overDispose false, kept visible until disposeBeforGuideCom runs.
    /// </summary>
    public List<GuideCom> noDisposeComs = new List<GuideCom>();
    public override void Init(GComponent c)
    {
        base.Init(c);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        mono.OnFixedUpdate = FixedUpdate;
        
        guideQue.Clear();

        // A saved step larger than pageindex wins, so progress from an earlier session is
        // restored.
        if (GameManager.savedata.account.guidestep[this.guideIndex] > pageindex)
        {
            pageindex = GameManager.savedata.account.guidestep[this.guideIndex];
        }
        var child = c.GetChildren();

        for (int i = 0; i < child.Length; i++)
        {
            // Children before pageindex are hidden and not queued, so the queue's head matches the
            // step at pageindex, e.g. saved step 4 hides children 0 to 3.
            if (i < pageindex)
            {
                child[i].visible = false;
            }
            else
            {
                if (child[i].asCom != null)
                {
                    GuideCom g = new GuideCom();
                    g.Init(child[i].asCom);
                    g.ContinueAct = ContinueBtn;
                    g.CloseAct = CloseBtn;
                    guideQue.Enqueue(g);
                }
            }
        }

    }
    /// <summary>
    /// Marks the guide as running, takes guide control and starts the step at index without saving.
    /// </summary>
    public void StartAt(int index)
    {
        this.guideOver = false;
        this.pageindex = index;
        UIControlG.IsOnGuideControl = true;
        UpdateGuide(false);
    }



    public IEnumerator Wait(IEnumerator ie)
    {
        int i = 0;
        while (i < 8)
        {
            // Eight end-of-frame yields pass before ie is started on mono.
            yield return new WaitForEndOfFrame();
            i++;
        }
        mono.StartCoroutine(ie);
    }
    /// <summary>
    /// Waits ten end-of-frame yields and starts nothing.
    /// </summary>
    public IEnumerator Wait()
    {

        int i = 0;
        while (i < 10)
        {
            yield return new WaitForEndOfFrame();
            i++;
        }
    }


    public void CloseBtn()
    {
        if (canDo)
        {
            // Uses the platform exit flow when the SDK offers one; otherwise guide control is
            // released while a confirmation notice is shown, and both of its answers take it back.
            if (GSDKUnityLib.GSDK.Instance.hasPlatformExitGame())
            {
                GSDKUnityLib.GSDK.Instance.platformExitGame((exit) => {
                    if (exit)
                    {
                        GSDKUnityLib.GSDK.Instance.OnAppExiting();
                    }
                });
            }
            else
            {
                UIControlG.IsOnGuideControl = false;
                NoticePanel.GetInstance().Refresh("是否退出游戏？", true, () =>
                {
                    UIControlG.IsOnGuideControl = true;
                    GameManager.GetInstance().QuitGame();
                }, true, false, () =>
                {
                    UIControlG.IsOnGuideControl = true;
                });
            }
        }
    }
    public void disposeBeforGuideCom()
    {
        // Walks from the end, removing each wrapper before disposing it.
        for (int i = noDisposeComs.Count - 1; i >= 0; i--)
        {
            GuideCom g = noDisposeComs[i];
            noDisposeComs.RemoveAt(i);
            g.Dispose();
        }
    }
    public void ContinueBtn()
    {
        if (canDo)
        {
            // Kept wrappers stay visible for later steps.
            if (current.overDispose)
            {
                current.Dispose();
            }
            else
            {
                noDisposeComs.Add(current);
            }
            UIControlG.NowShowGuideControlUITV = null;
            if (gcom.GetChild("mask") != null)
            {
                gcom.GetChild("mask").visible = false;
            }
            // Progress is not saved here; UpdateGuide gets false.
            pageindex++;
            UpdateGuide(false);
        }

    }

    public virtual void UpdateGuide(bool save)
    {
        if (save)
        {
            // Every shown caller passes false, so saving happens only where steps call
            // SetGuideStep themselves.
            GameManager.savedata.SetGuideStep(guideIndex, pageindex);
        }
    }


    public void ShowNext(bool cd)
    {
        // canDo is set even when the queue is empty, in which case current keeps its previous
        // wrapper.
        canDo = cd;
        if (guideQue.Count == 0)
        {
            Debug.LogError("组件没了，引导还在继续？");
            return;
        }
        current = guideQue.Dequeue();
        current.Show(true);
    }
    private static Action<bool> vg;
    private static Action vh;
    private static Action vi;
    private void FixedUpdate()
    {
    }
}
