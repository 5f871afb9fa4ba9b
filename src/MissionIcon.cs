/*
 * Drives one mission slot card. Init binds the card's child widgets, four hero portraits and a
 * TV-navigation button, then sets update as the per-frame callback of a MonoComponent on the same
 * GameObject. Refresh redraws the card from a CountryMissionSave according to its state. For a
 * state-1 save, update rewrites the countdown and progress bar each frame; once the needed time
 * has passed it switches the save to state 2, persists it and calls Refresh. Clicks and TV focus
 * go to the onclick and onchoose delegates, which the owning panel assigns.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using System;

public class MissionIcon :GPanelBase {

    MonoComponent mono;

    GObject name, bar, exptext, lvText, fightpowertext,powerBg, conditiontext, timetext;

    /// <summary>
    /// Last save passed to Refresh. update reads it every frame, and the owning panel also reads
    /// and replaces it.
    /// </summary>
    public CountryMissionSave save;

    List<HeroIcon> heroiconlist = new List<HeroIcon>();

    /// <summary>
    /// One-based slot position, assigned by the owner before Init. Refresh uses slot 1 for the
    /// guide timing label.
    /// </summary>
    public int tvIndex;
    public TVBtnG tvbtn;

    /// <summary>
    /// Both delegates are read only when the event fires, so they can be assigned after Init.
    /// </summary>
    public Action onchoose;
    public Action onclick;

    public override void Init(GComponent c)
    {
        base.Init(c);

        tvbtn = UIManager.GetInstance().AddTvBtnG(c);
        tvbtn.tvonchoose = onChoose;

        gcom.onClick.Add(onClick);

        name = c.GetChild("name");
        bar = c.GetChild("bar");
        exptext = c.GetChild("exptext");
        lvText = c.GetChild("lvText");
        fightpowertext = c.GetChild("fightpowertext");
        powerBg = c.GetChild("powerBg");
        conditiontext = c.GetChild("conditiontext");
        timetext = c.GetChild("timetext");

        heroiconlist.Clear();
        // Four portrait slots are bound to children heroicon1 to heroicon4. Index is one-based to
        // match those names.
        for (int i = 0; i < 4; i++)
        {
            HeroIcon heroicon = new HeroIcon();
            heroicon.Index = i + 1;
            heroicon.Init(c.GetChild("heroicon" + (i + 1)).asCom);
            heroiconlist.Add(heroicon);
            heroiconlist[i].gcom.GetController("showName").selectedIndex = 1;
        }

        // An existing MonoComponent is reused, so a repeated Init does not add a second one.
        mono = transform.gameObject.GetComponent<MonoComponent>();
        if (mono == null)
        {
            mono = transform.gameObject.AddComponent<MonoComponent>();
        }
        mono.OnUpdate = update;
    }

    
    public void Refresh(CountryMissionSave _save)
    {
        // The component may already be disposed when the owner refreshes. In that case nothing is
        // touched, not even save.
        if (transform == null)
        {
            return;
        }
        save = _save;
        CountryMissionInfo info = save.GetInfo();
        name.text = info.name;
        // State 0 returns early. It shows the recommendation, condition and duration, and leaves
        // the hero portraits as they were.
        if (save.state == 0)
        {
            SetControllerState("c1", 0);
            fightpowertext.text = "推荐战力：[color=#F75659]" + info.fightPower + "[/color]";
            // Places the background 10 units left of the power text's current x.
            powerBg.position = new Vector3(fightpowertext.position.x-10, powerBg.position.y, powerBg.position.z);
            conditiontext.text = info.GetConditionDes();
            if (tvIndex == 1 && UIControlG.IsOnGuideControl && info.difficulty == 1)
            {
                timetext.text = "10秒钟";
            }
            else if (info.needTime >= 60)
            {
                // needTime is in minutes: 135 gives 2 hours 15 minutes, and 45 gives a
                // minutes-only label.
                timetext.text = info.needTime / 60 + "小时" + info.needTime % 60 + "分钟";
            }
            else
            {
                timetext.text = info.needTime + "分钟";
            }
            return;
        }
        else if (save.state == 1)
        {
            SetControllerState("c1", 1);
        }
        else if (save.state == 2)
        {
            SetControllerState("c1", 2);
            bar.asProgress.value = 100;
            bar.asCom.GetChild("text").text = "[color=#FFFFFF,#FFD500]已完成[/color]";
        }
        else if (save.state == -1)
        {
            // State -1 shows a full bar with a zero countdown.
            SetControllerState("c1", 2);
            bar.asProgress.value = 100;
            bar.asCom.GetChild("text").text = "0:0:0";
        }

        // Slots beyond heroIdList, or whose id is 0 or less, get a null HeroSave.
        for (int i = 0; i < heroiconlist.Count; i++)
        {
            
            HeroSave herosave = null;
            if (i < save.heroIdList.Count && save.heroIdList[i] > 0)
            {
                herosave = GameManager.savedata.GetHeroSave(save.heroIdList[i]);
            }
            HeroIcon heroicon = heroiconlist[i];
            heroicon.Refresh(herosave);
        }
    }

    void update()
    {
        // Only in-progress saves are polled. needTime is in minutes, hence the factor of 60.
        if (save != null && save.state == 1)
        {

            int needtime = save.GetInfo().needTime;
            TimeSpan timesp = DateTime.Now - save.beginTime;
            if (timesp.TotalSeconds >= needtime * 60)
            {
                Debug.Log("任务完成");
                save.state = 2;
                GameManager.savedata.saveCountryMission(save);
                // Refresh now takes the state-2 branch, so later frames skip this block.
                Refresh(save);
            }
            else
            {
                //计算进度
                if (transform != null)
                {
                    // If the begin time is later than the current clock, the bar stays empty.
                    if (timesp.TotalSeconds < 0)
                    {
                        Debug.Log("当前时间小于任务开始时间");
                        bar.asProgress.value = 0;
                    }
                    else
                    {
                        if (GuideCountry.GetInstance().guideOver == false)
                        {
                            //转圈圈
                            double guideNeedTime = needtime * 60 - timesp.TotalSeconds;
                            // While the guide is not over, the bar maps the last ten seconds
                            // remaining onto 0–100. For example, 4 seconds left gives
                            // (10-4)/10*100 = 60.
                            bar.asProgress.value = (10 - guideNeedTime)/10 * 100;
                        }
                        else
                        {
                            bar.asProgress.value = (timesp.TotalSeconds) / (needtime * 60) * 100;
                        }
                        
                    }


                    // Splits the remaining seconds into hh:mm:ss. For example, needTime 90 with
                    // 1000.4 seconds elapsed gives 5400-1000 = 4400, shown as 01:13:20.
                    int lessSec = needtime * 60 - (int)timesp.TotalSeconds;
                    int hour = lessSec / 3600;
                    int min = (lessSec % 3600) / 60;
                    int sec = (lessSec % 60);

                    bar.asCom.GetChild("text").text = "[color=#FFFFFF,#FFD500]" + (hour < 10 ? "0" : string.Empty) + hour + ":"
                        + (min < 10 ? "0" : string.Empty) + min + ":"
                        + (sec < 10 ? "0" : string.Empty) + sec + "[/color]";
                }
            }
        }
    }

    #region control
    void onChoose()
    {
        if (onchoose != null)
        {
            onchoose();
        }
    }


    void onClick()
    {
        if (onclick != null)
        {
            onclick();
        }
    }
    #endregion

}
