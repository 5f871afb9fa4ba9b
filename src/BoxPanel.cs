/*
 * Shows a reward chest that opens into reward cards for three sources: level star boxes, country
 * boxes and rank rewards. A Refresh method fills rewardlist and sets controller c1, and Show
 * builds the panel on first use. The first click on the box plays the Spine "open" animation, and
 * that animation's "open" event runs HandleEvent, which saves the claim, grants the rewards and
 * plays the one-, two- or three-card reveal. OpenOver then hands key navigation to the reward
 * cards, and a second click closes the panel and runs the stored callback. RefreshRankBoxPanel
 * writes 0 to c1, RefreshLevelBox writes needStar / 3 and RefreshCountryBox writes index + 3, and
 * HandleEvent branches on ranges of that value.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using System;

public class BoxPanel : GPanelBase
{
    /// <summary>
    /// Spine chest shown in the "icon" graph; its "open" event drives the reward step.
    /// </summary>
    SkeletonAnimation boxSkeleton;
    MapSceneSave mapSceneSave;
    /// <summary>
    /// Rewards for the current opening, rebuilt by each Refresh method and read by HandleEvent.
    /// </summary>
    List<Reward> rewardlist = new List<Reward>();
    /// <summary>
    /// Callback run by the second click on the box, after the panel hides.
    /// </summary>
    System.Action action;
    /// <summary>
    /// 1-based level box index; RefreshLevelBox reads needStar and rewardlist at BoxIndex - 1.
    /// </summary>
    int BoxIndex;
    int countryBoxIndex;

    ControlUITVG control;
    GObject boxbtn;

    /// <summary>
    /// btnsOrigin holds only the box button and drives key navigation before opening. btns holds
    /// the three reward cards first, at indices 0 to 2 matching item1..item3, then box entries, and
    /// is used once the reveal ends.
    /// </summary>
    List<TVBtnG> btnsOrigin = new List<TVBtnG>();
    List<TVBtnG> btns=new List<TVBtnG>();

    List<RewardItem> itemList = new List<RewardItem>();

    /// <summary>
    /// False until the first click on the box; Show(true) resets it so the next click opens again.
    /// </summary>
    bool open;

    /// <summary>
    /// Coroutine host for TwoAni and ThreeAni, added in Init because the panel itself is created
    /// with new.
    /// </summary>
    MonoComponent mono;

    #region 构造函数
    private static BoxPanel _instance;
    /// <summary>
    /// Lazily created single instance; its GComponent is built later by Show.
    /// </summary>
    public static BoxPanel GetInstance()
    {
        if (_instance == null)
            _instance = new BoxPanel();

        return _instance;
    }
    #endregion
    /// <summary>
    /// Builds the reward cards, navigation tables, Spine chest and coroutine host. Show calls it
    /// whenever gcom or transform is null, so every field set here is rebuilt when the panel is
    /// recreated.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
        //控制器 返回键
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        // Clearing first keeps repeated Init calls from stacking old entries.
        itemList.Clear();

        btnsOrigin.Clear();
        btns.Clear();

        for (int i=1;i<=3;i++) {
            RewardItem item = new RewardItem();
            item.Init(gcom.GetChild("item"+i).asCom);
            itemList.Add(item);
            btns.Add(UIManager.GetInstance().AddTvBtnG(item.gcom));
        }

        boxbtn = c.GetChild("BoxBtn");
        boxbtn.onClick.Add(OpenBox);

        btnsOrigin.Add(UIManager.GetInstance().AddTvBtnG(boxbtn));

        btns.Add(UIManager.GetInstance().AddTvBtnG(boxbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(boxbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(boxbtn));

        UIManager.GetInstance().AddTvBtnG(boxbtn).AppointUpBtn = 2;

        control.isGetOldBut = false;

        // Before opening, only the chest button is navigable.
        control.refreshButtonsTable(btnsOrigin, btnsOrigin.Count, btnsOrigin.Count, 1, 0, 0);

        GameObject boxp = GameObject.Instantiate(Resources.Load("sgry/ui/box")) as GameObject;
        boxSkeleton = boxp.GetComponent<SkeletonAnimation>();
        boxSkeleton.transform.localScale = new Vector3(150, 150, 150);
        boxSkeleton.state.SetAnimation(0, "idle", true);

        GoWrapper wrapper = new GoWrapper(boxSkeleton.gameObject);
        gcom.GetChild("icon").asGraph.SetNativeObject(wrapper);

        // Rewards are handled on the animation's "open" event rather than on the click, so saving
        // and the reveal wait for that point of the chest animation.
        boxSkeleton.state.Event += new Spine.AnimationState.EventDelegate(HandleEvent);

        mono=transform.gameObject.AddComponent<MonoComponent>();
    }

    /// <summary>
    /// Runs for every Spine event of the chest, but only "open" is handled. A c1 of 4 or more means
    /// a country box, because RefreshCountryBox wrote index + 3; 1 to 3 means a level box. At 0
    /// (rank) nothing is saved or granted here, because RefreshRankBoxPanel already granted the
    /// rewards. Example: a level box with needStar 6 has c1 = 2 and takes the level branch.
    /// </summary>
    void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {

        switch (e.Data.name)
        {
            case "open":
                {
                    if (this.GetControllerIndex("c1") >= 4)
                    {
                        GameManager.savedata.UpdateCountryBox(countryBoxIndex);
                        rewardProcess = GameManager.GetInstance().ToGetReward(rewardlist, true);
                    }
                    else if (this.GetControllerIndex("c1") >= 1) {
                        // A box whose recorded stat is above BoxIndex is treated as already
                        // claimed; returning here skips saving, granting and the card reveal.
                        if (mapSceneSave.crewardstat.BoxRewardStat > BoxIndex)
                        {
                            Debug.Log("无法领取 记录：" + mapSceneSave.crewardstat.BoxRewardStat + " BoxIndex:" + BoxIndex);
                            return;
                        }
                        GameManager.savedata.SetMapsceneBoxStat(mapSceneSave.id, BoxIndex);
                        rewardProcess = GameManager.GetInstance().ToGetReward(rewardlist, true);

                    }


                    // Card i shows reward i; itemList holds three cards.
                    for(int i=0;i<rewardlist.Count;i++){
                        itemList[i].Refresh(rewardlist[i],2);
                    }

                    SetControllerState("c2", 1);
                    // One reward plays "one", two play TwoAni, and any other count plays ThreeAni.
                    // Each path ends in OpenOver with the number of revealed cards.
                    if (rewardlist.Count == 1)
                    {
                        UIManager.GetInstance().AddTvBtnG(boxbtn).AppointUpBtn = 1;

                        gcom.GetTransition("one").Play(delegate () {
                            OpenOver(1);
                            gcom.GetChild("item1").asCom.GetController("c3").selectedIndex = 1;
                        });
                    }else if(rewardlist.Count==2){
                        mono.StartCoroutine(TwoAni());
                    }else{
                        mono.StartCoroutine(ThreeAni());
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Staggers two cards: "two2" starts ten fixed updates after "two1", and "last" plays once
    /// "two2" completes, followed by OpenOver(2).
    /// </summary>
    IEnumerator TwoAni()
    {
        gcom.GetTransition("two1").Play(delegate () {
            gcom.GetChild("item1").asCom.GetController("c3").selectedIndex = 1;
        });
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        gcom.GetTransition("two2").Play(delegate () {
            gcom.GetChild("item2").asCom.GetController("c3").selectedIndex = 1;
            gcom.GetTransition("last").Play(delegate () {
                OpenOver(2);
            });
        });
    }

    /// <summary>
    /// The same stagger for three cards: ten fixed updates separate "three1", "three2" and
    /// "three3", with "last" and OpenOver(3) after the third.
    /// </summary>
    IEnumerator ThreeAni()
    {
        gcom.GetTransition("three1").Play(delegate () {
            gcom.GetChild("item1").asCom.GetController("c3").selectedIndex = 1;
        });
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        gcom.GetTransition("three2").Play(delegate () {
            gcom.GetChild("item2").asCom.GetController("c3").selectedIndex = 1;
        });
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        gcom.GetTransition("three3").Play(delegate () {
            gcom.GetChild("item3").asCom.GetController("c3").selectedIndex = 1;
            gcom.GetTransition("last").Play(delegate () {
                OpenOver(3);
            });
        });
    }

    /// <summary>
    /// Ends the reveal. It restores the volume lowered by Show(true), switches navigation to btns,
    /// re-enables the touch that OpenBox blocked and focuses the current button. Example: count 2
    /// disables btns[2] (item3), and count 1 disables btns[1] and btns[2].
    /// </summary>
    void OpenOver(int count) {
        AudioManager.GetInstance().SetVolume(0.7f);
        control.refreshButtonsTable(btns, btns.Count, 3, 0, 1, 1);
        if (count == 2){
            btns[2].canchoose = false;
        }else if (count == 1){
            btns[2].canchoose = false;
            btns[1].canchoose = false;
        }
        control.StopReceivingTouch = false;
        control.nowBtn.ChooseNow(true, false);
    }

    /// <summary>
    /// Prepares a level star box. If the save's BoxRewardStat is above BoxIndex, the call logs and
    /// returns before showing the panel or storing action. Show(true) runs before
    /// SetControllerState because Show builds gcom on first use. Example: needStar[BoxIndex - 1] =
    /// 9 sets c1 to 3.
    /// </summary>
    public void RefreshLevelBox(int _BoxIndex, MapSceneSave _mapSceneSave, System.Action action)
    {
        if (_mapSceneSave.crewardstat.BoxRewardStat> _BoxIndex) {
            Debug.Log("无法领取 记录：" + _mapSceneSave.crewardstat.BoxRewardStat + " _BoxIndex:" + _BoxIndex);
            return;
        }
        this.action = action;
        Show(true);
        BoxIndex = _BoxIndex;
        this.mapSceneSave = _mapSceneSave;
        MapSceneInfo mapSceneInfo = this.mapSceneSave.GetInfo();
        SetControllerState("c1", ChooseLevelPanel.GetInstance().needStar[BoxIndex - 1] / 3);
        rewardlist.Clear();
        // Copies element by element, so clearing rewardlist later leaves the map info's list
        // untouched.
        for (int i=0;i< mapSceneInfo.rewardlist[BoxIndex-1].Count;i++) {
            rewardlist.Add(mapSceneInfo.rewardlist[BoxIndex - 1][i]);
        }
        
    }
    //国家宝箱数据处理
    public void RefreshCountryBox(int countryBoxIndex, System.Action action) {
        this.action = action;
        Show(true);
        this.countryBoxIndex = countryBoxIndex;
        SetControllerState("c1", countryBoxIndex + 3);
        rewardlist.Clear();
        for (int i = 0; i < GameManager.localdata.countryBoxRewardList[countryBoxIndex - 1].Count; i++)
        {
            Reward reward = GameManager.localdata.countryBoxRewardList[countryBoxIndex - 1][i];
            // Equip-piece chests are dropped when the player already has all equipment of that
            // chest's quality, so the box can show fewer cards than its configured list.
            if (reward.type == RewardType.Chest) {
                var chestinfo = GameManager.localdata.GetChestById(reward.id);
                if (chestinfo.chestType == ChestType.EquipPiece && GameManager.savedata.HasAllEquipByQuality(chestinfo.quality))
                {
                    Debug.Log("全满了 不要了");
                    continue;
                }
            }
            rewardlist.Add(GameManager.localdata.countryBoxRewardList[countryBoxIndex - 1][i]);
        }
    }

    /// <summary>
    /// The first click starts opening: touch is blocked until OpenOver, the chest button hides and
    /// the non-looping "open" animation plays. Any later click while open is true closes the panel
    /// and runs action.
    /// </summary>
    void OpenBox(){
		if (!open) {
			control.StopReceivingTouch = true;
			boxbtn.visible = false;
			boxSkeleton.state.SetAnimation (0, "open", false);
			open = true;
		} else {
            Show(false);
            if (action != null)
                action();
		}
    }

    /// <summary>
    /// Grants the reward for the next rank (highestRank + 1) immediately, before the panel shows,
    /// and then calls SetHighestRank. The panel appears only if ToGetReward returned something,
    /// with c1 = 0 so the open event grants nothing a second time. action is cleared, so closing
    /// calls nothing.
    /// </summary>
    public void RefreshRankBoxPanel(){
        action = null;
        // Assigns the rank info's list itself rather than a copy.
        rewardlist=GameManager.localdata.GetRankInfo(GameManager.savedata.account.highestRank+1).rewardList;
        List<RewardProcess> rewardProcess = GameManager.GetInstance().ToGetReward(rewardlist, true);

        GameManager.savedata.SetHighestRank();

        if (rewardProcess.Count > 0) {
            this.rewardProcess = rewardProcess;
            Show(true);
            SetControllerState("c1", 0);
            // The title is read after SetHighestRank, from the rank now stored as highestRank.
            gcom.GetChild("title").text = "[color=#FFFFFF,#FFD500]" + GameManager.localdata.GetRankInfo(GameManager.savedata.account.highestRank).name + "奖励[/color]";
		}
    }

    private static Dictionary<string, int> wi;


    List<RewardProcess> rewardProcess;

    /// <summary>
    /// Creates and initialises the panel when gcom or transform is null, and sets the reveal
    /// transitions to invalidate batching every frame. Showing plays "openAct", resets open,
    /// registers with UIControlG and lowers the volume to 0.3. Hiding unregisters and disposes, so
    /// the next Show rebuilds from scratch.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null) {
            GComponent tempg = UIPackage.CreateObject("main", "BoxPanel").asCom;
            GRoot.inst.AddChild(tempg);
            Init(tempg);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            gcom.GetTransition("one").invalidateBatchingEveryFrame = true;
            gcom.GetTransition("three1").invalidateBatchingEveryFrame = true;
            gcom.GetTransition("three2").invalidateBatchingEveryFrame = true;
            gcom.GetTransition("three3").invalidateBatchingEveryFrame = true;
            gcom.GetTransition("two1").invalidateBatchingEveryFrame = true;
            gcom.GetTransition("two2").invalidateBatchingEveryFrame = true;


        }
        base.Show(b);
        if (b) {
            gcom.GetTransition("openAct").Play();
            open = false;
            UIControlG.GetInstance().addUI(transform.gameObject);
            AudioManager.GetInstance().SetVolume(0.3f);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
