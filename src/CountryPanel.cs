/*
 * Runs the base screen for the lord's country: two mines that fill over time, the lord's level and
 * experience bar, red dots on the mine and mission buttons, and a scene of animated soldiers and
 * heroes. Show builds the UI on demand through Init, and Init wires the buttons, hooks Update and
 * fills the scene. Open then pays any offline yield, creates the save if missing, redraws and runs
 * the mine tutorial. While the panel lives, Update credits online yield to the same save every 60
 * seconds and rechecks missions every 3 seconds. Hiding the panel disposes its UI, so the next
 * Show rebuilds everything while this singleton's fields stay as they were.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;

/// <summary>
/// 主公管理基地界面
/// </summary>
public class CountryPanel : GPanelBase
{
    /// <summary>
    /// Holds the component whose OnUpdate drives Update; it is reused when the game object already
    /// has one.
    /// </summary>
    private MonoComponent mono;
    public GObject desBtn,historyBtn,mineBtn,fightBtn,sendBtn;
    public GObject coinMineBuild,powerMineBuild,titleObj,expBarObj;
    /// <summary>
    /// Handles TV-remote or keyboard focus for the buttons registered in Init and for the back
    /// action.
    /// </summary>
    public ControlUITVG control;
    /// <summary>
    /// Static, so it lasts across panel rebuilds; GetOfflineReward clears it, and later Opens skip
    /// the offline payout while it is false.
    /// </summary>
    public static bool isFirstOpen = true;
    /// <summary>
    /// Set by Open and cleared by the next Update, so that tick credits yield without playing the
    /// +N pop-ups.
    /// </summary>
    private bool isbyopen = false;

    /// <summary>
    /// Lazily created singleton; the same object is reused after Dispose, and Show rebuilds its UI
    /// when gcom or transform is null.
    /// </summary>
    private static CountryPanel _instance;
    public static CountryPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryPanel();
        }
        return _instance;
    }

    /// <summary>
    /// Must run before any refresh method, since those read the child objects fetched here; Show
    /// calls it once per rebuilt component.
    /// </summary>
    public override void Init(FairyGUI.GComponent c)
    {
        base.Init(c);
        // A new ControlUITVG is added to each rebuilt display object, so focus state does not
        // carry over after Dispose.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        desBtn = c.GetChild("DesBtn");
        historyBtn = c.GetChild("HistoryBtn");
        mineBtn = c.GetChild("MineBtn");
        fightBtn = c.GetChild("FightBtn");
        sendBtn = c.GetChild("SendBtn");
        coinMineBuild = c.GetChild("CoinMineBuild");
        powerMineBuild = c.GetChild("PowerMineBuild");

        Debug.Log("coinMineBuild: " + coinMineBuild + "!!"+desBtn);
        Debug.Log("coinMineBuild !: " + coinMineBuild.asCom.GetChild("action"));
        // The '+N' pop-up layers start hidden; playAddCoin and playAddPower show them only while
        // their transition plays.
        coinMineBuild.asCom.GetChild("action").visible = false;
        powerMineBuild.asCom.GetChild("action").visible = false;
        titleObj = c.GetChild("title");
        expBarObj = c.GetChild("expBar");


        desBtn.onClick.Add(DesBtn);
        historyBtn.onClick.Add(HistoryBtn);
        mineBtn.onClick.Add(MineBtn);
        fightBtn.onClick.Add(FightBtn);
        sendBtn.onClick.Add(SendBtn);

        // The order added here is the order handed to refreshButtonsTable, which is not the order
        // of the onClick lines above (send comes before fight).
        var buttons = new List<TVBtnG>();
        buttons.Add(UIManager.GetInstance().AddTvBtnG(desBtn));
        buttons.Add(UIManager.GetInstance().AddTvBtnG(historyBtn));
        buttons.Add(UIManager.GetInstance().AddTvBtnG(mineBtn));
        buttons.Add(UIManager.GetInstance().AddTvBtnG(sendBtn));
        buttons.Add(UIManager.GetInstance().AddTvBtnG(fightBtn));
        control.refreshButtonsTable(buttons, buttons.Count, buttons.Count, 0, 3, 0);
        // Runs when a child panel returns here: shows this panel again, redraws it from the save
        // and reopens the notice panel.
        control.onPanelBack = () =>
        {
            gcom.visible = true;
            RefreshUi();
            CountryNoticePanel.GetInstance().Open();
        };


        // Update only runs through this hook, so the online yield and red-dot timers run only
        // while this object's component is updating.
        mono = transform.gameObject.GetComponent<MonoComponent>();
        if (mono == null)
        {
            mono = transform.gameObject.AddComponent<MonoComponent>();
        }
        mono.OnUpdate = Update;
        // Needs gcom and both mine children, so it must stay after the GetChild calls above.
        InitScene();
    }

    /// <summary>
    /// The steps run in a set order: GetOfflineReward and CreateData change the save before
    /// RefreshUi reads it, and CheckGuide may add mine stock after that. On a first run with no
    /// save, GetOfflineReward does nothing because countrysave is still null; CreateData then
    /// creates it with collect times of now.
    /// </summary>
    public void Open(bool refreshAI = false, bool showNotice = false)
    {
        isbyopen = true;
        Show(true);
        GetOfflineReward();
        CreateData();
        RefreshUi();
        CheckGuide();
        // The AI fight refresh is skipped while the tutorial holds control, so the tutorial is not
        // disturbed.
        if (refreshAI && !UIControlG.IsOnGuideControl)
        {
            CountryHistoryPanel.GetInstance().RefreshAiFight();
        }
        if (showNotice)
        {
            CountryNoticePanel.GetInstance().Open();
        }
    }

    /// <summary>
    /// Only while guide step 8 is below 3. At step 0 both mines get their full capacity added; at
    /// step 1 only power does, and coin is topped up to at least 1; at step 2 both are only topped
    /// up to 1. This gives the tutorial something to collect, and the guide is then shown.
    /// </summary>
    private void CheckGuide()
    {
        if (GameManager.savedata.account.guide[8]<3)
        {
            var minfo = GameManager.savedata.countrysave.GetMineInfo();
            if (GameManager.savedata.account.guide[8] == 0)//初始金矿
            {
                GameManager.savedata.AddCountryCoinMineMemory(minfo.coinMaxMemory);
            }else
            {
                if (GameManager.savedata.countrysave.coinMemory < 1)
                {
                    GameManager.savedata.AddCountryCoinMineMemory(1);
                }
            }
            if (GameManager.savedata.account.guide[8] <=1)//初始力矿
            {
                GameManager.savedata.AddCountryPowerMineMemory(minfo.powerMaxMemory);
            }
            else
            {
                if (GameManager.savedata.countrysave.powerMemory < 1)
                {
                    GameManager.savedata.AddCountryPowerMineMemory(1);
                }
            }
            RefreshUi();

            GuideCountry.GetInstance().Show(true);
        }
    }

    private void DesBtn()
    {
        CountryNotePanel.GetInstance().Show(true);
    }

    private void HistoryBtn()//跳转到普通战斗报告界面
    {
        CountryHistoryPanel.GetInstance().Open(false);
    }

    private void MineBtn()
    {
        BuildingPanel.GetInstance().Open();
    }

    /// <summary>
    /// During guide step 9 at value 0, this switches the shared guide flag on before the fight
    /// panel opens. Touch input is stopped here, and the fight panel opens only from the cloud
    /// transition's callback.
    /// </summary>
    private void FightBtn()
    {
        if (GameManager.savedata.account.guide[9] == 0)
        {
            UIControlG.IsOnGuideControl = true;
        }
        control.StopReceivingTouch = true;
        CloudPanel.GetInstance().Refresh(() => {
            CountryFightPanel.GetInstance().Open(false);
        });
    }

    private void SendBtn()//跳转到任务攻打界面
    {
        MissionPanel.GetInstance().Open();
    }

    /// <summary>
    /// refresh主公府等级 经验进度条
    /// </summary>
    public void RefreshUi()
    {
        if (GameManager.savedata.countrysave==null)
        {
            return;
        }
        var save = GameManager.savedata.countrysave;
        var info = save.GetMineInfo();

        titleObj.text = "主公府等级：" + save.lv;
        SetControllerState("c1", info.countryIcon - 1);

        // The last entry's id in countryminelist is taken as the top level. Below it the bar shows
        // exp against upExp, e.g. 30/120 gives 25; at the top the isFull state is used and the bar
        // is not updated.
        if (save.lv < GameManager.localdata.countryminelist[GameManager.localdata.countryminelist.Count - 1].id) 
        {
            expBarObj.asCom.GetChild("text").text = save.exp + "/" + info.upExp;
            expBarObj.asProgress.value = ((double)save.exp / (double)info.upExp) * 100;
        }else//表示主公府最高级了
        {
            SetControllerState("isFull", 1);
        }
        // Both mine views and then the red dots are redrawn, because the level change can alter
        // capacity and icons.
        refreshCoinMineBuild();
        refreshPowerMineBuild();

        RefreshredpointByOpen();

    }

    /// <summary>
    /// Shows the coin stock truncated to an int over its capacity, sets the fill percentage (e.g.
    /// 45 of 180 gives 25) and picks the icon. The smoke effect shows only while the stock is not
    /// exactly at capacity. It mirrors the same refresh into BuildingPanel when that panel is
    /// visible.
    /// </summary>
    private void refreshCoinMineBuild()
    {
        var save = GameManager.savedata.countrysave;
        var info = save.GetMineInfo();

        coinMineBuild.text = "[color=#FFFFFF,#FFD500]" + (int)save.coinMemory + "/" + info.coinMaxMemory + "[/color]";
        coinMineBuild.asCom.GetChild("des").asProgress.value = ((double)save.coinMemory / (double)info.coinMaxMemory) * 100;
        coinMineBuild.icon = "ui://countryres/" + info.coinIcon;
        if (save.coinMemory == info.coinMaxMemory)
        {
            coinMineBuild.asCom.GetChild("fx").visible = false;
        }
        else
        {
            coinMineBuild.asCom.GetChild("fx").visible = true;
        }

        if (BuildingPanel.GetInstance().isOnVisible())
        {
            BuildingPanel.GetInstance().refreshCoinMineBuild();
        }
    }

    /// <summary>
    /// Same as refreshCoinMineBuild, applied to the power mine's stock, capacity, icon and smoke
    /// effect.
    /// </summary>
    private void refreshPowerMineBuild()
    {
        var save = GameManager.savedata.countrysave;
        var info = save.GetMineInfo();

        powerMineBuild.text = "[color=#FFFFFF,#FFD500]" + (int)save.powerMemory + "/" + info.powerMaxMemory + "[/color]";
        powerMineBuild.asCom.GetChild("des").asProgress.value = ((double)save.powerMemory / (double)info.powerMaxMemory) * 100;
        powerMineBuild.icon = "ui://countryres/" + info.powerIcon;
        if (save.powerMemory == info.powerMaxMemory)
        {
            powerMineBuild.asCom.GetChild("fx").visible = false;
        }
        else
        {
            powerMineBuild.asCom.GetChild("fx").visible = true;
        }
        if (BuildingPanel.GetInstance().isOnVisible())
        {
            BuildingPanel.GetInstance().refreshPowerMineBuild();
        }
    }

    /// <summary>
    /// Does nothing for zero or negative counts. Otherwise it shows the pop-up with the coin icon
    /// and the count, and hides it again when transition t0 ends. The same count is also played on
    /// BuildingPanel when that panel is visible.
    /// </summary>
    private void playAddCoin(int getcount)
    {
        if (coinMineBuild != null)
        {
            if (getcount > 0)
            {
                coinMineBuild.asCom.GetChild("action").visible = true;
                coinMineBuild.asCom.GetChild("action").asCom.GetChild("text").text = "<img src='ui://Lib/UI_zjm_tqb' width='30' height='30'/>+" + getcount;
                coinMineBuild.asCom.GetChild("action").asCom.GetTransition("t0").Play(() =>//播放结束回调
                {
                    coinMineBuild.asCom.GetChild("action").visible = false;
                });
                if (BuildingPanel.GetInstance().isOnVisible())
                {
                    BuildingPanel.GetInstance().playAddCoin(getcount);
                }
            }
        }
    }


    /// <summary>
    /// Power version of playAddCoin, using the power icon image in the pop-up.
    /// </summary>
    private void playAddPower(int getcount)
    {
        if (powerMineBuild != null)
        {
            if (getcount > 0)
            {
                powerMineBuild.asCom.GetChild("action").visible = true;
                powerMineBuild.asCom.GetChild("action").asCom.GetChild("text").text = "<img src='ui://Lib/UI_zjm_tlb' width='30' height='30'/>+" + getcount;
                powerMineBuild.asCom.GetChild("action").asCom.GetTransition("t0").Play(() =>//播放结束回调
                {
                    powerMineBuild.asCom.GetChild("action").visible = false;
                });
                if (BuildingPanel.GetInstance().isOnVisible())
                {
                    BuildingPanel.GetInstance().playAddPower(getcount);
                }
            }
        }
    }

    //收矿 存收矿时间单位进数据库
    public int TakeCoinMine()
    {
         // Collects nothing and returns 0 when there is no save or the stock is 0 or less.
         // Otherwise it returns what the save's take method gives and redraws the coin mine view.
         if (GameManager.savedata.countrysave != null && GameManager.savedata.countrysave.coinMemory > 0)
         {
            int coin =  GameManager.savedata.TakeCountryCoinMineMemory();
            refreshCoinMineBuild();
            return coin;
        }
        return 0;
    }

    /// <summary>
    /// Power version of TakeCoinMine; returns 0 without a save or with no stock.
    /// </summary>
    public int TakePowerMine()
    {
        if (GameManager.savedata.countrysave != null && GameManager.savedata.countrysave.powerMemory > 0)
        {
            int power = GameManager.savedata.TakeCountryPowerMineMemory();
            refreshPowerMineBuild();
            return power;
        }
        return 0;
    }



    /// <summary>
    /// Time up to which online yield has been credited. MinValue means not started, and the first
    /// Update sets it to now. It is public and kept across panel rebuilds.
    /// </summary>
    public DateTime lastGetTime = DateTime.MinValue;
    private float checkMissionTime = 3;//3秒检查一次理论优化点
    private int onlineRefreshTime = 60;//60秒刷新一次矿数据 会受到当前场景时间影响及一些特殊修改影响，local_tick时间 为60秒
    /// <summary>
    /// Runs every frame while the save exists. Its two timers are a 3 s countdown for the mission
    /// red dot and whole 60 s steps for crediting mine yield.
    /// </summary>
    private void Update()
    {
        if (GameManager.savedata.countrysave != null)
        {
            bool isUsecrettool = false;
            if (isbyopen)
            {
                isUsecrettool = true;
             
                isbyopen = false;
            }
            if (lastGetTime == DateTime.MinValue)
            {
                lastGetTime = DateTime.Now;
                Debug.Log("初始化lastGetTime");
            }
            checkMissionTime -= Time.deltaTime;
            if (checkMissionTime<0)
            {
                RefreshMissionredpoint();
                checkMissionTime = 3;
            }

            if (lastGetTime != DateTime.MinValue)
            {
                var ts = DateTime.Now - lastGetTime;

                // Example: 150 s since lastGetTime gives minute 2 and a remainder of 30.
                // lastGetTime is moved to now minus 30 s, so the partial minute is kept for the
                // next tick.
                if (ts.TotalSeconds >= 1 && ts.TotalSeconds >= onlineRefreshTime)//ts.TotalSeconds >= 1防止 开启秘密工具刷新时间导致 表现错误  不过建议 60秒刷新固定一次
                {
                    int minute = (int)ts.TotalSeconds / onlineRefreshTime;
                    int ytime = (int)ts.TotalSeconds % onlineRefreshTime;
                    lastGetTime = DateTime.Now.AddSeconds(-ytime);
                    var info = GameManager.savedata.countrysave.GetMineInfo();
                    //1分钟增加coin data
                    float getcount = onlineRefreshTime * minute / 3600f * info.coinSpeed;
                    var tempcoin1 = GameManager.savedata.countrysave.coinMemory;
                    GameManager.savedata.AddCountryCoinMineMemory(getcount);
                    // The count shown is the change in the whole part of the stock. It is taken
                    // after the save's add method has run, so fractions build up quietly: 10.7 to
                    // 11.2 shows +1, and 10.2 to 10.9 shows nothing and skips the redraw.
                    int coinadd = (int)GameManager.savedata.countrysave.coinMemory - (int)tempcoin1;
                    Debug.Log("结算在线coin getcount：" + getcount + " | add:" + coinadd);
                    if (coinadd >= 1)
                    {
                        if (!isUsecrettool)
                        {
                            playAddCoin(coinadd);
                        }
                        refreshCoinMineBuild();
                    }

                    //1分钟增加power data
                    float getcount1 = onlineRefreshTime * minute / 3600f * info.powerSpeed;
                    var temppower1 = GameManager.savedata.countrysave.powerMemory;
                    GameManager.savedata.AddCountryPowerMineMemory(getcount1);
                    int poweradd = (int)GameManager.savedata.countrysave.powerMemory - (int)temppower1;
                    Debug.Log("结算在线power getcount：" + getcount1 + " | poweradd:" + poweradd);
                    if (poweradd >= 1)
                    {
                        if (!isUsecrettool)
                        {
                            playAddPower(poweradd);
                        }
                        refreshPowerMineBuild();
                    }
                    //redpoint coin
                    if (GameManager.savedata.account.guide[8] >= 3)
                    {
                        if (tempcoin1 == info.coinMaxMemory || temppower1 == info.powerMaxMemory)
                        {
                            mineBtn.asCom.GetController("redpoint").selectedIndex = 1;
                        }
                        else
                        {
                            mineBtn.asCom.GetController("redpoint").selectedIndex = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 界面打开时刷新矿的红点和任务的红点
    /// </summary>
    private void RefreshredpointByOpen()
    {
        // Updates both button dots from the current save. RefreshUi calls it, so the dots are
        // right as soon as the panel is drawn.
        RefreshMineRedPoint();
        RefreshMissionredpoint();
    }

    //提供给外界方便处理数据，减少update逻辑
    public bool RefreshMineRedPointOut()
    {
        bool isFull = false;
        if (GameManager.savedata.account.guide[8] >= 3)
        {
            var minesave = GameManager.savedata.countrysave;
            if (minesave != null)
            {
                var info = GameManager.savedata.countrysave.GetMineInfo();
                // Unlike RefreshMineRedPoint, this projects yield from the saved collect times, so
                // it can be called while the panel's own Update is not running. A time that can't
                // be read counts as now.
                DateTime getTime;
                TimeSpan ts = DateTime.Now - (DateTime.TryParse(minesave.coinMineGetTime, out getTime) ? getTime : DateTime.Now);
                int lastminute = (int)ts.TotalSeconds / onlineRefreshTime;//单位分 当次的计算值 1秒*1秒  ts.TotalSeconds;//秒数  
                     // Example: a collect time 610 s ago gives 10 whole minutes;
                     // 60*10/3600*coinSpeed at speed 360 adds 60 to the stored coin. The result is
                     // only returned and no dot is changed.
                     float getcount = (float)onlineRefreshTime * lastminute / 3600f * info.coinSpeed;
                float tempcoin = minesave.coinMemory + getcount;
  
                ts = DateTime.Now - (DateTime.TryParse(minesave.powerMineGetTime, out getTime) ? getTime : DateTime.Now);
                lastminute = (int)ts.TotalSeconds / onlineRefreshTime;
                float getcount1 = (float)onlineRefreshTime * lastminute / 3600f * info.powerSpeed;
                float temppower = minesave.powerMemory + getcount1;

                // Full means either mine's projection reaches its capacity; before guide step 8
                // reaches 3 this always returns false.
                if (tempcoin >= info.coinMaxMemory || temppower >= info.powerMaxMemory)
                {
                    isFull = true;
                }
                else
                {
                    isFull = false;
                }
            }
        }
        return isFull;
    }
    /// <summary>
    /// Same test as RefreshMineRedPointOut, but with the time since lastGetTime, and it also sets
    /// the mine button's dot.
    /// </summary>
    public bool RefreshMineRedPoint()
    {
        bool isFull = false;
        if (GameManager.savedata.account.guide[8] >= 3)
        {
            var minesave = GameManager.savedata.countrysave;
            if (minesave != null)
            {
                var info = GameManager.savedata.countrysave.GetMineInfo();

                // Projects only the yield not yet credited by Update since lastGetTime, so the dot
                // can show full before the next tick writes it; none before the first Update stamps it.
                TimeSpan ts = lastGetTime == DateTime.MinValue ? TimeSpan.Zero : DateTime.Now - lastGetTime;

                // Example: 130 s since lastGetTime gives 2 whole minutes, so coinSpeed 600
                // projects 20 more on top of the stored stock.
                int lastminute = (int)ts.TotalSeconds / onlineRefreshTime;//单位分 当次的计算值 1秒*1秒  ts.TotalSeconds;//秒数  
                float getcount = (float)onlineRefreshTime*lastminute / 3600f * info.coinSpeed;
                float tempcoin = minesave.coinMemory + (getcount > 0 ? getcount : 0);
              
                lastminute = (int)ts.TotalSeconds / onlineRefreshTime;
                getcount = (float)onlineRefreshTime * lastminute / 3600f * info.powerSpeed;
                float temppower = minesave.powerMemory + (getcount > 0 ? getcount : 0);

                if (tempcoin >= info.coinMaxMemory || temppower >= info.powerMaxMemory)
                {
                    isFull = true;
                }
                else
                {
                    isFull = false;
                }
            }
        }
        if (isFull)
        {
            // The dot is only set while the UI exists, so this can be called after Dispose and
            // still return the result.
            if (transform != null && mineBtn != null)
            {
                mineBtn.asCom.GetController("redpoint").selectedIndex = 1;
            }
        }
        else
        {
            if (transform != null && mineBtn != null)
            {
                mineBtn.asCom.GetController("redpoint").selectedIndex = 0;
            }
        }
        return isFull;
    }

    /// <summary>
    /// Returns true at the first saved mission in state 2, or in state 1 whose beginTime is at
    /// least needTime minutes old (e.g. needTime 30 needs 1800 s). It also sets the send button's
    /// dot. Before guide step 8 reaches 3, or with no save or no missions, it returns false.
    /// </summary>
    public bool RefreshMissionredpoint()
    {
        bool canTake = false;
        if (GameManager.savedata.account.guide[8] >= 3)
        {
            if (GameManager.savedata.countrysave != null)
            {
                for (int i = 0; i < GameManager.savedata.countrymissionsaves.Count; i++)
                {
                    CountryMissionSave item = GameManager.savedata.countrymissionsaves[i];
                    if (item != null)
                    {
                        if (item.state == 2)
                        {
                            canTake = true;
                            break;
                        }else if (item.state == 1)
                        {
                            int miniute = item.GetInfo().needTime;
                            if((DateTime.Now - item.beginTime).TotalSeconds >= miniute * 60)
                            {
                                canTake = true;
                                break;
                            }
                        }
                    }
                    // Only reached when no earlier mission matched, since a match breaks out
                    // before this check.
                    if (i == GameManager.savedata.countrymissionsaves.Count-1)//如果循环到最后都没找到那就没有可领的奖励了
                    {
                        canTake = false;
                    }
                }
            }
        }

        if (canTake)
        {
            if (transform != null && sendBtn != null)
            {
                sendBtn.asCom.GetController("redpoint").selectedIndex = 1;
            }
        }
        else
        {
            if (transform != null && sendBtn != null)
            {
                sendBtn.asCom.GetController("redpoint").selectedIndex = 0;
            }
        }
        return canTake;
    }


    /// <summary>
    /// Set from the coin mine's saved collect time during the offline payout; it is left at
    /// MinValue when that time is empty or "0".
    /// </summary>
    public DateTime LastOnlieTime = DateTime.MinValue;
    //计算离线奖励
    public void GetOfflineReward()
    {
        Debug.Log("isFirstOpen:"+isFirstOpen);
        if (isFirstOpen && GameManager.savedata.countrysave != null)
        {
            isFirstOpen = false;

            #region 金矿
            string lasttime = GameManager.savedata.countrysave.coinMineGetTime;
            if (lasttime != string.Empty && lasttime != "0")
            {
                DateTime _lasttime;
                if (!DateTime.TryParse(lasttime, out _lasttime))
                {
                    _lasttime = DateTime.Now;
                }
                LastOnlieTime = _lasttime;
                // Whole minutes since the saved collect time; a clock set back, a time that can't be
                // read or under one minute offline still pays one minute.
                int minute = (int)(DateTime.Now - _lasttime).TotalMinutes;
                if (minute <= 0)
                {
                    minute = 1;
                }
                Debug.Log("离线分钟coin ：" + minute);

                if (minute > 0)
                {
                    var info = GameManager.savedata.countrysave.GetMineInfo();
                    float getcount = minute / 60f * info.coinSpeed;
                    Debug.Log("离线奖励coin getcount:" + getcount);
                    var tempcoin = GameManager.savedata.countrysave.coinMemory;
                    GameManager.savedata.AddCountryCoinMineMemory(getcount);
                    int coinadd = (int)GameManager.savedata.countrysave.coinMemory - (int)tempcoin;

                    // The view is redrawn only when the panel's object exists and is active,
                    // because Open calls this right after Show.
                    if (transform != null && transform.gameObject.activeSelf)
                    {
                        refreshCoinMineBuild();
                    }
                }
            }
            #endregion
            #region 力矿
            string lasttime1 = GameManager.savedata.countrysave.powerMineGetTime;
            if (lasttime1 != string.Empty && lasttime1 != "0")
            {
                DateTime _lasttime1;
                if (!DateTime.TryParse(lasttime1, out _lasttime1))
                {
                    _lasttime1 = DateTime.Now;
                }
                int minute = (int)(DateTime.Now - _lasttime1).TotalMinutes;
                if (minute <= 0)
                {
                    minute = 1;
                }
                Debug.Log("离线分钟power ：" + minute);
                if (minute > 0)
                {
                    var info = GameManager.savedata.countrysave.GetMineInfo();
                    float getcount = minute / 60f * info.powerSpeed;
                    Debug.Log("离线奖励power getcount:" + getcount);
                    var tempcoin = GameManager.savedata.countrysave.powerMemory;
                    GameManager.savedata.AddCountryPowerMineMemory(getcount);
                    int poweradd = (int)GameManager.savedata.countrysave.powerMemory - (int)tempcoin;

                    if (transform != null && transform.gameObject.activeSelf)
                    {
                        refreshPowerMineBuild();
                    }
                }
            }
            #endregion
        }
    }


    /// <summary>
    /// 初始时创建数据
    /// </summary>
    void CreateData()
    {
        if (GameManager.savedata.countrysave == null)
        {
            Debug.Log("第一次打开时创建数据 :" + DateTime.Now.ToString());

            CountrySave info = new CountrySave();

            info.lv = 1;
            info.exp = 0;

            // Collect times are stored as local DateTime strings and are parsed back with
            // DateTime.TryParse, so they use the same culture format.
            info.coinMineGetTime = DateTime.Now.ToString();
            info.coinMemory = 0;
            info.powerMineGetTime = DateTime.Now.ToString();
            info.powerMemory = 0;
            info.dataInitTime = DateTime.Now;

            info.hasDiamondMission = 0;

            GameManager.savedata.UpdateCountrySave(info);
        }
    }

    //初始化视图
    void InitScene()
    {
        // Attaches a smoke effect instance to each mine's fx graph; the refresh methods show or
        // hide it.
        powerMineBuild.asCom.GetChild("fx").asGraph.SetNativeObject(new GoWrapper(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("sgry/fx/ui/smoke01"))));
        coinMineBuild.asCom.GetChild("fx").asGraph.SetNativeObject(new GoWrapper(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("sgry/fx/ui/smoke02"))));
        Queue<Vector3> queue = new Queue<Vector3>();
        queue.Enqueue(new Vector3(489, 345, 0));
        queue.Enqueue(new Vector3(447, 345, 0));
        queue.Enqueue(new Vector3(639, 345, 0));
        queue.Enqueue(new Vector3(676, 345, 0));
        while (queue.Count > 0)
        {
            // The sign of the x scale sets the facing direction. Counts of 3 and 2 left after
            // Dequeue give +100, and counts of 1 and 0 give -100, so the first two soldiers face
            // one way and the last two are mirrored.
            InitSkeleton("soldier01", queue.Dequeue(), new Vector3(100 * (queue.Count >= 2 ? 1 : -1), 100, 100));
        }
        InitSkeleton("soldier04", new Vector3(400, 345, 0), new Vector3(100, 100, 100));
        InitSkeleton("soldier04", new Vector3(723, 345, 0), new Vector3(-100, 100, 100));
        queue.Enqueue(new Vector3(520, 285, 0));
        queue.Enqueue(new Vector3(609, 285, 0));
        while (queue.Count > 0)
        {
            // Of these two, the first (count 1 left) faces one way and the second (count 0) is
            // mirrored.
            InitSkeleton("soldier02", queue.Dequeue(), new Vector3(100 * (queue.Count >= 1 ? 1 : -1), 100, 100));
        }
        InitCountryRole("soldier0" + UnityEngine.Random.Range(1, 6), new Vector3(850, 550, 0), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERMOVE);

        InitCountryRole("soldier0" + UnityEngine.Random.Range(1, 6), new Vector3(500, 520, 0), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERMOVE);
        List<int> countryNotInMission = GameManager.savedata.GetHeroCanuseInCountry();

        // Up to three heroes appear: one always when the list is not empty, one more half of the
        // time, and a last one if any heroes remain.
        if (countryNotInMission.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, countryNotInMission.Count);
            CountryRole role = InitCountryRole("hero0" + countryNotInMission[index], new Vector3(788, 518, 0), new Vector3(65, 65, 65), countryNotInMission[index], CountryRoleType.HEROMOVE);
            rolelist.Add(role);
            countryNotInMission.RemoveAt(index);
        }

        // A half chance of a scene on the left; inside it, a standing hero or a
        // soldier-versus-enemy fight with an attacking hero, each with a half chance.
        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            if (countryNotInMission.Count > 0)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    int index = UnityEngine.Random.Range(0, countryNotInMission.Count);
                    CountryRole role = InitCountryRole("hero0" + countryNotInMission[index], new Vector3(150, 495, 0), new Vector3(65, 65, 65), countryNotInMission[index], CountryRoleType.HEROSTAND);
                    rolelist.Add(role);
                    countryNotInMission.RemoveAt(index);
                }
                else
                {
                    InitCountryRole("soldier0" + UnityEngine.Random.Range(1, 6), new Vector3(210, 510, 0), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERATTACK);
                    InitCountryRole("soldier" + UnityEngine.Random.Range(6, 11).ToString("00"), new Vector3(120, 500, 0), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERBAD);
                    int index = UnityEngine.Random.Range(0, countryNotInMission.Count);
                    CountryRole role = InitCountryRole("hero0" + countryNotInMission[index], new Vector3(210, 485, 0), new Vector3(65, 65, 65), countryNotInMission[index], CountryRoleType.HEROATTACK);
                    // The attacking hero is mirrored so it faces the enemy soldier placed to its
                    // left at x 120.
                    role.skeleton.skeleton.flipX = true;
                    rolelist.Add(role);
                    countryNotInMission.RemoveAt(index);
                }
            }
        }
        InitCountryRole("soldier0" + UnityEngine.Random.Range(1, 6), new Vector3(700, 490, 0), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERMOVE);
        InitCountryRole("soldier0" + UnityEngine.Random.Range(1, 6), new Vector3(1000, 490, 0), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERMOVE);
        if (countryNotInMission.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, countryNotInMission.Count);
            CountryRole role = InitCountryRole("hero0" + countryNotInMission[index], new Vector3(488, 478, 0), new Vector3(65, 65, 65), countryNotInMission[index], CountryRoleType.HEROMOVE);
            rolelist.Add(role);
            countryNotInMission.RemoveAt(index);
        }
    }

    /// <summary>
    /// Adds a 10x10 graph with its pivot at the bottom centre, so the position given is where the
    /// feet stand. The x is offset by 5 and the y by 10. Graphs lower than y 400 are layered just
    /// above the child n36. The prefab's hp child is moved under the skeleton, and the skeleton is
    /// wrapped into the graph. The rest of the instanced prefab is then destroyed.
    /// </summary>
    SkeletonAnimation InitSkeleton(string n,Vector3 pos,Vector3 scale)
    {
        var g = new GGraph();
        g.SetSize(10, 10);
        g.SetPivot(0.5f, 1);
        gcom.AddChild(g);
        if (pos.y>400)
        {
            gcom.SetChildIndex(g, gcom.GetChildIndex(gcom.GetChild("n36")) + 1);
        }
        g.SetPosition(pos.x + g.size.x * 0.5f, pos.y + g.size.y * 1, 0f);
        var _go = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("sgry/" + n));
        SkeletonAnimation skeleton = _go.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
        _go.transform.FindChild("hp").parent = skeleton.transform;
        skeleton.transform.localScale = scale;
        // GoWrapper takes the skeleton object as its own child, so destroying the rest of the
        // prefab afterwards leaves the skeleton alive.
        g.SetNativeObject(new GoWrapper(skeleton.gameObject));
        GameObject.Destroy(_go);
        return skeleton;
    }

    /// <summary>
    /// Builds the graph and skeleton the same way as InitSkeleton, but always places it just above
    /// n36 whatever its y. It then gives the graph, id, role type and skeleton to a new CountryRole
    /// through Init.
    /// </summary>
    CountryRole InitCountryRole(string n, Vector3 pos, Vector3 scale, int id,CountryRoleType type)
    {
        var g = new GGraph();
        g.SetSize(10, 10);
        g.SetPivot(0.5f, 1);
        gcom.AddChild(g);
        gcom.SetChildIndex(g, gcom.GetChildIndex(gcom.GetChild("n36"))+1);
        g.SetPosition(pos.x + g.size.x * 0.5f, pos.y + g.size.y * 1, 0f);
        var _go = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("sgry/" + n));
        SkeletonAnimation skeleton = _go.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
        _go.transform.FindChild("hp").parent = skeleton.transform;
        skeleton.transform.localScale = scale;
        g.SetNativeObject(new GoWrapper(skeleton.gameObject));
        GameObject.Destroy(_go);
        CountryRole role = new CountryRole();
        role.Init(g,id, type,skeleton);
        return role;
    }

    /// <summary>
    /// Holds only the hero roles made in InitScene.
    /// </summary>
    List<CountryRole> rolelist = new List<CountryRole>();


    #region method
    /// <summary>
    /// When the component is gone, Show loads both UI packages, creates the panel full screen and
    /// runs Init before the base class shows it. Showing hides the main menu, switches to the
    /// country music and registers with UIControlG. Hiding switches the music back, unregisters,
    /// unloads both packages and disposes the panel, so the next Show(true) builds it again.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/country");//国战
            UIPackage.AddPackage("ui/countryres");//国战

            GComponent con = UIPackage.CreateObject("country", "CountryPanel").asCom;
            GRoot.inst.AddChild(con);
            Init(con);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            MainMenu.GetInstance().gcom.visible = false;
            AudioManager.GetInstance().ChangeBGM("country");
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            AudioManager.GetInstance().ChangeBGM("main");
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/country");//国战
            UIPackage.RemovePackage("ui/countryres");//国战
            Dispose();
        }
    }
    #endregion
}
