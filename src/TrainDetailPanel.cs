/*
 * Full-screen view of one training slot. Refresh(save) loads the hero's save, computes the
 * training length and end time, spawns a Spine hero figure and up to six soldier figures as
 * TrainRole objects, and shows the panel. A MonoComponent calls FixedUpdate every physics step to
 * advance the progress bar, countdown and speed-up price. Once the end time passes, FixedUpdate
 * moves controller c1 to page 1, which puts FinishBtn into the button table and makes the figures
 * play their ending animations. FinishBtn and QuickBtn both raise the hero's level through
 * savedata, close the slot, hide this panel and redraw the matching TrainPanel slot. Show(false)
 * calls Dispose, and Show rebuilds the component whenever gcom or transform is null.
 */
using UnityEngine;
using System;
using Spine.Unity;
using FairyGUI;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
public class TrainDetailPanel : GPanelBase
{
    /// <summary>
    /// Lazily created shared instance, also reached from TrainPosUI and TrainRole.
    /// </summary>
    private static TrainDetailPanel _instance;
    private MonoComponent mono;
    private TrainSave trainsave;
    /// <summary>
    /// Local time at which training ends: the save's start time plus trainneedtime minutes.
    /// </summary>
    private DateTime targettraintime;
    private HeroSave herosave;
    /// <summary>
    /// Total training length in minutes, from GetHeroUpdateTime.
    /// </summary>
    private float trainneedtime;
    private ControlUITVG control;
    /// <summary>
    /// Every figure spawned by Refresh, with the hero first, so ControllerChange can end them all.
    /// Only Dispose clears it.
    /// </summary>
    private List<TrainRole> trainrolelist = new List<TrainRole>();
    public GObject quickbtn;
    TrainRole heroAnim = new TrainRole();
    public static TrainDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TrainDetailPanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        // The button table built below starts with only QuickBtn. RefreshControl later replaces
        // entry 0 with FinishBtn.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        quickbtn = c.GetChild("QuickBtn");
        quickbtn.onClick.Add(QuickBtn);

        GObject finishbtn = c.GetChild("FinishBtn");
        finishbtn.onClick.Add(FinshBtn);

        List<TVBtnG> bs = new List<TVBtnG>();
        bs.Add(UIManager.GetInstance().AddTvBtnG(quickbtn));

        control.refreshButtonsTable(bs, bs.Count, bs.Count, 1, 0, 0);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        mono.OnFixedUpdate = FixedUpdate;
        // Whenever c1 moves to a page other than 0, ControllerChange stops every figure.
        gcom.GetController("c1").onChanged.Add(ControllerChange);
    }
    void FixedUpdate()
    {
        // A heroid of 0 means the slot holds no training, so nothing is updated.
        if (trainsave.heroid > 0)
        {
            TimeSpan ts = targettraintime - DateTime.Now;
            // Elapsed minutes are the total minus what remains, so GetHeroLvByTime gives the level
            // reached so far. For example, 120-minute training with 30 minutes left passes 90.
            int lv = GameManager.localdata.GetHeroLvByTime(herosave.lv, trainsave.targetlv, trainneedtime - (float)ts.TotalMinutes);
            if (ts.TotalSeconds <= 0)
            {
                // The finished state is applied only once. While the tutorial is not over, the bar
                // fills but c1 stays on page 0.
                if (GetControllerIndex("c1") != 1)
                {
                    GProgressBar bar = gcom.GetChild("timeSlider").asProgress;
                    bar.value = 100;
                    bar.GetChild("titleShow").text = string.Empty;
                    if (Guide03.GetInstance().guideOver)
                    {
                        SetControllerState("c1", 1);
                        RefreshControl(true);
                    }
                }

            }
            else
            {
                SetControllerState("c1", 0);
                // During the tutorial, a button already showing the free label keeps it. Otherwise
                // it shows the price for the levels still to be gained.
                if (Guide03.GetInstance().guideOver || !quickbtn.text.Equals("免费"))
                {
                    quickbtn.text = GameManager.localdata.GetTrainPrice(lv, trainsave.targetlv) + string.Empty;
                }
                GProgressBar bar = gcom.GetChild("timeSlider").asProgress;
                // Percent done is elapsed seconds over total seconds, times 100. For example, 60
                // minutes total with 900 s left gives (3600 - 900) / 3600 * 100 = 75.
                bar.value = (float)(trainneedtime * 60 - ts.TotalSeconds) / ((float)trainneedtime * 60) * 100;
                // Shows the remaining time as HH:MM:SS, zero-padding each part. Hours come from
                // TotalHours, so a span longer than a day shows, for example, 26:05:09.
                bar.GetChild("titleShow").text = "[color=#FFFFFF,#FFD500]" + ((int)ts.TotalHours < 10 ? "0" + (int)ts.TotalHours : string.Empty + (int)ts.TotalHours) + ":" + (ts.Minutes < 10 ? "0" + ts.Minutes : string.Empty + ts.Minutes) + ":" + (ts.Seconds < 10 ? "0" + ts.Seconds : string.Empty + ts.Seconds) + "[/color]";
            }
        }
    }
    /// <summary>
    /// Swaps entry 0 of the focus table (QuickBtn from Init) for FinishBtn, rebuilds the table and
    /// focuses the new button; it does nothing when over is false.
    /// </summary>
    void RefreshControl(bool over)
    {
        if (over)
        {
            GObject finishbtn = gcom.GetChild("FinishBtn");
            List<TVBtnG> bs = control.buttons;
            bs[0] = UIManager.GetInstance().AddTvBtnG(finishbtn);

            control.refreshButtonsTable(bs, bs.Count, bs.Count, 1, 0, 0);

            control.nowBtn.ChooseNow(true, false);
        }
    }
    /// <summary>
    /// The level is derived from elapsed time, as in FixedUpdate. Only if it exceeds the current
    /// level is the save raised and HeroUpPanel shown; otherwise a plain end notice appears. In
    /// both cases the slot is then closed.
    /// </summary>
    void FinshBtn()
    {
        if (trainsave.heroid != 0)
        {
            Show(false);
            TimeSpan ts = targettraintime - DateTime.Now;
            int lv = herosave.lv;

            lv = GameManager.localdata.GetHeroLvByTime(herosave.lv, trainsave.targetlv, trainneedtime - (float)ts.TotalMinutes);
            if (lv > herosave.lv)
            {
                int oldlv = herosave.lv;
                // The copy is taken before UpToLvHeroSave changes the save, so HeroUpPanel
                // receives both the old and new states.
                HeroSave oldherosave = new HeroSave(herosave);
                HeroSave heroSave = GameManager.savedata.UpToLvHeroSave(trainsave.heroid, lv);
                HeroUpPanel.GetInstance().Refresh(new HeroStageUpInfo(heroSave, oldherosave), null, true);
            }
            else
            {
                NoticePanel.GetInstance().Refresh("训练结束", false);
            }
            // The slot is closed after the level change, and then only that list slot is redrawn
            // through TrainPanel.Refresh(id).
            GameManager.savedata.SetTrainOver(trainsave.id);
            TrainPanel.GetInstance().Refresh(trainsave.id);
        }
    }
    void QuickBtn()
    {
        QuickBtnAction();
    }

    /// <summary>
    /// Ends training at once at the target level, charging the price of the levels still to be
    /// gained. The tutorial path (isGuide true) skips IsMoneyEnough entirely.
    /// </summary>
    public void QuickBtnAction(bool isGuide = false)
    {
        TimeSpan ts = targettraintime - DateTime.Now;
        int lv = GameManager.localdata.GetHeroLvByTime(herosave.lv, trainsave.targetlv, trainneedtime - (float)ts.TotalMinutes);
        int needdiamond = GameManager.localdata.GetTrainPrice(lv, trainsave.targetlv);
        if (isGuide || GameManager.GetInstance().IsMoneyEnough(2, needdiamond, true))
        {
            int oldlv = herosave.lv;
            HeroSave oldherosave = new HeroSave(herosave);
            // Unlike FinshBtn, the level goes straight to targetlv regardless of how much time
            // remains.
            HeroSave heroSave = GameManager.savedata.UpToLvHeroSave(trainsave.heroid, trainsave.targetlv);
            GameManager.savedata.SetTrainOver(trainsave.id);
            Show(false);
            HeroUpPanel.GetInstance().Refresh(new HeroStageUpInfo(heroSave, oldherosave), null, true);
            TrainPanel.GetInstance().Refresh(trainsave.id);
        }
    }

    /// <summary>
    /// Completes the given slot at its target level with no payment, no panel and no list redraw,
    /// and leaves trainsave and herosave pointing at that slot.
    /// </summary>
    public void CeshiQuickComplete(TrainSave save)
    {
        trainsave = save;
        herosave = GameManager.savedata.GetHeroSave(trainsave.heroid);
        int oldlv = herosave.lv;
        HeroSave heroSave = GameManager.savedata.UpToLvHeroSave(trainsave.heroid, trainsave.targetlv);
        GameManager.savedata.SetTrainOver(trainsave.id);
    }

    /// <summary>
    /// Page 0 leaves the figures running. Any other page calls Over on heroAnim and on each listed
    /// figure.
    /// </summary>
    public void ControllerChange()
    {
        if (gcom.GetController("c1").selectedIndex == 0)
        {
            
        }
        else
        {
            heroAnim.Over();
            for (int i = 0; i < trainrolelist.Count; i++)
            {
                trainrolelist[i].Over();
            }
        }
    }
    /// <summary>
    /// Must run before FixedUpdate, which reads trainsave, herosave and targettraintime.
    /// </summary>
    public void Refresh(TrainSave save)
    {
        this.trainsave = save;
        herosave = GameManager.savedata.GetHeroSave(trainsave.heroid);
        trainneedtime = GameManager.localdata.GetHeroUpdateTime(herosave.lv, trainsave.targetlv);
        // traintime is a string read by DateTime.Parse using the current culture's format rules.
        targettraintime = DateTime.Parse(trainsave.traintime).AddMinutes(trainneedtime);
        Show(true);

        HeroInfo heroinfo = GameManager.localdata.GetHeroInfo(save.heroid);
        // The prefab path is built from the hero id. The hp child is moved under the skeleton so
        // it stays with it after the prefab root is destroyed; TrainRole looks it up there to
        // place speech bubbles.
        GameObject prefab = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + trainsave.heroid)) as GameObject;
        SkeletonAnimation ani = prefab.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
        prefab.transform.FindChild("hp").parent = ani.transform;
        heroAnim = new TrainRole();
        SoldierInfo soldierinfo = GameManager.localdata.GetSoldierInfo(heroinfo.soldierid);  
        heroAnim.Init(ani, gcom.GetChild("icon").asGraph, true, soldierinfo);
        // The hero is entry 0, so trainrolelist.Count - 1 below counts the soldiers added so far.
        trainrolelist.Add(heroAnim);
        UnityEngine.Object.Destroy(prefab);

        int needsoldiernum = 0;
        // Each soldier type selects a c2 layout page, and every listed type needs six soldiers. A
        // type not listed leaves needsoldiernum at 0 and c2 unchanged, so every soldier slot is
        // hidden.
        switch (soldierinfo.type)
        {
            case SoldierType.SWORD:
            case SoldierType.SPEAR:
                SetControllerState("c2", 0);
                needsoldiernum = 6;
                break;
            case SoldierType.HORSE:
                SetControllerState("c2", 1);
                needsoldiernum = 6;
                break;
            case SoldierType.BOW:
                SetControllerState("c2", 2);
                needsoldiernum = 6;
                break;
            case SoldierType.MAGIC:
                needsoldiernum = 6;
                SetControllerState("c2", 3);
                break;
        }
        GGroup soldiergroup = gcom.GetChild("soldier").asGroup;
        int length = gcom.numChildren;
        // Walks all of the panel's children in order and gives each graph in the soldier group a
        // soldier until six exist; any further graphs in the group are hidden.
        for (int i = 0; i < length; i++)
        {
            GObject child = gcom.GetChildAt(i);
            if (child.group == soldiergroup)
            {
                if (trainrolelist.Count - 1 < needsoldiernum)
                {
                    GameObject prefab2 = UnityEngine.Object.Instantiate(Resources.Load("sgry/soldier0" + heroinfo.soldierid)) as GameObject;
                    SkeletonAnimation ani2 = prefab2.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
                    prefab2.transform.FindChild("hp").parent = ani2.transform;
                    TrainRole trainsoldier = new TrainRole();
                    trainsoldier.Init(ani2, child.asGraph, false, soldierinfo);
                    trainrolelist.Add(trainsoldier);
                    UnityEngine.Object.Destroy(prefab2);
                }
                else
                {
                    child.visible = false;
                }
            }
        }

        gcom.GetChild("lv").text = "完成训练后可升至" + trainsave.targetlv + "级";
        // Runs one update immediately, so the bar, countdown and price are correct before the
        // first physics step.
        FixedUpdate();
    }
    public override void Dispose()
    {
        trainrolelist.Clear();
        base.Dispose();
    }
    /// <summary>
    /// Showing hides MainMenu and TrainPanel and registers with UIControlG. Hiding unregisters and
    /// disposes.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            // This local gcom shadows the field. Init stores it in the field, which the following
            // lines then use.
            GComponent gcom = UIPackage.CreateObject("train", "TrainDetailPanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            AudioManager.GetInstance().PlaySound("z_jz_chuzheng");
            UIControlG.GetInstance().addUI(transform.gameObject);
            MainMenu.GetInstance().gcom.visible = false;
            TrainPanel.GetInstance().gcom.visible = false;
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
