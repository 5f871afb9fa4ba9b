
/// <summary>
/// 暂停框体
/// </summary>
public class PausePanel : GPanelBase
{
    /// <summary>
    /// Single instance, created lazily by GetInstance.
    /// </summary>
    private static PausePanel _instance;

    #region 单例方法
    public static PausePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PausePanel();
        }
        return _instance;
    }
    #endregion
    #region override function
    public override void Init(FairyGUI.GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        FairyGUI.GObject btn = (c.GetChild("BackBtn"));
        btn.onClick.Add(BackBtn);
        FairyGUI.GObject btn1 = (c.GetChild("ContinueBtn"));
        btn1.onClick.Add(ContinueBtn);
        // The Continue button is both the back button and an entry in the table, so a back press
        // resumes the battle.
        TVBtnG backbtn = UIManager.GetInstance().AddTvBtnG(btn1);
        control.backBtn = backbtn;
        System.Collections.Generic.List<TVBtnG> btns = new System.Collections.Generic.List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(btn));
        btns.Add(backbtn);
        control.isGetOldBut = false;
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 1, 0);
    }
    #endregion
    #region other method
    /// <summary>
    /// Show(false) leaves the time scale at 0; resuming depends on RefreshSpeed, which runs next,
    /// and the music is resumed afterwards.
    /// </summary>
    private void ContinueBtn()
    {
        Show(false);
        BattleManager.GetInstance().RefreshSpeed();
        AudioManager.GetInstance().ContinueBGM();
    }
    private void BackBtn()
    {
        // Restores the time scale before anything else, because Show(true) set it to 0.
        UnityEngine.Time.timeScale = 1;

        Show(false);
        // The battle is marked as lost before the exit path is chosen.
        BattleManager.GetInstance().battleprogress = BattleProgress.LOSE;
        // The listed battle types go straight back to the main menu, with guide routing while
        // guide entry 0 is below 5; any other type opens the defeat panel instead.
        if (BattleManager.GetInstance().battletype == BattleType.NORMAL ||
            BattleManager.GetInstance().battletype == BattleType.Daily ||
            BattleManager.GetInstance().battletype == BattleType.AICOUNTRY ||
            BattleManager.GetInstance().battletype == BattleType.AICOUNTRYBACK ||
            BattleManager.GetInstance().battletype == BattleType.AICOUNTRYSPECIAL)
        {
            if (GameManager.savedata.account.guide[0] < 5)
            {
                MainMenu.GetInstance().backtype = BackMainType.GUIDE;
            }
            BattleManager.GetInstance().EndBattle();
            LoadingPanel.GetInstance().UnloadScene(delegate
            {
                MainMenu.GetInstance().Show(true);
            });
        }
        else
        {
            AILosePanel.GetInstance().Show(true);
        }

        // GiveUp runs last on both paths; on the first path it comes after EndBattle and the scene
        // unload request.
        BattleManager.GetInstance().GiveUp();
    }
    #endregion
    #region override function
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            FairyGUI.GComponent com;
            com = FairyGUI.UIPackage.CreateObject("battle", "PausePanel").asCom;
            FairyGUI.GRoot.inst.AddChild(com);
            Init(com);
            com.sortingOrder = 498;
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
            // Freezes game time and pauses the music while the panel is open.
            UnityEngine.Time.timeScale = 0;
            AudioManager.GetInstance().PauseBGM();
            // Controller c1 is 0 for normal and daily battles and 1 for every other type.
            if (BattleManager.GetInstance().battletype == BattleType.NORMAL
                || BattleManager.GetInstance().battletype == BattleType.Daily)
            {
                SetControllerState("c1", 0);
            }
            else
            {
                SetControllerState("c1", 1);
            }
        }
        else
        {
            // Unlike the other panels, hiding only closes the panel in UIControlG and does not
            // dispose it, so the built panel is reused.
            UIControlG.GetInstance().closeUI(transform.gameObject);
        }
    }
    #endregion
}
