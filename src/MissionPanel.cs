/*
 * Hosts the dispatch-mission board of missionCount slots. Each slot is a MissionIcon backed by the
 * CountryMissionSave with the same one-based index. Open builds the UI if needed, creates saves
 * through RefreshData when fewer than missionCount exist, and redraws every slot. A click acts on
 * the slot's state: 0 opens the detail panel to send heroes, 1 shows a notice, 2 rolls success,
 * opens MissionOverPanel and replaces the slot, and -1 replaces it. randomMission draws
 * replacements and limits diamond-reward missions with a flag that onNextDay clears.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FairyGUI;

public class MissionPanel : GPanelBase
{
    GList list;

    private static MissionPanel _instance;
    /// <summary>
    /// Slot count. Init sizes the list with it, and Open and RefreshData compare and loop against
    /// it.
    /// </summary>
    public static int missionCount = 3;

    public List<MissionIcon> iconlist = new List<MissionIcon>();
    public static MissionPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MissionPanel();
        }
        return _instance;
    }



    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(this.Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);

        list = c.GetChild("scaler").asCom.GetChild("list").asList;

        List<TVBtnG> icontvbtnList = new List<TVBtnG>();

        // Setting numItems creates the list children that the loop then binds.
        list.numItems = MissionPanel.missionCount;
        iconlist.Clear();
        for (int i = 0; i < list.numItems; i++)
        {
            // icon is declared inside the loop, so each click lambda captures its own slot.
            MissionIcon icon = new MissionIcon();
            icon.tvIndex = i + 1;
            icon.Init(list.GetChildAt(i).asCom);
            iconlist.Add(icon);
            icontvbtnList.Add(icon.tvbtn);
            icon.onclick = () =>
            {
                onClickMisssionIcon(icon);
            };
        }



        // The slots form one column, one row per slot.
        control.refreshButtonsTable(icontvbtnList, icontvbtnList.Count, 1, icontvbtnList.Count);

        // When ControlUITVG invokes onPanelBack, the panel is made visible again.
        control.onPanelBack = () =>
        {
            gcom.visible = true;
        };
    }



    public void Open()
    {
        Show(true);
        // Missing saves are created only here. Once every slot has a save, Open just redraws.
        if (GameManager.savedata.countrymissionsaves.Count < MissionPanel.missionCount )
        {
            RefreshData();
        }
        
        RefreshUi();
    }


    private void RefreshUi()
    {
        for (int i = 0; i < iconlist.Count; i++)
        {
            // Slot i shows the save whose index is i+1.
            iconlist[i].Refresh(GameManager.savedata.GetCountryMissionSaveByIndex(i + 1));
        }
    }



    #region 任务相关
    private void onClickMisssionIcon(MissionIcon icon)
    {
        // State 0: the detail panel hands back the save to dispatch. The callback counts the
        // dispatch in daily task progress, sends the heroes and reloads the slot's save from
        // storage.
        if (icon.save.state == 0)
        {
            MissionDetailPanel.GetInstance().Open(icon.save, _misssave =>
            {
                GameManager.savedata.dailytaskprogress.countrymissionsendtimes++;
                GameManager.savedata.SaveDailyTaskProgress();//每日任务 派遣记录 +1
                GameManager.savedata.SendHeroToCountryMission(_misssave, _misssave.heroIdList);

                //刷新
                icon.save = GameManager.savedata.GetCountryMissionSaveByIndex(icon.save.index);
                icon.Refresh(icon.save);
            });
        }
        else if (icon.save.state == 1)
        {
            // State 1 is still in progress; only a notice is shown and nothing changes.
            Debug.Log("任务还未完成 rate:" + icon.save.GetSuccessRate());
            NoticePanel.GetInstance().Refresh("任务还未完成.", false);
        }
        else if (icon.save.state == 2)
        {
            Debug.Log("任务已完成，领取奖励");
            // The save is marked -1 before the roll, so if it is kept below, a later click takes
            // the -1 branch.
            icon.save.state = -1;

            CountryMissionInfo info = icon.save.GetInfo();
            CountryMissionSave misssave = new CountryMissionSave(icon.save);
            // Unity's integer Range excludes its maximum, giving 1–100. A rate of 70 succeeds for
            // 70 of those 100 values.
            int randomRate = UnityEngine.Random.Range(1, 101);
            int rate = misssave.GetSuccessRate();

            Debug.Log("领取任务~rate：" + rate + " | " + randomRate);

            if (randomRate <= rate)
            {
                Debug.Log("任务成功了~");
                // Only success counts toward daily progress. Failure still opens the result panel,
                // which grants failure experience and no rewards.
                MissionOverPanel.GetInstance().Open(misssave, true);
                GameManager.savedata.dailytaskprogress.countrymissionsuccesstimes++;
                GameManager.savedata.SaveDailyTaskProgress();
            }
            else
            {
                Debug.Log("任务失败了~");
                MissionOverPanel.GetInstance().Open(misssave, false);
            }

            //刷新
            icon.save = randomMission(icon.save.index) ?? icon.save;
            GameManager.savedata.saveCountryMission(icon.save);
            icon.Refresh(icon.save);
            CountryPanel.GetInstance().RefreshMissionredpoint();//刷新小红点
        }
        else if (icon.save.state == -1)
        {
            Debug.Log("任务已完成，奖励已被领取");
            Debug.Log("刷新这个任务");
            // Same replacement as in state 2, but without the result panel.
            icon.save = randomMission(icon.save.index) ?? icon.save;
            GameManager.savedata.saveCountryMission(icon.save);
            icon.Refresh(icon.save);
        }
    }



    /// <summary>
    /// Stores the guide's fixed mission, id 1, in slot 1 ready to dispatch, with begin time left at
    /// its minimum.
    /// </summary>
    public void setMissionByGuide()
    {
        CountryMissionSave misssave = new CountryMissionSave();
        misssave.id = 1;
        misssave.state = 0;
        misssave.beginTime = DateTime.MinValue;
        misssave.index = 1;//默认第一个任务

        GameManager.savedata.saveCountryMission(misssave);
    }


    /// <summary>
    /// Returns null when no mission survives filtering. Callers that already hold a save use ?? to
    /// keep it.
    /// </summary>
    public CountryMissionSave randomMission(int _index, bool isGuide = false)
    {
        CountryMissionSave misssave = null;

        List<CountryMissionInfo> missioninfoList = GameManager.localdata.GetCountryMissionByDiff(GameManager.savedata.countrysave.lv);
        if (missioninfoList.Count == 0)
        {
            Debug.LogError("主公府没有对应等级的派遣任务：" + GameManager.savedata.countrysave.lv);
        }
        // Walking backwards keeps RemoveAt from shifting entries not yet visited. A mission saved
        // in another slot is dropped; one saved in this slot stays, so a reroll can return the
        // same mission. Id 1 is always dropped.
        for (int i = missioninfoList.Count - 1; i >= 0; i--)
        {
            CountryMissionSave SaveDatas = GameManager.savedata.GetCountryMissionSaveById(missioninfoList[i].id);
            if (SaveDatas != null)
            {
                if (SaveDatas.index!= _index)
                {
                    missioninfoList.RemoveAt(i);
                    continue;
                }
            }

            if (missioninfoList[i].id == 1)//新手教学派遣任务，只能用于第一个任务版
            {
                missioninfoList.RemoveAt(i);
            }
        }


        if (missioninfoList.Count > 0)
        {
            List<CountryMissionInfo> hasDiamondList = new List<CountryMissionInfo>();
            List<CountryMissionInfo> noDiamondList = new List<CountryMissionInfo>();

            // Splits the remaining missions by whether any of their rewards is of type Diamond.
            for (int i = 0; i < missioninfoList.Count; i++)
            {
                bool hasDiamond = false;
                for (int k = 0; k < missioninfoList[i].rewardList.Count; k++)
                {
                    if (missioninfoList[i].rewardList[k].type == RewardType.Diamond)
                    {
                        hasDiamond = true;
                        break;
                    }
                }
                if (hasDiamond)
                {
                    hasDiamondList.Add(missioninfoList[i]);
                }
                else
                {
                    noDiamondList.Add(missioninfoList[i]);
                }

            }

            List<CountryMissionInfo> ramdomList = new List<CountryMissionInfo>();
            // Flag 0 means no diamond mission has been issued since the last reset. Below level 4,
            // the pool is a 50/50 pick between the two lists.
            if (GameManager.savedata.countrysave.hasDiamondMission == 0)
            {
                if (GameManager.savedata.countrysave.lv < 4)
                {
                    int ran = UnityEngine.Random.Range(1, 101);
                    if (ran <= 50)
                    {
                        ramdomList = hasDiamondList;
                    }
                    else
                    {
                        ramdomList = noDiamondList;
                    }
                }
                else
                {
                    // From level 4 the whole pool is used, unless the country data is more than 5
                    // whole days old. In that case the pay and nopayday actions can restrict it to
                    // non-diamond missions.
                    var timesp = DateTime.Now - GameManager.savedata.countrysave.dataInitTime;
                    ramdomList = missioninfoList;
                    if ((int)timesp.TotalDays > 5)
                    {
                        int paynum = int.Parse(GameManager.savedata.GetAction("pay"));
                        int nopaydaynum = int.Parse(GameManager.savedata.GetAction("nopayday"));
                        Debug.Log("没充钱第几天了?" + nopaydaynum);
                        // Higher pay totals allow more non-paying days. For example, pay 150 with
                        // nopayday 4 hits the 100 branch, and 4 > 3 leaves only non-diamond
                        // missions. At 800 or more nothing is restricted; at 0 everything is.
                        if (paynum >= 800)
                        {

                        }
                        else if (paynum >= 200)
                        {
                            if (nopaydaynum > 4)
                            {
                                ramdomList = noDiamondList;
                            }
                        }
                        else if (paynum >= 100)
                        {
                            if (nopaydaynum > 3)
                            {
                                ramdomList = noDiamondList;
                            }
                        }
                        else if (paynum > 0)
                        {
                            if (nopaydaynum > 2)
                            {
                                ramdomList = noDiamondList;
                            }
                        }
                        else
                        {
                            ramdomList = noDiamondList;
                        }
                    }
                }
                
            }
            else
            {
                ramdomList = noDiamondList;
            }
            // If the chosen list is empty, the pick falls back to the whole filtered pool, so a
            // mission is still drawn.
            if (ramdomList.Count == 0)
            {
                Debug.LogWarning("randomMission hasDiamondList:" + hasDiamondList.Count + " noDiamondList:" + noDiamondList.Count);
                ramdomList = missioninfoList;
            }


            // The index runs from 0 to Count-1; the maximum is excluded.
            int r = UnityEngine.Random.Range(0, ramdomList.Count);
            int missionId = ramdomList[r].id;

            // Picking a mission with a diamond reward sets the flag, outside the guide. This blocks
            // further diamond missions until onNextDay clears it.
            if (!isGuide && GameManager.savedata.countrysave.hasDiamondMission == 0)
            {
                CountryMissionInfo mInfo = GameManager.localdata.GetCountryMissionInfo(missionId);
                for (int k = 0; k < mInfo.rewardList.Count; k++)
                {
                    if (mInfo.rewardList[k].type == RewardType.Diamond)
                    {
                        GameManager.savedata.countrysave.hasDiamondMission = 1;
                        GameManager.savedata.UpdateCountrySave(GameManager.savedata.countrysave);
                        break;
                    }
                }
            }


            // The guide overrides the pick with id 1.
            if (isGuide)
            {
                missionId = 1;
            }
 
            // The new save is idle (state 0), has an unset begin time and belongs to slot _index.
            misssave = new CountryMissionSave();
            misssave.id = missionId;
            misssave.state = 0;
            misssave.beginTime = DateTime.MinValue;
            misssave.index = _index;
        }
        return misssave;
    }

    /// <summary>
    /// Clears the diamond flag, persists it and regenerates idle slots. Returns early if no country
    /// save exists.
    /// </summary>
    public void onNextDay()
    {
        if (GameManager.savedata.countrysave == null)
        {
            return;
        }
        GameManager.savedata.countrysave.hasDiamondMission = 0;
        GameManager.savedata.UpdateCountrySave(GameManager.savedata.countrysave);
        RefreshData();
    }
    public void RefreshData()
    {
        if (GameManager.savedata.countrysave == null)
        {
            return;
        }
           
        List<CountryMissionInfo> missioninfoList = GameManager.localdata.GetCountryMissionByDiff(GameManager.savedata.countrysave.lv);
        for (int i = 0; i < MissionPanel.missionCount; i++)
        {           
            // Slot saves are looked up by one-based index.
            CountryMissionSave missionsave = GameManager.savedata.GetCountryMissionSaveByIndex(i + 1);
            if (missionsave == null)
            {
                // While account.guide[8] is below 3, slot 1 is drawn in guide mode and so receives
                // mission 1.
                if (i == 0 && GameManager.savedata.account.guide[8] < 3)
                {
                    missionsave = randomMission(i + 1,true);
                }
                else
                {
                    missionsave = randomMission(i + 1);
                }
                
                // For a new slot, the draw is saved directly.
                GameManager.savedata.saveCountryMission(missionsave);
                Debug.Log("创建任务 index：" + (i + 1) +" | id:"+ missionsave.id);
            }
            else if (missionsave.state == 0 || missionsave.state == -1)
            {

                // Idle (0) and claimed (-1) slots are rerolled here under the same guide rule.
                // States 1 and 2 keep their save.
                if (i == 0 && GameManager.savedata.account.guide[8] < 3)
                {
                    missionsave = randomMission(i + 1, true) ?? missionsave;
                }
                else
                {
                    missionsave = randomMission(i + 1) ?? missionsave;
                }

                GameManager.savedata.saveCountryMission(missionsave);

                Debug.Log("更新任务 index：" + (i+1) + " | ID:" + missionsave.id);
            }
        }


            
    }



    #endregion

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            // Builds the UI from the country package on first use or after a dispose.
            GComponent com = UIPackage.CreateObject("country", "MissionPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();             //新版gfairy修改的方法 

            // closeAct unregisters and disposes the UI. openAct shows the guide overlay while the
            // country guide is not over.
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            };
            openAct= () =>
            {
                if (!GuideCountry.GetInstance().guideOver)
                {
                    GuideCountry.GetInstance().Show(true);
                }
            };
        }
        base.Show(b);
        if (b)
        {
            // Only showing is handled here, by registering with UIControlG. Unregistering and
            // disposing are left to closeAct.
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
    }


}
