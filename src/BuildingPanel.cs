/*
 * Manages the panel for the two country production buildings, coin and power, with collection,
 * display refresh and the gain animation. Clicking a building calls CoinMine or PowerMine. These
 * take the stored amount through CountryPanel, show a notice and refresh the red point. An
 * optional guide callback is run after the notice closes, or at once if there was nothing to
 * collect. Each refresh method reads the save's current level info to fill the name, speed,
 * capacity, icon, fill bar and red point of its building. Closing the panel disposes it and, while
 * the country guide is unfinished, shows the guide again.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using System;

public class BuildingPanel : GPanelBase
{
    public GObject coinMine;
    public GObject powerMine;
    public GObject titletext;
    #region PaneSet

    private static BuildingPanel _instance = null;
    public static BuildingPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BuildingPanel();
        }
        return _instance;
    }

 

   

    ///////////////////////
    public BuildingPanel()
    {

    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);

        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        titletext = c.GetChild("scaler").asCom.GetChild("title");
        coinMine = c.GetChild("scaler").asCom.GetChild("CoinMine");
        powerMine = c.GetChild("scaler").asCom.GetChild("PowerMine");
        // The floating gain labels stay hidden until playAddCoin or playAddPower shows them.
        coinMine.asCom.GetChild("action").visible = false;
        powerMine.asCom.GetChild("action").visible = false;
        coinMine.onClick.Add(() =>
        {
            CoinMine();
        });
        powerMine.onClick.Add(() =>
        {
            PowerMine();
        });

        List<TVBtnG> tvdatas = new List<TVBtnG>();
        tvdatas.Add(UIManager.GetInstance().AddTvBtnG(coinMine));
        tvdatas.Add(UIManager.GetInstance().AddTvBtnG(powerMine));
        control.refreshButtonsTable(tvdatas, tvdatas.Count, tvdatas.Count, 0, 0, 0);
    }

    /// <summary>
    /// 引导用的额外参数
    /// </summary>
    public void CoinMine( bool isguide=false,System.Action Act=null)
    {
        // At least 1 unit must be stored. Otherwise only a notice appears, and the guide action
        // runs straight away.
        if (GameManager.savedata.countrysave.coinMemory >= 1)
        {
            AudioManager.GetInstance().PlaySound("ui/shellgoods");
            int getcount = CountryPanel.GetInstance().TakeCoinMine();
            if (getcount != 0)
            {
                if (isguide)
                {
                    // During a guide, guide control is switched off while the notice is open. The
                    // notice callback turns it back on before it runs Act.
                    UIControlG.IsOnGuideControl = false;
                }
                NoticePanel.GetInstance().Refresh("获得了" + GameManager.GetInstance().GetPictrue(RewardType.Coin) + "X" + getcount,false,()=> { if (isguide && Act != null) { UIControlG.IsOnGuideControl = true; Act(); }; });
               
            }
            CountryPanel.GetInstance().RefreshMineRedPoint();
        }
        else
        {
            NoticePanel.GetInstance().Refresh("没有铜钱可以收取");
            if (isguide && Act != null)
            {
                Act();
            }
        }
    }

    /// <summary>
    /// Works the same way as CoinMine, but takes the power building's stored amount through
    /// CountryPanel.TakePowerMine.
    /// </summary>
    public void PowerMine(bool isguide = false, System.Action Act = null)
    {
        if (GameManager.savedata.countrysave.powerMemory >= 1)
        {
            AudioManager.GetInstance().PlaySound("ui/treemoney");
            int getcount = CountryPanel.GetInstance().TakePowerMine();
            if (getcount != 0)
            {
                if (isguide)
                {
                    UIControlG.IsOnGuideControl = false;
                }
                NoticePanel.GetInstance().Refresh("获得了" + GameManager.GetInstance().GetPictrue(RewardType.Power) + "X" + getcount, false, () => { if (isguide && Act != null) { UIControlG.IsOnGuideControl = true; Act(); }; });
            }
            CountryPanel.GetInstance().RefreshMineRedPoint();
        }
        else
        {
            NoticePanel.GetInstance().Refresh("没有包子可以收取");
            if (isguide && Act != null)
            {
                Act();
            }
        }
    }

   /// <summary>
   /// True only when the panel has been built and its game object is active.
   /// </summary>
   public bool isOnVisible()
    {
        if (transform != null && transform.gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }
    public void Open()
    {
        Show(true);

        RefreshUi();
    }

    void RefreshUi()
    {
        CountrySave countrysave = GameManager.savedata.countrysave;
        CountryMineInfo countryMineInfo = countrysave.GetMineInfo();

       refreshCoinMineBuild();
         
          refreshPowerMineBuild();

    }

    /// <summary>
    /// Also called directly from outside, so it rereads the save each time instead of relying on
    /// values held by this panel.
    /// </summary>
    public void refreshCoinMineBuild()
    {
        CountrySave countrysave = GameManager.savedata.countrysave;
        CountryMineInfo countryMineInfo = countrysave.GetMineInfo();
        coinMine.asCom.GetChild("name").text = "[color=#FFFFFF,#FFD500]铜钱库等级" + countrysave.lv + "[/color]";
        coinMine.asCom.GetChild("speedtext").text = countryMineInfo.coinSpeed + "/小时";
        coinMine.asCom.GetChild("memorytext").text = "" + countryMineInfo.coinMaxMemory;
        coinMine.asCom.GetChild("icon").icon = "ui://countryres/" + countryMineInfo.coinIcon;
        GProgressBar bar = coinMine.asCom.GetChild("bar").asProgress;
        // Fill percentage of capacity. Values from 1 up to 3 are raised to 3 so a small stock
        // stays visible. For example, 2 of 100 shows as 3, while 5 of 100 stays 5.
        bar.value = ((float)countrysave.coinMemory) / countryMineInfo.coinMaxMemory * 100;
        if (bar.value >= 1 && bar.value < 3)
        {
            bar.value = 3;
        }

        // Below 1 unit, the bar is forced to 0 and controller c2 switches to its empty state,
        // overriding the minimum above.
        if (countrysave.coinMemory < 1)
        {
            bar.value = 0;
            coinMine.asCom.GetController("c2").selectedIndex = 1;
        }
        else
        {
            coinMine.asCom.GetController("c2").selectedIndex = 0;
        }

        // The stored amount is truncated to an integer for the label.
        bar.asCom.GetChild("text").text = "[color=#FFFFFF,#FFD500]" + (int)countrysave.coinMemory + "/" + countryMineInfo.coinMaxMemory + "[/color]";
        // The red point lights only when the store is exactly full and the country guide is over.
        if (countrysave.coinMemory == countryMineInfo.coinMaxMemory && GuideCountry.GetInstance().guideOver)
        {
            coinMine.asCom.GetController("redpoint").selectedIndex = 1;
        }
        else
        {
            coinMine.asCom.GetController("redpoint").selectedIndex = 0;
        }
    }

    /// <summary>
    /// Works the same way as refreshCoinMineBuild, but for the power building's fields, icon and
    /// controllers.
    /// </summary>
    public void refreshPowerMineBuild()
    {
        CountrySave countrysave = GameManager.savedata.countrysave;
        CountryMineInfo countryMineInfo = countrysave.GetMineInfo();

        powerMine.asCom.GetChild("name").text = "[color=#FFFFFF,#FFD500]包子铺等级" + countrysave.lv + "[/color]";
        powerMine.asCom.GetChild("speedtext").text = countryMineInfo.powerSpeed + "/小时";
        powerMine.asCom.GetChild("memorytext").text = "" + countryMineInfo.powerMaxMemory;
        powerMine.asCom.GetChild("icon").icon = "ui://countryres/" + countryMineInfo.powerIcon;
        GProgressBar bar = powerMine.asCom.GetChild("bar").asProgress;
        bar.value = ((double)countrysave.powerMemory) / countryMineInfo.powerMaxMemory * 100;
        if (bar.value >= 1 && bar.value < 3)
        {
            bar.value = 3;
        }

        if (countrysave.powerMemory < 1)
        {
            powerMine.asCom.GetController("c2").selectedIndex = 1;
            bar.value = 0;
        }
        else
        {
            powerMine.asCom.GetController("c2").selectedIndex = 0;
        }


        bar.asCom.GetChild("text").text = "[color=#FFFFFF,#FFD500]" + (int)countrysave.powerMemory + "/" + countryMineInfo.powerMaxMemory + "[/color]";

        if (countrysave.powerMemory == countryMineInfo.powerMaxMemory && GuideCountry.GetInstance().guideOver)
        {
            powerMine.asCom.GetController("redpoint").selectedIndex = 1;

        }

        else
        {
            powerMine.asCom.GetController("redpoint").selectedIndex = 0;
        }
    }

    /// <summary>
    /// Plays the floating "+count" label with transition t0 and hides it when the transition ends.
    /// It does nothing for a count of zero or less, or before Init has assigned coinMine.
    /// </summary>
    public void playAddCoin(int getcount)
    {
        if (coinMine != null && getcount > 0)
        {
            coinMine.asCom.GetChild("action").visible = true;
            coinMine.asCom.GetChild("action").asCom.GetChild("text").text = "<img src='ui://Lib/UI_zjm_tqb' width='30' height='30'/>+" + getcount;
            coinMine.asCom.GetChild("action").asCom.GetTransition("t0").Play(() =>
            {
                coinMine.asCom.GetChild("action").visible = false;
            });
        }
    }

    /// <summary>
    /// Works the same way as playAddCoin for the power building's label.
    /// </summary>
    public void playAddPower(int getcount)
    {
        if (powerMine != null && getcount > 0)
        {
            powerMine.asCom.GetChild("action").visible = true;
            powerMine.asCom.GetChild("action").asCom.GetChild("text").text = "<img src='ui://Lib/UI_zjm_tlb' width='30' height='30'/>+" + getcount;
            powerMine.asCom.GetChild("action").asCom.GetTransition("t0").Play(() =>
            {
                powerMine.asCom.GetChild("action").visible = false;
            });
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("country", "BuildingPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // Closing unregisters and disposes the panel, so the next Show rebuilds it along with
            // these actions. If the country guide is not finished, it is shown again.
            closeAct=()=> {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
                if (!GuideCountry.GetInstance().guideOver)
                {
                    GuideCountry.GetInstance().Show(true);
                }
            };

            // While the guide is unfinished, opening the panel also brings the guide forward.
            openAct = () =>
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
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
           
            
        }
    }
    #endregion PaneSet

}
