/*
 * Shows a before-and-after comparison of the country buildings after a level-up, one building per
 * opening. Open stores the building index and the return action, shows the panel and fills it from
 * the current level and the previous one. Pressing close disposes the panel and then either
 * reopens it for the next index or, after index 2, opens CountryUpRewardPanel with the same return
 * action. The chain therefore runs through index 1, index 2 and then the reward panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using FairyGUI;
using DG.Tweening;

public class BuildingLevelUpPanel : GPanelBase
{
    /// <summary>
    /// The return action passed unchanged through each reopening and finally to
    /// CountryUpRewardPanel.
    /// </summary>
    System.Action backAction;
    /// <summary>
    /// Case 1 shows the coin building's fields and case 2 the power building's. onSure advances
    /// while the value is below 2.
    /// </summary>
    int buildingIndex;
    GComponent scaler;

    GObject closebtn;
    GObject buildingText;
    GObject before;
    GObject after;
    GObject speedBefore;
    GObject speedAfter;
    GObject amountBefore;
    GObject amountAfter;
    GObject levelBefore;
    GObject levelAfter;

    #region PaneSet

    private static BuildingLevelUpPanel _instance = null;
    public static BuildingLevelUpPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BuildingLevelUpPanel();
        }
        return _instance;
    }

    ///////////////////////
    public BuildingLevelUpPanel()
    {

    }

    public override void Init(GComponent c)
    {
        base.Init(c);


        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        scaler = c.GetChild("scaler").asCom;
        closebtn = scaler.GetChild("CloseBtn");
        closebtn.onClick.Add(onSure);

        // The close button also serves as the back button, and it is the only entry in the
        // navigation table.
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);

        levelBefore = scaler.GetChild("levelBefore");
        levelAfter = scaler.GetChild("levelAfter");
        before = scaler.GetChild("before");
        speedBefore = scaler.GetChild("speedBefore");
        speedAfter = scaler.GetChild("speedAfter");
        amountBefore = scaler.GetChild("amountBefore");
        amountAfter = scaler.GetChild("amountAfter");
        after = scaler.GetChild("after");
        buildingText = scaler.GetChild("buildingName");


        List<TVBtnG> datas = new List<TVBtnG>();

        datas.Add(UIManager.GetInstance().AddTvBtnG(closebtn));

        control.refreshButtonsTable(datas, datas.Count, datas.Count, 0, 0, 0);


    }

    void onSure()
    {
        // The next step is stored in closeAct before Close is called. It disposes this view, and
        // Open then rebuilds it through Show, because gcom is recreated when null.
        if (buildingIndex < 2)
        {
            closeAct = () =>
            {
                Dispose();
                Open(buildingIndex + 1, backAction);
            };
            Close();
        }
        else
        {

            closeAct = () =>
            {
                Dispose();
                CountryUpRewardPanel.GetInstance().Open(backAction);
            };
            Close();
        }
    }



    public void Open(int index, System.Action backact = null)
    {
        buildingIndex = index;
        backAction = backact;
        Show(true);
        RefreshUi(buildingIndex);
    }

    /// <summary>
    /// Compares the info for level lv-1 with the current level's info. For example, at level 5 it
    /// shows level 4's speed, capacity and icon against level 5's. The save level must have a
    /// previous entry in the local data.
    /// </summary>
    public void RefreshUi(int index)
    {
        CountryMineInfo countryMineInfoBefore = GameManager.localdata.GetCountryMineInfo(GameManager.savedata.countrysave.lv - 1);
        CountryMineInfo countryMineInfo = GameManager.savedata.countrysave.GetMineInfo();

        levelBefore.text = "[color=#FFFFFF,#FFD500]等级" + (GameManager.savedata.countrysave.lv - 1)+ "[/color]";
        levelAfter.text = "[color=#FFFFFF,#FFD500]等级" + GameManager.savedata.countrysave.lv+ "[/color]";

        switch (index)
        {
            case 1:
                SetControllerState("c1", 0);
                buildingText.text = "[color=#FFFFFF,#FFD500]铜钱库升级啦！[/color]";
                speedBefore.text = countryMineInfoBefore.coinSpeed + "/小时";
                speedAfter.text = countryMineInfo.coinSpeed + "/小时";
                amountBefore.text = countryMineInfoBefore.coinMaxMemory + "";
                amountAfter.text = countryMineInfo.coinMaxMemory + "";
                before.icon = "ui://countryres/" + countryMineInfoBefore.coinIcon;
                after.icon = "ui://countryres/" + countryMineInfo.coinIcon;
                break;
            case 2:
                SetControllerState("c1", 1);
                buildingText.text = "[color=#FFFFFF,#FFD500]包子铺升级啦！[/color]";
                speedBefore.text = countryMineInfoBefore.powerSpeed + "/小时";
                speedAfter.text = countryMineInfo.powerSpeed + "/小时";
                amountBefore.text = countryMineInfoBefore.powerMaxMemory + "";
                amountAfter.text = countryMineInfo.powerMaxMemory + "";
                before.icon = "ui://countryres/" + countryMineInfoBefore.powerIcon;
                after.icon = "ui://countryres/" + countryMineInfo.powerIcon;
                break;
            case 3:
         

                break;
        }
    }

    public override void Show(bool b)
    {
        // Creates the component only when none exists, for example after onSure's Dispose. Hiding
        // only unregisters it, and disposal happens in onSure.
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("country", "BuildingLevelUpPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);

            gcom.fairyBatching = true;
           gcom.MakeFullScreen();

            waitUpdateNum = 0;
        }

        base.Show(b);

        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
        }
    }
    #endregion PaneSet

}
