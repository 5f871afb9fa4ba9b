/*
 * Opponent search screen. It shows the player's rank and account, waits 3 to 5 seconds, picks an
 * AI from local data, shows its card, and after transition t1 passes the AI to AIReadyPanel.
 * Show(true) re-enables touch and TV input and starts the search coroutine. Show(false) stops a
 * pending search before disposing the view. Once an enemy is found, the AI-battling flag is set
 * and input is locked until the next panel takes over.
 */
using FairyGUI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChooseEnemyPanel : GPanelBase
{
    private static ChooseEnemyPanel _instance;

    /// <summary>
    /// Handle to the running search, kept so that Show(false) can stop it if the panel closes
    /// before an enemy is chosen.
    /// </summary>
    private Coroutine findingCor;

    private MonoComponent mono;
    private ControlUITVG control;


    private AiInfo enemyInfo;

    private RankUI myRankUI = new RankUI();
    private RankUI enemyRankUI = new RankUI();

    public ChooseEnemyPanel()
    {

    }

    public static ChooseEnemyPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ChooseEnemyPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(CloseOnClick);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        myRankUI.Init(gcom.GetChild("playerRank").asCom);
        enemyRankUI.Init(gcom.GetChild("enemyRank").asCom);

        gcom.fairyBatching = true;
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    private void CloseOnClick()
    {
        Close();
    }

    private void RefreshMyself()
    {
        myRankUI.Refresh(true, 2);

        AccountUI myAccountUI = new AccountUI();
        myAccountUI.Init(gcom.GetChild("player").asCom);
        myAccountUI.Refresh();

        findingCor = mono.StartCoroutine(GoFinding());
    }

    /// <summary>
    /// 展示下寻找对手的动画 
    /// </summary>
    /// <returns></returns>
    IEnumerator GoFinding()
    {
        // The int overload of Random.Range excludes its upper bound, so the wait is 3, 4 or 5
        // seconds.
        yield return new WaitForSeconds(Random.Range(3, 6));

        GameManager.savedata.IsAIBattling(true);
        // Input is locked before the enemy card appears, so the panel cannot be closed while t1
        // plays and hands off to AIReadyPanel.
        gcom.touchable = false;
        if(control)
        {
            control.StopReceivingTouch = true;
        }

        RefreshEnemy();

        AudioManager.GetInstance().PlaySound("ui_stamp");
        //随机时间，然后刷新enemycard
    }

    private void RefreshEnemy()
    {
        // Random.Range(1, 11) returns 1 to 10, and only 9 or 10 pass "> 8", so there is a 20%
        // chance of searching one rank lower, and only above rank 1. At rank 5, rank 5 is searched
        // 80% of the time and rank 4 20% of the time.
        enemyInfo = GetEnemyInfo(GameManager.savedata.account.rank + (Random.Range(1, 11) > 8 && GameManager.savedata.account.rank > 1 ? -1 : 0));
        if (enemyInfo != null)
        {
            // The enemy's star count shown on its rank badge is random, 0, 1 or 2.
            enemyRankUI.Refresh(enemyInfo.rank, Random.Range(0, 3), true, 2);

            enemyInfo.Shuffle();

            AccountUI otherAccountUI = new AccountUI();
            otherAccountUI.Init(gcom.GetChild("enemy").asCom);
            otherAccountUI.Refresh(enemyInfo.GetBestHero().icon, enemyInfo.name, enemyInfo.GetFightPower());

            gcom.GetTransition("t1").Play(StartBattleAni);
            SetControllerState("c1", 1);
        }
        else
        {
            Debug.Log("寻找对手出错！");
        }
    }

    private void StartBattleAni()
    {
        Show(false);
        AIReadyPanel.GetInstance().Refresh(enemyInfo);
    }

    /// <summary>
    /// An AI is picked from a candidate pool. The pool holds every AI at the requested rank. When
    /// the player's rank is above 3, each AI at the player's rank + 1 also joins independently with
    /// a 50% chance, so the pool can mix two ranks.
    /// </summary>
    private AiInfo GetEnemyInfo(int rank)
    {
        List<AiInfo> ls = new List<AiInfo>();

        //先找相同排名的AI
        for (int i = 0; i < GameManager.localdata.ais.Count; i++)
        {
            if (GameManager.localdata.ais[i].rank == rank)
            {
                ls.Add(GameManager.localdata.ais[i]);
            }

            if (GameManager.savedata.account.rank > 3)
            {
                if (GameManager.localdata.ais[i].rank == GameManager.savedata.account.rank + 1 && Random.Range(0, 100) < 50)
                {
                    ls.Add(GameManager.localdata.ais[i]);
                }
            }
           
        }

        if (ls.Count > 0)
        {
            return ls[Random.Range(0, ls.Count)];
        }

        // Reached only when the pool is still empty. The fallback pool is every AI sharing the
        // rank of the first entry in ais, so null is returned only when ais is empty.
        for (int i = 0; i < GameManager.localdata.ais.Count; i++)
        {
            if (GameManager.localdata.ais[i].rank == GameManager.localdata.ais[0].rank)
            {
                ls.Add(GameManager.localdata.ais[i]);
            }
        }

        if (ls.Count > 0)
        {
            return ls[Random.Range(0, ls.Count)];
        }

        return null;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent gcom_ = UIPackage.CreateObject("arena", "ChooseEnemyPanel").asCom;
            GRoot.inst.AddChild(gcom_);

            Init(gcom_);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);

        if (b)
        {
            gcom.touchable = true;
            if (control)
            {
                control.StopReceivingTouch = false;
            }

            UIControlG.GetInstance().addUI(transform.gameObject);

            RefreshMyself();
        }
        else
        {
            // A search that is still waiting is stopped, so a closed panel cannot pick an enemy or
            // lock input later.
            if (findingCor != null)
            {
                mono.StopCoroutine(findingCor);
            }
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
