/*
 * Shows the outcome of a claimed dispatch mission and settles it. Open stores the save and win
 * flag, and Show lazily builds the singleton UI. The panel then shows level, experience and hero
 * portraits as they were before experience is added, grants the rewards and fills the reward
 * slots. While the country level is below the id of the last countryminelist entry, AddExpBefore
 * adds experience, blocks touch and animates the bar, possibly chaining through
 * CountryLevelUpPanel into AddExpAfter. At that top level no experience is added and the confirm
 * button appears at once. Hiding disposes the UI, so the next Open rebuilds it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FairyGUI;

public class MissionOverPanel : GPanelBase
{

    /// <summary>
    /// Info for the current save. GetReward changes entries of its rewardList in place.
    /// </summary>
    CountryMissionInfo missioninfo;
    CountryMissionSave missionsava;
    MonoComponent mono;
    ControlUITVG control;
    GObject sureBtn,countrylv,countryexp,expbar,des;

    List<HeroIcon> heroiconlist = new List<HeroIcon>();
    List<RewardItem> rewardlist = new List<RewardItem>();
    /// <summary>
    /// The chosen outcome. It selects reward or failure experience and decides whether rewards are
    /// granted.
    /// </summary>
    bool isWin;




    private static MissionOverPanel _instance;
    public static MissionOverPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MissionOverPanel();
        }
        return _instance;
    }

	public override void Init (GComponent c)
    {
        base.Init(c);

        // Init runs only on a freshly created component, since Show calls it after building one
        // from the package.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(onSureBtn);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);

        sureBtn = c.GetChild("SureBtn");
        countrylv = c.GetChild("countrylv");
        countryexp = c.GetChild("countryexp");
        expbar = c.GetChild("expbar");
        des = c.GetChild("des");

        mono = transform.gameObject.AddComponent<MonoComponent>();

        GList list = gcom.GetChild("heroList").asList;
        list.foldInvisibleItems = true;
        heroiconlist.Clear();
        // Four hero slots are taken from the first four children of heroList.
        for (int i = 0; i < 4; i++)
        {
            HeroIcon heroicon = new HeroIcon();
            heroicon.Index = i + 1;
            heroicon.Init(list.GetChildAt(i).asCom);
            heroiconlist.Add(heroicon);
        }


        List<TVBtnG> icontvbtnList = new List<TVBtnG>();
        GList rewardglist = gcom.GetChild("rewardList").asList;
        rewardglist.foldInvisibleItems = true;
        rewardlist.Clear();
        // Creates one reward slot and one TV button for each child that the packaged reward list
        // holds.
        for (int i = 0; i < rewardglist.GetChildren().Length; i++)
        {
            RewardItem rewardicon = new RewardItem();
            rewardicon.Init(rewardglist.GetChildAt(i).asCom);
            rewardlist.Add(rewardicon);
            icontvbtnList.Add(UIManager.GetInstance().AddTvBtnG(rewardicon.gcom));
        }
        sureBtn.onClick.Add(onSureBtn);
        // The confirm button's TV button is appended four times after the reward buttons, and the
        // table is built with 4 as its last argument.
        icontvbtnList.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        icontvbtnList.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        icontvbtnList.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        icontvbtnList.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        control.refreshButtonsTable(icontvbtnList, icontvbtnList.Count, 4);
    }

    private void onSureBtn()
    {
        Close();
    }

    public void Open(CountryMissionSave _misssave, bool isWin)
    {
        this.isWin = isWin;
        missionsava = _misssave;
        missioninfo = missionsava.GetInfo();
        // Show runs first so the widgets exist before anything below touches them.
        Show(true);

        if (isWin)
        {
            SetControllerState("c1", 0);
            gcom.GetTransition("openWin").Play();
            des.text = _misssave.GetInfo().win;
        }
        else
        {
            SetControllerState("c1", 1);
            gcom.GetTransition("openLose").Play();
            des.text = _misssave.GetInfo().lose;
        }
        // Order matters. RefreshUi shows the pre-mission experience, and only the coroutine
        // started below adds the new experience.
        RefreshUi();
        GetReward();
        // Below the top level, touch and the confirm button stay disabled until the animation
        // re-enables them.
        if (GameManager.savedata.countrysave.lv < GameManager.localdata.countryminelist[GameManager.localdata.countryminelist.Count-1].id)
        {
            gcom.touchable = false;
            control.StopReceivingTouch = true;
            sureBtn.visible = false;
            // Unity runs a coroutine synchronously up to its first yield, so the experience is
            // added during this call.
            mono.StartCoroutine(AddExpBefore());
        }
        else
        {
            sureBtn.visible = true;
            SetControllerState("isFull", 1);
            // At the top level no experience is added, and focus moves straight to the current TV
            // button.
            control.nowBtn.ChooseNow(true);
        }
    }

    /// <summary>
    /// Percentage points added per fixed-update step. Both animation coroutines share it.
    /// </summary>
    private float addSpeed = 1f;
    private IEnumerator AddExpBefore()
    {
        CountrySave countrysave = GameManager.savedata.countrysave;
        int expBefore = countrysave.exp;
        // Percentages are 0–100 relative to the level's upExp. Values are captured before and
        // after AddCountryExp, whose return value tells whether a level was gained.
        float valueBefore = (float)expBefore / (float)countrysave.GetMineInfo().upExp * 100;
        int maxBefore = countrysave.GetMineInfo().upExp;

        bool hasuplv = false;
        if (isWin)
        {
            hasuplv = GameManager.savedata.AddCountryExp(missioninfo.rewardExp);
        }
        else
        {
            hasuplv = GameManager.savedata.AddCountryExp(missioninfo.failExp);
        }
        CountryPanel.GetInstance().RefreshUi();

        float valueAfter = (float)countrysave.exp / (float)countrysave.GetMineInfo().upExp * 100;
        int maxAfter = countrysave.GetMineInfo().upExp;
        int expAfter = countrysave.exp;

        // Waits 50 fixed updates before the bar starts moving.
        for (int i = 0; i < 50; i++)
        {
            yield return new WaitForFixedUpdate();
        }

        // Gaps under 30 points are spread over 30 steps; larger gaps advance one point per step.
        // For example, 85 before a level-up gives a gap of 15 and a speed of 0.5, while 20 rising
        // to 70 moves 1 per step for 50 steps.
        if (hasuplv)
        {
            if (100 - valueBefore < 30)
            {
                addSpeed = (100 - valueBefore) / 30;
            }
            else
            {
                addSpeed = 1f;
            }
        }
        else
        {
            if (valueAfter - valueBefore < 30)
            {
                addSpeed = (valueAfter - valueBefore) / 30;
            }
            else
            {
                addSpeed = 1f;
            }
        }

        if (hasuplv)
        {
            // During a level-up the bar first fills to 100 against the old maximum.
            while (valueBefore < 100)
            {
                valueBefore += addSpeed;
                if (valueBefore > 100)
                {
                    valueBefore = 100;
                }
                expbar.asProgress.value = valueBefore;
                expbar.asCom.GetChild("titleShow").text = (int)(maxBefore * valueBefore / 100) + "/" + maxBefore;
                yield return new WaitForFixedUpdate();
            }
            countrylv.text = "等级" + countrysave.lv;
            CountryPanel.GetInstance().RefreshUi();

            // If the new level is still below the top level, the bar restarts at 0 against the new
            // maximum. AddExpAfter starts only from the level-up panel's callback.
            if (countrysave.lv < GameManager.localdata.countryminelist[GameManager.localdata.countryminelist.Count - 1].id)
            {
                expbar.asProgress.value = 0;
                expbar.asCom.GetChild("titleShow").text = "0/"+ maxAfter;

                CountryLevelUpPanel.GetInstance().Open(() =>{
                    mono.StartCoroutine(AddExpAfter());
                });
            }
            else
            {
                // On reaching the top level, touch returns immediately, but the confirm button
                // shows only when the level-up panel calls back.
                CountryLevelUpPanel.GetInstance().Open(() =>
                {//确认回调
                    sureBtn.visible = true;
                });

                gcom.touchable = true;
                control.StopReceivingTouch = false;

            }
        }
        else
        {
            while (valueBefore < valueAfter)
            {
                valueBefore += addSpeed;
                // The last step writes the exact expAfter rather than a truncated percentage of
                // maxBefore.
                if (valueBefore >= valueAfter)
                {
                    valueBefore = valueAfter;
                    expbar.asCom.GetChild("titleShow").text = expAfter + "/" + maxBefore;
                }
                else
                {
                    expbar.asCom.GetChild("titleShow").text = (int)(maxBefore * valueBefore / 100) + "/" + maxBefore;
                }
                expbar.asProgress.value = valueBefore;
                yield return new WaitForFixedUpdate();
            }

            gcom.touchable = true;
            control.StopReceivingTouch = false;
            sureBtn.visible = true;

            // Moves TV focus to the current button once input is back.
            control.nowBtn.ChooseNow(true);
        }
        

    }
    /// <summary>
    /// Second half of a level-up. Fills from 0 to the experience carried into the new level using
    /// the same speed rule, then restores input and the confirm button.
    /// </summary>
    private IEnumerator AddExpAfter()
    {
        CountrySave countrysave = GameManager.savedata.countrysave;
        float valueBefore = 0;
        int expAfter = countrysave.exp;

        float valueAfter = (float)expAfter / (float)countrysave.GetMineInfo().upExp * 100;
        int maxAfter = countrysave.GetMineInfo().upExp;

        // If the carried experience is 0, the speed is 0 and the loop is skipped entirely.
        if (valueAfter < 30)
        {
            addSpeed = valueAfter / 30;
        }
        else
        {
            addSpeed = 1f;
        }

        while (valueBefore < valueAfter)
        {
            valueBefore += addSpeed;
            if (valueBefore >= valueAfter)
            {
                valueBefore = valueAfter;
                expbar.asCom.GetChild("titleShow").text = expAfter + "/" + maxAfter;
            }
            else
            {
                expbar.asCom.GetChild("titleShow").text = (int)(maxAfter * valueBefore / 100) + "/" + maxAfter;
            }
            expbar.asProgress.value = valueBefore;
            yield return new WaitForFixedUpdate();
        }

        gcom.touchable = true;
        control.StopReceivingTouch = false;
        sureBtn.visible = true;

        control.nowBtn.ChooseNow(true);
    }



    private void RefreshUi()
    {
        CountrySave countrysave = GameManager.savedata.countrysave;
        countrylv.text = "等级" + countrysave.lv;
        if (isWin)
        {
            countryexp.text = "经验+" + missioninfo.rewardExp;
        }else{
            countryexp.text = "经验+" + missioninfo.failExp;
        }
        
        // The bar and label use the save as it is now, before AddExpBefore adds the mission's
        // experience.
        expbar.asProgress.value = (float)countrysave.exp / (float)countrysave.GetMineInfo().upExp * 100;
        expbar.asCom.GetChild("titleShow").text = countrysave.exp + "/" + countrysave.GetMineInfo().upExp;
        
        for (int i = 0; i < heroiconlist.Count; i++)
        {
            HeroSave herosave = null;
            // Slots past heroIdList, or whose id is 0 or less, show a null hero.
            if (i < missionsava.heroIdList.Count && missionsava.heroIdList[i] > 0)
            {
                herosave = GameManager.savedata.GetHeroSave(missionsava.heroIdList[i]);
            }
            heroiconlist[i].Refresh(herosave);
        }
    }

    private void GetReward()
    {
        CountryMissionInfo info = missioninfo;
        List<Reward> rewardList = new List<Reward>();

        // Both loops start at index 1, so the first rewardList entry is never swapped, granted or
        // shown.
        for (int i = 1; i < info.rewardList.Count; i++)
        {
            if (info.rewardList[i].type == RewardType.Chest)
            {
                ChestInfo chestinfo = GameManager.localdata.GetChestById(info.rewardList[i].id);
                // An equipment-piece chest whose quality is already fully owned is replaced with
                // chest id 1, 2 or 3, by quality. Other qualities keep their id. The change is
                // written into the info's own list.
                if (chestinfo.chestType == ChestType.EquipPiece && GameManager.savedata.HasAllEquipByQuality(chestinfo.quality))
                {
                    Debug.Log("全满了 换成铜钱宝箱");
                    switch (chestinfo.quality)
                    {
                        case Quality.Blue:
                            info.rewardList[i].id = 1;
                            break;
                        case Quality.Purple:
                            info.rewardList[i].id = 2;
                            break;
                        case Quality.Orange:
                            info.rewardList[i].id = 3;
                            break;
                    }
                }
            }
        }

        // Only a win grants rewards. A loss leaves rewardList empty, which hides every reward slot
        // below.
        if (isWin)
        {
            for (int i = 1; i < info.rewardList.Count; i++)
            {
                rewardList.Add(info.rewardList[i]);
            }
        }

        if (rewardList.Count > 0)
        {
            GameManager.GetInstance().ToGetReward( rewardList, true);
        }

        // Slot i shows reward i. Extra slots are hidden and, because foldInvisibleItems is set,
        // take no space in the list.
        for (int i = 0; i < rewardlist.Count; i++)
        {
            if (i < rewardList.Count)
            {
                rewardlist[i].gcom.visible = true;
                rewardlist[i].Refresh(rewardList[i], 1);
            }
            else
            {
                rewardlist[i].gcom.visible = false;
            }
        }

        // AppointUpBtn on the confirm button's TV button follows the info's total reward count,
        // first entry included: 0→0, 1→1, 2 or 3→2, 4→3. Larger counts leave it unchanged.
        switch (info.rewardList.Count)
        {
            case 0:
                UIManager.GetInstance().AddTvBtnG(sureBtn).AppointUpBtn = 0;
                break;
            case 1:
                UIManager.GetInstance().AddTvBtnG(sureBtn).AppointUpBtn = 1;
                break;
            case 2:
            case 3:
                UIManager.GetInstance().AddTvBtnG(sureBtn).AppointUpBtn = 2;
                break;
            case 4:
                UIManager.GetInstance().AddTvBtnG(sureBtn).AppointUpBtn = 3;
                break;
            default:
                break;
        }
    }

    public override void Show(bool b)
    {
        // Builds the UI from the country package on first use or after a dispose.
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("country", "MissionOverPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();             //新版gfairy修改的方法 

        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            // Hiding unregisters from UIControlG and disposes, so every Open goes through a
            // rebuild.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }


}
