/*
 * Shows one stage's details as a singleton panel that is built lazily. Show builds the FairyGUI
 * component from the leveldetail package on first use, and Init wires its buttons. Refresh is the
 * entry point: it stores the LevelInfo, LevelSave and OpenType, picks the power cost, and fills
 * the texts, the hero preview and up to three reward slots. It then updates the challenge counter.
 * Battle and sweep clicks both check the remaining daily tries, which daily stages take from their
 * map's save, and the power cost; a sweep also spends power and pushes merged rewards into other
 * open panels. Remote-control navigation lives in a TVBtnG table whose links are re-pointed as
 * slots and tries change.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI.Utils;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using GSDK;

public class LevelDetailPanel : GPanelBase
{
    private MonoComponent mono;
    /// <summary>
    /// Set only by Refresh, and every button handler dereferences it, so Refresh must run before
    /// any click reaches this panel.
    /// </summary>
    public LevelInfo levelinfo;
    public LevelSave levelsave;
    private static LevelDetailPanel _instance;
    
    public ControlUITVG control;
    public GComponent details;
    private GGraph iconSprite;
    /// <summary>
    /// Power cost of one battle or sweep, chosen in Refresh: the map scene's cost for daily stages,
    /// 10 for big stages, otherwise GameManager.powerOnce.
    /// </summary>
    private int usePower;
    public GObject BattleBtn;
    public GObject MopUpBtn;
    public GObject TeamBtn;
    /// <summary>
    /// Stored by Refresh; Close checks it so a panel opened from QuickGetPanel re-renders that list
    /// on the way out.
    /// </summary>
    OpenType openType;
    /// <summary>
    /// Always holds three wrappers, built in Init over the first three rewardList children; Refresh
    /// shows one per reward the stage has and hides the rest.
    /// </summary>
    private List<RewardItem> rewardirtems = new List<RewardItem>();
    public static LevelDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new LevelDetailPanel();
        }
        return _instance;
    }
    /// <summary>
    /// Runs from Show whenever the component is (re)created; it builds the navigation table and the
    /// account bar and hooks all click handlers.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
        details = gcom.GetChild("scaler").asCom.GetChild("details").asCom;
        iconSprite = details.GetChild("Icon").asGraph;
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        var closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        // Order in this list fixes the navigation indexes used here and in Refresh: 0-2 are the
        // reward slots, 3 is Team, 4 is Battle and 5 is MopUp.
        List<TVBtnG> list = new List<TVBtnG>();
        // Cleared so that a repeated Init starts again from exactly three items instead of
        // appending to old ones.
        rewardirtems.Clear();
        GList rewardlist = details.GetChild("rewardList").asList;
        // Hidden reward slots take no room, so visible rewards pack together from the first
        // position.
        rewardlist.foldInvisibleItems = true;
        for (int i = 0; i < 3; i++)
        {
            RewardItem item = new RewardItem();
            item.Init(rewardlist.GetChildAt(i).asCom);
            item.gcom.visible = false;
            rewardirtems.Add(item);
            list.Add(UIManager.GetInstance().AddTvBtnG(item.gcom));
        }
        TeamBtn = details.GetChild("TeamBtn");
        BattleBtn = details.GetChild("BattleBtn");
        MopUpBtn = details.GetChild("MopUpBtn");
        TeamBtn.onClick.Add(()=>TeamPanel.GetInstance().Show(true));
        BattleBtn.onClick.Add(toBattleBtn);
        MopUpBtn.onClick.Add(onMopUp);
        //add battle mopup team
        list.Add(UIManager.GetInstance().AddTvBtnG(TeamBtn));
        list.Add(UIManager.GetInstance().AddTvBtnG(BattleBtn));
        list.Add(UIManager.GetInstance().AddTvBtnG(MopUpBtn));
        // Irregular layout uses the explicit links below: moving left from Team (index 3) and
        // right from the third slot (index 2) both land on slot 0.
        control.IrregularArray = true;
        list[3].AppointLeftBtn = 0;
        list[2].AppointRightBtn = 0;
        control.refreshButtonsTable(list, list.Count, 3, 2, 1, 1);
        // Registered in UIManager's account list so RefreshAccount, called from Show, also updates
        // this panel's currency bar.
        AccountUI au = new AccountUI();
        au.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(au);
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        // Coming back to this panel re-evaluates the team red dot, since the team may have changed
        // in TeamPanel opened from TeamBtn.
        control.onPanelBack = () =>
        {
            TeamRedPoint();
        };
    }
    /// <summary>
    /// Selects redpoint state 1 when GameManager reports a team red point and state 0 otherwise.
    /// </summary>
    private void TeamRedPoint()
    {
        if (GameManager.GetInstance().GetTeamRedPoint())
        {
            TeamBtn.asCom.GetController("redpoint").selectedIndex = 1;
        }
        else
        {
            TeamBtn.asCom.GetController("redpoint").selectedIndex = 0;
        }
    }
    /// <summary>
    /// Reached only through toBattleBtn. Daily stages count tries per map and other stages per
    /// stage; e.g. with MaxLevelChallengeTimes 5 and 5 tries used, only the notice appears. The
    /// power gate applies only once guide[0] is above 3; when the player can proceed,
    /// BattlePreviewPanel takes over with the same LevelInfo.
    /// </summary>
    private void onBattle()
    {
        Debug.Log("点击挑战~");
        var t = levelsave.challengeTimes;
        if (levelinfo.isDaily)
        {
            t = GameManager.savedata.GetMapSceneSave(levelinfo.mapID).challengeTimes;
        }
        if (levelsave != null && t >= GameManager.GetInstance().MaxLevelChallengeTimes)
        {
            NoticePanel.GetInstance().Refresh("本关今日挑战次数已用完！",false);
        }
        else
        {
            if (GameManager.savedata.account.guide[0]>3 && GameManager.savedata.account.power < usePower)
            {
                GotoPowerPanel();
                return;
            }
            BattlePreviewPanel.GetInstance().Refresh(levelinfo);
        }
    }

    /// <summary>
    /// Until guide[2] reaches 2 only a notice appears; after that PowerQuickGetPanel opens to offer
    /// other ways to obtain power.
    /// </summary>
    private void GotoPowerPanel()
    {
        if (GameManager.savedata.account.guide[2] < 2)
        {
            NoticePanel.GetInstance().Refresh("包子不足!", false);
        }
        else
        {
            var panel = PowerQuickGetPanel.GetInstance();
            panel.Show(true);
        }
    }

    /// <summary>
    /// A team with no members blocks battle here, before any try or power check.
    /// </summary>
    public void toBattleBtn()
    {
        if (GameManager.savedata.GetTeamCount() == 0)
        {
            NoticePanel.GetInstance().Refresh("至少上阵1个武将才能\n参加战斗！",false);
            return;
        }
        else
        {
            onBattle();
        }
    }
    /// <summary>
    /// Checks run in a fixed order, each ending with its own notice: sweep unlocked (a positive
    /// "pay" value or free sweeps left), three stars, tries left, then power. account.action is a
    /// JSON string whose "pay" field is parsed as an int on every call.
    /// </summary>
    private void onMopUp()
    {
        var action = JsonMapper.ToObject(GameManager.savedata.account.action);
        var pay = int.Parse(action["pay"].ToString());
        if (pay <= 0 && GameManager.savedata.account.freemopupcount <= 0)
        {
            NoticePanel.GetInstance().Refresh("充值任意金额开启扫荡功能！",true, ()=> {
                ShopPanel.GetInstance().Show(true);
            });
            return;
        }
        if (levelsave.star < 3)
        {
            NoticePanel.GetInstance().Refresh("未达成三星,无法扫荡！",false);
            return;
        }
        var challengeTimes = levelsave.challengeTimes;
        if (levelinfo.isDaily)
        {
            challengeTimes = GameManager.savedata.GetMapSceneSave(levelinfo.mapID).challengeTimes;
        }
        if (challengeTimes >= GameManager.GetInstance().MaxLevelChallengeTimes)
        {
            NoticePanel.GetInstance().Refresh("今日关卡挑战次数用完！",false);
            return;
        }
        // One sweep per click; both the power cost and mopUpLevel scale with this count.
        int time = 1;
        if (GameManager.savedata.account.power >= time*usePower)
        {
            GameManager.savedata.UsePower(time * usePower);
            // Only accounts with pay 0 or less spend a free sweep; a paying account keeps its free
            // count.
            bool isuserfree=false;
            if (pay <= 0 && GameManager.savedata.account.freemopupcount > 0)
            {
                GameManager.savedata.SetFreeMopUpCount(GameManager.savedata.account.freemopupcount - 1);
                isuserfree = true;
            }
            GameManager.savedata.dailytaskprogress.battlemopuptimes++;
            GameManager.savedata.SaveDailyTaskProgress();
            // Merges the rewards of every run: coins and diamonds are summed into single entries
            // and the rest keep their run order. The coin total is cut to a multiple of ten (37 +
            // 25 = 62 becomes 60). Coin then goes first and diamond second, and a total of zero is
            // left out.
            Action<List<List<Reward>>> call = (allreward) =>
            {
                List<Reward> rewards = new List<Reward>();
                Reward coin = new Reward(RewardType.Coin, 0, 0);
                Reward dia = new Reward(RewardType.Diamond, 0, 0);
                for (int i = 0; i < allreward.Count; i++)
                {
                    for (int j = 0; j < allreward[i].Count; j++)
                    {
                        var tempreward = allreward[i][j];
                        if (tempreward.type == RewardType.Coin)
                        {
                            coin.count += tempreward.count;
                        }
                        else if (tempreward.type == RewardType.Diamond)
                        {
                            dia.count += tempreward.count;
                        }
                        else
                        {
                            rewards.Add(tempreward);
                        }
                    }
                }
                if (coin.count > 0)
                {
                    coin.count = (coin.count / 10) * 10;
                }
                if (dia.count > 0)
                {
                    rewards.Insert(0, dia);
                }
                if (coin.count > 0)
                {
                    rewards.Insert(0, coin);
                }
                var rp = GameManager.GetInstance().ToGetReward(rewards,true);

                MopUpPanel.GetInstance().Refresh(rewards, rp, time, isuserfree);
                // Each dependent panel is refreshed only if it exists (transform set), and
                // HeroPanel only if it is also visible, so closed panels are not rebuilt.
                if (FixedEquipPanel.GetInstance().transform != null)
                    FixedEquipPanel.GetInstance().Refresh(true);
                //refresh all UI
                if (HeroPanel.GetInstance().gcom != null && HeroPanel.GetInstance().gcom.visible)
                    HeroPanel.GetInstance().Refresh(false, true);
                if (EquipPanel.GetInstance().transform != null)
                    EquipPanel.GetInstance().Refresh(true);
                if (SpecialHeroPanel.GetInstance().transform != null)
                    SpecialHeroPanel.GetInstance().RefreshAll(true);
                if (SpecialHeroStepPanel.GetInstance().transform != null)
                    SpecialHeroStepPanel.GetInstance().RefreshMaterial();
                if (SpecialHeroStepPanel.GetInstance().transform != null)
                    SpecialHeroStepPanel.GetInstance().RefreshMaterial();
            };
            // RefreshChallengeTimes runs after mopUpLevel and before the rewards are shown, so the
            // tries text and button states follow the save state that mopUpLevel leaves.
            var allreward = GameManager.savedata.mopUpLevel(levelinfo.id, time);
            RefreshChallengeTimes();
            call(allreward);
        }
        else
        {
            GotoPowerPanel();
        }
    }

    /// <summary>
    /// When the panel was opened from the quick-get list, that list's rows are re-rendered before
    /// this panel closes.
    /// </summary>
    public override void Close()
    {
        if (openType == OpenType.QuickGet)
        {
            QuickGetPanel.GetInstance().Refresh();
        }
        base.Close();
    }
    /// <summary>
    /// Installed as openAct in Show. It re-enables the key input that Show turned off, and calls
    /// CheckGuide while any of the three guides is unfinished.
    /// </summary>
    private void CheckBoxAward()
    {
        UIControlG.CanResponseKeyControlUITV = true;
        if (!Guide01.GetInstance().guideOver
            || !Guide02.GetInstance().guideOver
            || !GuideSpecial.GetInstance().guideOver)
        {
            GameManager.GetInstance().CheckGuide();
        }
    }

    /// <summary>
    /// Show runs first so Init has built details and the buttons before any child lookup below.
    /// </summary>
    public void Refresh(LevelInfo _levelinfo,LevelSave _levelsave,OpenType _openType)
    {
        levelinfo = _levelinfo;
        levelsave = _levelsave;
        openType = _openType;
        Show(true);
        if (levelinfo.isDaily)
        {
            usePower = GameManager.localdata.GetMapSceneInfo(levelinfo.mapID).usePower;
        }
        else if (levelinfo.isBig)
        {
            usePower = 10;
        }
        else
        {
            usePower = GameManager.GetInstance().powerOnce;
        }
        details.GetChild("poweruse").text = usePower + string.Empty;
        // Big and daily stages set c2 and c4 to state 1 and make MopUp focusable; ordinary stages
        // set both to 0 and take MopUp out of remote navigation.
        if (levelinfo.isBig || levelinfo.isDaily)
        {
            details.GetController("c2").selectedIndex = 1;
            details.GetController("c4").selectedIndex = 1;
            MopUpBtn.displayObject.gameObject.GetComponent<TVBtnG>().canchoose = true;
        }
        else
        {
            details.GetController("c2").selectedIndex = 0;
            details.GetController("c4").selectedIndex = 0;
            MopUpBtn.displayObject.gameObject.GetComponent<TVBtnG>().canchoose = false;
        }
        details.GetChild("star").asCom.GetController("star").selectedIndex = levelsave.star;
        details.GetChild("name").text = levelinfo.name;
        details.GetChild("des").text = levelinfo.des;
        HeroIDLV showherolv = levelinfo.GetShowHero();
        details.GetChild("lv").text = "等级："+showherolv.lv;
        refreshHero(showherolv.id);
        var rewardChanceList = levelinfo.rewardChanceList;
        // Slot i is shown only when the stage has more than i rewards. Each shown slot clears its
        // left neighbour's right link to -1. When the second and third slots appear, MopUp's Up
        // link is set to 2 and 3; Battle's is set to 3 as well for stages with id below 1000 that
        // are not big.
        for (int i = 0; i < rewardirtems.Count; i++)
        {
            if (i < rewardChanceList.Count)
            {
                rewardirtems[i].gcom.visible = true;
                if (i - 1 >= 0)
                {
                    rewardirtems[i - 1].transform.GetComponent<TVBtnG>().AppointRightBtn = -1;
                }
                if (i == 1)
                {
                    rewardirtems[i - 1].transform.GetComponent<TVBtnG>().AppointDownBtn = -1;
                    MopUpBtn.displayObject.gameObject.GetComponent<TVBtnG>().AppointUpBtn = 2;
                }

                if (i == 2)
                {
                    MopUpBtn.displayObject.gameObject.GetComponent<TVBtnG>().AppointUpBtn = 3;
                }
                if (i == 2&&levelinfo.id<1000&&!levelinfo.isBig)
                {
                    BattleBtn.displayObject.gameObject.GetComponent<TVBtnG>().AppointUpBtn = 3;
                }
                //检查+重设奖励，如果已全满 宝箱换成铜钱宝箱
                if (rewardChanceList[i].reward.type == RewardType.Chest)
                {
                    // The rewrite goes into the stage's own rewardChanceList entry, so the new
                    // chest id stays on this LevelInfo for later Refresh calls and battles. Blue,
                    // Purple and Orange map to ids 1, 2 and 3.
                    var chestinfo = GameManager.localdata.GetChestById(rewardChanceList[i].reward.id);
                    if (chestinfo.chestType == ChestType.EquipPiece && GameManager.savedata.HasAllEquipByQuality(chestinfo.quality))
                    {
                        Debug.Log("全满了 换成铜钱宝箱");
                        switch (chestinfo.quality)
                        {
                            case Quality.Blue:
                                rewardChanceList[i].reward.id = 1;
                                break;
                            case Quality.Purple:
                                rewardChanceList[i].reward.id = 2;
                                break;
                            case Quality.Orange:
                                rewardChanceList[i].reward.id = 3;
                                break;
                            default:
                                // Any other quality continues with the next slot, so this slot is
                                // not refreshed and keeps whatever it showed before.
                                continue;
                        }
                    }
                }
                rewardirtems[i].Refresh(rewardChanceList[i].reward, 2);
                if (rewardChanceList[i].reward.type == RewardType.EquipPiece)
                {
                    // For equip pieces, the quality controller is driven directly by the reward
                    // id.
                    rewardirtems[i].GetController("quality").selectedIndex = rewardChanceList[i].reward.id;
                    Debug.Log("武器碎片是乱配的，显示不正确");
                }
                
            }
            else
            {
                rewardirtems[i].gcom.visible = false;
                // A hidden slot sends its left neighbour's right link back to index 0, and a
                // single slot's Down link goes to Battle, the 5th button.
                if (i - 1 >= 0)
                {
                    rewardirtems[i - 1].transform.GetComponent<TVBtnG>().AppointRightBtn = 0;
                }
                if (i == 1)
                {
                    rewardirtems[i - 1].transform.GetComponent<TVBtnG>().AppointDownBtn = 5;
                }
            }
        }
        //refresh开始异常，因此放这里
        RefreshChallengeTimes();
    }

    /// <summary>
    /// Remaining tries are MaxLevelChallengeTimes minus the used count; e.g. 3 minus 1 shows "2/3".
    /// At zero or below, the text shows a red 0, c3 and c2 go to 1, Battle's left link points to
    /// slot 0, and focus moves to Battle. Daily stages also refresh the daily chooser and daily
    /// detail panels. The MopUp states are: 0 when unlocked with three stars, 1 when unlocked with
    /// fewer stars, 2 when locked.
    /// </summary>
    public void RefreshChallengeTimes()
    {
        var t = levelsave.challengeTimes;
        if (levelinfo.isDaily)
        {
            t = GameManager.savedata.GetMapSceneSave(levelinfo.mapID).challengeTimes;
            ChooseDailyPanel.GetInstance().Refresh();//更新图片上的挑战次数
            DailyLevelDetailPanel.GetInstance().Refresh();//更新详情页挑战次数
        }
        details.asCom.GetController("c3").selectedIndex = 0;
        BattleBtn.displayObject.gameObject.GetComponent<TVBtnG>().AppointLeftBtn = -1;
        if (GameManager.GetInstance().MaxLevelChallengeTimes - t <= 0)
        {
            BattleBtn.displayObject.gameObject.GetComponent<TVBtnG>().AppointLeftBtn = 0;
            details.GetChild("challengeTimes").text = "今日挑战次数：[color=#FF0000]0[/color]/" + GameManager.GetInstance().MaxLevelChallengeTimes;
            details.asCom.GetController("c3").selectedIndex = 1;
        }
        else
        {
            details.GetChild("challengeTimes").text = "今日挑战次数：" + (GameManager.GetInstance().MaxLevelChallengeTimes - t) + "/" + GameManager.GetInstance().MaxLevelChallengeTimes;
        }
        // c1 on details goes to state 1 once the stage has any star, or always for daily stages.
        if (levelsave.star > 0 || levelinfo.isDaily)
        {
            details.GetController("c1").selectedIndex = 1;
        }
        else
        {
            details.GetController("c1").selectedIndex = 0;
        }
        var action = JsonMapper.ToObject(GameManager.savedata.account.action);
        var pay = int.Parse(action["pay"].ToString());
        if (GameManager.GetInstance().MaxLevelChallengeTimes - t > 0)
        {
            BattleBtn.asCom.GetController("c1").selectedIndex = 0;
            if (GameManager.savedata.account.freemopupcount > 0 || pay>0)
            {
                if (levelsave.star >= 3)
                {
                    MopUpBtn.asCom.GetController("c1").selectedIndex = 0;
                }
                else
                {
                    MopUpBtn.asCom.GetController("c1").selectedIndex = 1;
                }
            }
            else
            {
                MopUpBtn.asCom.GetController("c1").selectedIndex = 2;
            }
        }
        else
        {
            details.GetController("c2").selectedIndex = 1;
            BattleBtn.asCom.GetController("c1").selectedIndex = 1;
            control.ChangeChooseBtn(BattleBtn.displayObject.gameObject.GetComponent<TVBtnG>());
        }
    }

    /// <summary>
    /// Loads the prefab at "sgry/hero0" plus the id (id 12 gives "sgry/hero012"). A missing prefab
    /// only logs an error and leaves the previous preview in place. The skeleton child loops
    /// "idle", mirrored on x by the -100 scale. If a skin "1" exists it switches to skin "2" and
    /// resets. The skeleton is then wrapped into iconSprite, and the instantiated root is
    /// destroyed.
    /// </summary>
    public void refreshHero(int heroID)
    {
        if (Resources.Load("sgry/hero0" + heroID) == null)
        {
            Debug.LogError("缺少编号为" + heroID + "的武将");
            return;
        }
        GameObject herogb = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + heroID)) as GameObject;
        var skeleton = herogb.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
        skeleton.state.SetAnimation(0, "idle", true);
        skeleton.transform.localScale = new Vector3(-100, 100, 100);

        //find whether has skin,if yes ,change to skin 2
        if (skeleton.skeleton.data.FindSkin("1") != null)
        {
            skeleton.initialSkinName = "2";
            skeleton.Reset();
        }
        var herowrapper = new GoWrapper(skeleton.gameObject);
        iconSprite.SetNativeObject(herowrapper);
        UnityEngine.Object.Destroy(herogb);

    }
    /// <summary>
    /// Builds the UI when gcom or transform is missing, i.e. on first use or after closeAct has
    /// disposed it; closeAct also unloads the leveldetail package. Showing hides
    /// SpecialHeroStepPanel and its account bar, and hides HeroPanel unless FixedEquipPanel exists.
    /// It also turns off key input until openAct re-enables it. Hiding makes HeroPanel,
    /// QuickGetPanel and SpecialHeroStepPanel visible again whenever they exist.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/leveldetail");
            GComponent c = UIPackage.CreateObject("leveldetail", "LevelDetailPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                UIPackage.RemovePackage("ui/leveldetail");
                Dispose();
            };
            openAct = CheckBoxAward;
        }
        base.Show(b);
        if (b)
        {
            TeamRedPoint();
            if (SpecialHeroStepPanel.GetInstance().transform != null)
            {
                SpecialHeroStepPanel.GetInstance().gcom.visible = false;
                SpecialHeroPanel.GetInstance().gcom.GetChild("account").visible = false;
            }
            if (HeroPanel.GetInstance().transform != null && FixedEquipPanel.GetInstance().transform == null)
            {
                HeroPanel.GetInstance().gcom.visible = false;
            }
            UIManager.GetInstance().RefreshAccount();
            UIControlG.CanResponseKeyControlUITV = false;
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            if (HeroPanel.GetInstance().transform != null)
            {
                HeroPanel.GetInstance().gcom.visible = true;
            }
            if (QuickGetPanel.GetInstance().transform != null)
            {
                QuickGetPanel.GetInstance().gcom.visible = true;
            }
            if (SpecialHeroStepPanel.GetInstance().transform != null)
            {
                SpecialHeroStepPanel.GetInstance().gcom.visible = true;
                SpecialHeroPanel.GetInstance().gcom.GetChild("account").visible = true;
            }
        }
    }
}
