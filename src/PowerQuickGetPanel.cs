/*
 * Offers three ways to go elsewhere when a stage needs more power: the shop, the mine and the
 * fight routes. It is built on first Show from the leveldetail package without loading it, so it
 * relies on LevelDetailPanel.Show having added that package. Each route hides this panel,
 * LevelDetailPanel and any open chapter or daily lists, moves MainMenu focus, and opens the
 * destination panel. Guide progress decides whether the mine and fight routes are locked
 * (guide[5]) and how deep they navigate (guide[8]).
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class PowerQuickGetPanel : GPanelBase
{
    private ControlUITVG control;

    private static PowerQuickGetPanel _instance;
    private GComponent mineBtn;
    private GComponent fightBtn;
    public static PowerQuickGetPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PowerQuickGetPanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        // The navigation order is shop 0, mine 1, fight 2, matching the order of the Add calls
        // below.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        var closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        List<TVBtnG> list = new List<TVBtnG>();
        var shopBtn = c.GetChild("scaler").asCom.GetChild("shopBtn");
        shopBtn.onClick.Add(ShopBtn);
        list.Add(UIManager.GetInstance().AddTvBtnG(shopBtn));
        mineBtn = c.GetChild("scaler").asCom.GetChild("mineBtn").asCom;
        mineBtn.onClick.Add(MineBtn);
        list.Add(UIManager.GetInstance().AddTvBtnG(mineBtn));
        fightBtn = c.GetChild("scaler").asCom.GetChild("fightBtn").asCom;
        fightBtn.onClick.Add(FightBtn);
        list.Add(UIManager.GetInstance().AddTvBtnG(fightBtn));

        control.refreshButtonsTable(list, list.Count, 3, 0, 0, 0);
    }

    /// <summary>
    /// Lock state 0 means unlocked. From guide[8] 3 upward, the switch happens inside CloudPanel's
    /// callback and goes on to select button 5 in CountryPanel and open CountryFightPanel. Before
    /// that it only opens CountryPanel. While locked, the country unlock tip is shown instead.
    /// </summary>
    private void FightBtn()
    {
        if (fightBtn.GetController("lock").selectedIndex == 0)
        {
            if (GameManager.savedata.account.guide[8] >= 3)
            {
                CloudPanel.GetInstance().Refresh(() =>
                {
                    Show(false);
                    LevelDetailPanel.GetInstance().Show(false);
                    if (ChooseLevelPanel.GetInstance().transform != null)
                    {
                        ChooseLevelPanel.GetInstance().Show(false);
                    }
                    if (ChooseDailyPanel.GetInstance().transform != null)
                    {
                        DailyLevelDetailPanel.GetInstance().Show(false);
                        ChooseDailyPanel.GetInstance().Show(false);
                    }
                    MainMenu.GetInstance().control.ChangeChooseBtn(
                        MainMenu.GetInstance().countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
                    CountryPanel.GetInstance().Open(true, false);
                    CountryPanel.GetInstance().control.ChangeChooseBtn(5);
                    CountryFightPanel.GetInstance().Open(false);
                });
            }
            else
            {
                Show(false);
                LevelDetailPanel.GetInstance().Show(false);
                if (ChooseLevelPanel.GetInstance().transform != null)
                {
                    ChooseLevelPanel.GetInstance().Show(false);
                }
                if (ChooseDailyPanel.GetInstance().transform != null)
                {
                    DailyLevelDetailPanel.GetInstance().Show(false);
                    ChooseDailyPanel.GetInstance().Show(false);
                }
                MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
                CountryPanel.GetInstance().Open(true, false);
            }
        }
        else
        {
            NoticePanel.GetInstance().Refresh(
                GameManager.GetInstance().GetUnlockTips(UnlockModelType.Bag, UnlockBuildingType.Country, true), false);
        }
    }
    /// <summary>
    /// Has no lock check. It opens ArenaPanel, and once guide[6] is nonzero also selects arena
    /// button 4 and opens RankShopPanel through ChooseBaoZi.
    /// </summary>
    private void ShopBtn()
    {
        Show(false);
        LevelDetailPanel.GetInstance().Show(false);
        if (ChooseLevelPanel.GetInstance().transform != null)
        {
            ChooseLevelPanel.GetInstance().Show(false);
        }
        if (ChooseDailyPanel.GetInstance().transform != null)
        {
            DailyLevelDetailPanel.GetInstance().Show(false);
            ChooseDailyPanel.GetInstance().Show(false);
        }
        MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().arenabtn.displayObject.gameObject.GetComponent<TVBtnG>());
       
        ArenaPanel.GetInstance().OpenByBackType();
        if (GameManager.savedata.account.guide[6] != 0)
        {
            ArenaPanel.GetInstance().control.ChangeChooseBtn(4);
            RankShopPanel.GetInstance().Show(true);
            RankShopPanel.GetInstance().ChooseBaoZi();
        }
    }

    /// <summary>
    /// Same lock rule as FightBtn. From guide[8] 3 upward it also selects button 3 in CountryPanel
    /// and opens BuildingPanel.
    /// </summary>
    private void MineBtn()
    {
        if (mineBtn.GetController("lock").selectedIndex == 0)
        {
            Show(false);
            LevelDetailPanel.GetInstance().Show(false);
            if (ChooseLevelPanel.GetInstance().transform != null)
            {
                ChooseLevelPanel.GetInstance().Show(false);
            }
            if (ChooseDailyPanel.GetInstance().transform != null)
            {
                DailyLevelDetailPanel.GetInstance().Show(false);
                ChooseDailyPanel.GetInstance().Show(false);
            }
            MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
            CountryPanel.GetInstance().Open(true, false);
            if (GameManager.savedata.account.guide[8] >= 3)
            {
                CountryPanel.GetInstance().control.ChangeChooseBtn(3);
                BuildingPanel.GetInstance().Open();
            }
        }
        else
        {
            NoticePanel.GetInstance().Refresh(
                GameManager.GetInstance().GetUnlockTips(UnlockModelType.Bag, UnlockBuildingType.Country, true), false);
        }
    }

    /// <summary>
    /// Both routes show lock state 1 while guide[5] is 0 and state 0 afterwards. Show(true) calls
    /// this every time, so the locks follow current progress.
    /// </summary>
    public void Refresh()
    {
        if (GameManager.savedata.account.guide[5] == 0)
        {
            mineBtn.GetController("lock").selectedIndex = 1;
            fightBtn.GetController("lock").selectedIndex = 1;
        }
        else
        {
            mineBtn.GetController("lock").selectedIndex = 0;
            fightBtn.GetController("lock").selectedIndex = 0;
        }
    }
    /// <summary>
    /// closeAct disposes the component but leaves the package loaded, so the next Show rebuilds
    /// from the same leveldetail package.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent c = UIPackage.CreateObject("leveldetail", "PowerQuickGetPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            };
        }
        base.Show(b);
        if (b)
        {
            Refresh();
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            
        }
    }
}
