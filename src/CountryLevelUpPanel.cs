using System;
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// The base has risen a level: shows the new level and look. It lives in countryres, which both the
/// base and the raid victory screen load; with the base's package loaded it leads on through the
/// building pages (BuildingLevelUpPanel, then CountryUpRewardPanel), else backAction runs at once.
/// </summary>
public class CountryLevelUpPanel : GPanelBase
{
    private static CountryLevelUpPanel _instance;
    private Action backAction;

    public static CountryLevelUpPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryLevelUpPanel();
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
        backAction = backact;
        Show(true);
        CountrySave save = GameManager.savedata.countrysave;
        gcom.GetChild("level").text = "等级" + save.lv;
        gcom.GetChild("icon").icon = "ui://countryres/country" + save.GetMineInfo().countryIcon;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("countryres", "CountryLevelUpPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
                if (UIPackage.GetByName("country") != null)
                {
                    BuildingLevelUpPanel.GetInstance().Open(1, backAction);
                }
                else if (backAction != null)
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
