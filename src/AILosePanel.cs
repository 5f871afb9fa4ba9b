/*
 * Shows the defeat screen after a battle and leads the player back to the main menu. Show builds
 * the panel from the "ui/battlelose" package when it has no component, locks input, and calls
 * Refresh. Refresh uses the account's rank stars to set the rank display and choose an opening
 * transition, then calls MinusRankStar. When that transition ends, ShowButtonAct runs, either
 * directly or through GoDown and a timed coroutine, and restores button focus and touch. Hiding
 * removes the package and disposes the panel, so the next Show builds it again.
 */
using System.Collections;
using System.Collections.Generic;

public class AILosePanel : GPanelBase
{
    private MonoComponent mono;

    private ControlUITVG control;

    private static AILosePanel _instance;


    /// <summary>
    /// Rank widget bound to the "myrank" child in Init; Refresh redraws it and GoDown animates it.
    /// </summary>
    private RankUI rankui = new RankUI();
    #region 单例方法
    /// <summary>
    /// Creates the single instance lazily; its UI is only built later, when Show finds no
    /// component.
    /// </summary>
    public static AILosePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new AILosePanel();
        }
        return _instance;
    }
    #endregion
    #region override function
    public override void Init(FairyGUI.GComponent c)
    {
        base.Init(c);
        rankui.Init(c.GetChild("myrank").asCom);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        FairyGUI.GObject btn = (c.GetChild("BackBtnCeshi"));
        btn.onClick.Add(BackBtnCeshi);
        FairyGUI.GObject btn1 = (c.GetChild("BackBtn"));
        btn1.onClick.Add(BackBtn);
        FairyGUI.GObject btn3 = (c.GetChild("DetailBtn"));
        btn3.onClick.Add(DetailBtn);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(btn3));
        btns.Add(UIManager.GetInstance().AddTvBtnG(btn1));
        control.isGetOldBut = true;
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 1, 0);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }
    #endregion
    #region 框体方法
    void BackBtnCeshi()
    {
        Show(false);
        UIControlG.GetInstance().changeUIImmediatly(TestPanel.GetInstance().transform.gameObject);
    }
    void BackBtn ()
    {
        Show(false);
        BattleManager.GetInstance().EndBattle();
        LoadingPanel.GetInstance().UnloadScene(delegate
            {
                MainMenu.GetInstance().Show(true);
            });
    }
    public void DetailBtn()
    {

        BattleDetailPanel.GetInstance().Show(true);
    }
    #endregion
    #region other method
    private void Refresh()
    {
      
        // With zero stars the rank display is redrawn before MinusRankStar. With stars left,
        // controller c1 takes the count before it is decreased, and the redraw comes after
        // MinusRankStar.
        if (GameManager.savedata.account.rankstar == 0)
        {
            rankui.Refresh(true, 3);
            // At rank 1 the buttons appear as soon as openAct0 ends; at any other rank GoDown
            // first plays the rank drop and a two-second wait.
            if (GameManager.savedata.account.rank == 1)
            {
                gcom.GetTransition("openAct0").Play(ShowButtonAct);
            }
            else
            {
                gcom.GetTransition("openAct0").Play(GoDown);
            }
            GameManager.savedata.MinusRankStar();
            
        }
        else
        {
            SetControllerState("c1", GameManager.savedata.account.rankstar);
            GameManager.savedata.MinusRankStar();
            rankui.Refresh(true, 3);
            gcom.GetTransition("openAct12").Play(ShowButtonAct);
        }
    }
    private void GoDown()
    {
        rankui.GoDown();
        mono.StartCoroutine(ShowButton(2f));
    }
    IEnumerator ShowButton(float time)
    {
        // For example, time 2f gives count 100; the loop runs from 0 to count inclusive, so it
        // waits 101 fixed-update steps.
        int count = (int)(time / 0.02f);

        for (int b = 0; b <= count; b++)
        {

            yield return new UnityEngine.WaitForFixedUpdate();
        }
        ShowButtonAct();
    }
    private void ShowButtonAct()
    {
        SetControllerState("c2", 1);
        // Gives focus back to the current button and makes the panel touchable again, undoing the
        // lock that Show(true) set.
        control.nowBtn.ChooseNow(true);
        gcom.touchable = true;
        if (control)
        {
            control.StopReceivingTouch = false;
        }
    }
    #endregion
    #region override function
    public override void Show(bool b)
    {
        // The panel is built on the first show, and again after a hide has disposed it.
        if (gcom == null || transform == null)
        {
            FairyGUI.UIPackage.AddPackage("ui/battlelose");
            FairyGUI.GComponent com;
            com = FairyGUI.UIPackage.CreateObject("battlelose", "AILosePanel").asCom;
            FairyGUI.GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            GameManager.savedata.IsAIBattling(false);
            // Touch stays off until ShowButtonAct runs at the end of the transition chain.
            gcom.touchable = false;
            AudioManager.GetInstance().PlaySound("Defense_Fail");
            UIControlG.GetInstance().changeUIImmediatly(transform.gameObject);
            if (control)
            {
                control.StopReceivingTouch = true;
            }
            // Time scale goes back to 1 so the transitions and the fixed-update waits run at
            // normal speed, whatever speed the battle left.
            UnityEngine.Time.timeScale = 1;
            Refresh();
            // Tells the main menu which return path to take when it opens.
            MainMenu.GetInstance().backtype = BackMainType.AILOSE;
        }
        else
        {
            // Unloads the package and disposes the panel, so Init runs again on the next show.
            FairyGUI.UIPackage.RemovePackage("ui/battlelose");
            Dispose();
        }
    }
    #endregion
}
