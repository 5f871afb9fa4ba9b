/*
 * Open stores the follow-up action, shows the panel from the country package and fills in the
 * current base level. It also shows the rival base icon from that level's mine info row. The
 * confirm button closes the panel; closeAct unregisters and disposes it, then runs the stored
 * action if there is one.
 */
using System;
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Last page of a base level-up: the rival bases and missions of the new level; closing runs the
/// action handed down from CountryLevelUpPanel.
/// </summary>
public class CountryUpRewardPanel : GPanelBase
{
    private static CountryUpRewardPanel _instance;
    private Action backAction;

    public static CountryUpRewardPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryUpRewardPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject sureBtn = c.GetChild("SureBtn");
        sureBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(sureBtn);
        List<TVBtnG> buttons = new List<TVBtnG>();
        buttons.Add(control.backBtn);
        control.refreshButtonsTable(buttons, 1, 1, 0, 0, 0);
    }

    public void Open(Action backact)
    {
        // The action is stored before Show because closeAct reads it on closing; a null action
        // just ends the chain there.
        backAction = backact;
        Show(true);
        int lv = GameManager.savedata.countrysave.lv;
        gcom.GetChild("des").text = "主公府等级" + lv + "\n可挑战更强的主公府，获得更多资源！";
        gcom.GetChild("fightIcon").icon = "ui://countryres/countryfight" + GameManager.localdata.GetCountryMineInfo(lv).countryFightIcon;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("country", "CountryUpRewardPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
                if (backAction != null)
                {
                    backAction();
                }
            };
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
    }
}
