/*
 * Shows the victory screen and records the result. Refresh is the entry point: it shows the panel,
 * saves level or daily progress, advances guide flags, fills up to three reward slots and relinks
 * navigation around hidden slots. Show zeroes out input and starts ShowButton, which reveals the
 * rewards and then the buttons after fixed-update delays, re-enables input and may launch Guide01.
 * NextBtn and BackBtn end the battle, unload the scene and return to the main menu. NextBtn first
 * moves currentlevel to the next level when the won level was the newest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using System;
using UnityEngine.Events;

public class BattleWinNoStarPanel : GPanelBase
{
    private List<RewardProcess> reward;

    List<RewardItem> rewardirtems = new List<RewardItem>();

    private GList list;

    private int starcount;

    private static BattleWinNoStarPanel _instance;

    private MonoComponent mono;

    public GObject nextbtn;

    public static BattleWinNoStarPanel GetInstance()
    {
        if(_instance == null)
        {
            _instance = new BattleWinNoStarPanel();
        }
        return _instance;
    }

    private List<Reward> rewardlist;

    private ControlUITVG control;

    /// <summary>
    /// Navigation buttons in fixed order: reward slots at 0–2, detail at 3, and next at 4 and 5.
    /// Refresh addresses btns[4] and link target 5 by these positions.
    /// </summary>
    private List<TVBtnG> btns;

    /// <summary>
    /// Set by Refresh while Guide01 is unfinished and consumed once by ShowButton.
    /// </summary>
    private bool guide01;

    /// <summary>
    /// Whether the won level equaled NewLevelID before UpdateLevelSave ran.
    /// </summary>
    private bool newest;
    /// <summary>
    /// Builds exactly three reward slots from the list's first three children, all hidden; the list
    /// itself stays hidden until ShowButton.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject b = c.GetChild("DetailBtn");
        b.onClick.Add(DetailBtn);
        nextbtn = c.GetChild("NextBtn");
        nextbtn.onClick.Add(NextBtn);

        btns = new List<TVBtnG>();

        list = gcom.GetChild("rewardlist").asList;
        list.foldInvisibleItems = true;
        list.visible = false;
        rewardirtems.Clear();
        for(int i = 0; i < 3; i++)
        {
            RewardItem r = new RewardItem();
            r.Init(list.GetChildAt(i).asCom);
            r.gcom.visible = false;

            rewardirtems.Add(r);
            btns.Add(UIManager.GetInstance().AddTvBtnG(r.gcom));
        }
        btns.Add(UIManager.GetInstance().AddTvBtnG(b));
        btns.Add(UIManager.GetInstance().AddTvBtnG(nextbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(nextbtn));
        control.refreshButtonsTable(btns,btns.Count,3,2,1,1);
        control.isGetOldBut = true;
    }

    public void DetailBtn()
    {
        BattleDetailPanel.GetInstance().Show(true);
    }

    public void BackBtn()
    {
        Show(false);
        BattleManager.GetInstance().EndBattle();
        LoadingPanel.GetInstance().UnloadScene(()=>{
            MainMenu.GetInstance().Show(true);
        });
    }

    /// <summary>
    /// Every path hides the panel, ends the battle and returns to the main menu after unloading.
    /// The branches differ only in whether currentlevel changes first.
    /// </summary>
    private void NextBtn()
    {
        if(BattleManager.GetInstance().battletype == BattleType.AICOUNTRY
        ||  BattleManager.GetInstance().battletype == BattleType.AICOUNTRYBACK
        || BattleManager.GetInstance().battletype == BattleType.Daily
        || BattleManager.GetInstance().battletype == BattleType.AICOUNTRYSPECIAL)
        {
            Show(false);
            BattleManager.GetInstance().EndBattle();
            LoadingPanel.GetInstance().UnloadScene(()=>{
                MainMenu.GetInstance().Show(true);
            });
        }
        else
        {

            // Equality means the save did not advance NewLevelID past this level, so currentlevel
            // is left unchanged.
            if(GameManager.savedata.NewLevelID == BattleManager.GetInstance().currentlevel.id)
            {
                BackBtn();
            }
            else
            {
                // For the newest level, currentlevel becomes the first id from GetNextLevel,
                // unless that id is the same level; newest is cleared so it applies once.
                if(newest)
                {
                    newest = false;
                    int[] ids =  GameManager.localdata.GetNextLevel(BattleManager.GetInstance().currentlevel.id);

                    if(ids[0] != BattleManager.GetInstance().currentlevel.id)
                    {
                        BattleManager.GetInstance().currentlevel = GameManager.localdata.GetLevelInfo(ids[0]);
                    }
                }
                Show(false);
                BattleManager.GetInstance().EndBattle();
                LoadingPanel.GetInstance().UnloadScene(()=>{
                    MainMenu.GetInstance().Show(true);
                });
            }    
        }
          

             
    }

    public void SetDes(string win)
    {
        gcom.GetChild("win").text = win;
    }

    /// <summary>
    /// Shows the panel first, so its component and reward slots exist before they are filled. The
    /// level save is skipped for the AI-country battle types.
    /// </summary>
    public void Refresh(List<RewardProcess> prolist,List<Reward> rewardlist)
    {
        Show(true);

        if(BattleManager.GetInstance().battletype != BattleType.AICOUNTRY
        && BattleManager.GetInstance().battletype != BattleType.AICOUNTRYBACK
        && BattleManager.GetInstance().battletype != BattleType.AICOUNTRYSPECIAL)
        {
            LevelInfo li = BattleManager.GetInstance().currentlevel;

            if(li.isDaily)
            {
                // Daily levels are saved through their own record, with 3 passed as the star
                // value.
                GameManager.savedata.UpdateDailyLevelSave(li.id,3);
            }
            else
            {
                // Must be read before UpdateLevelSave, which may advance NewLevelID; reset first, so an
                // earlier win leaves no mark.
                newest = false;
                if(li.id == GameManager.savedata.NewLevelID)
                {
                    newest = true;
                }

                GameManager.savedata.UpdateLevelSave(li.id,3);

                // Scans the five unlock levels; the first one matching this level with guide flag
                // i+1 still 0 gets that flag set to 1. Except for i == 2, it also makes the main
                // menu return in guide mode.
                for(int i = 0; i < 5; i++)
                {
                    if(li.id == GameManager.GetInstance().UnlockLevel[i] && GameManager.savedata.account.guide[i + 1] == 0)
                    {
                        if(i != 2)
                        {
                            MainMenu.GetInstance().backtype = BackMainType.GUIDE;
                        }
                        GameManager.savedata.SetGuide(i+1,1);
                        break;
                    }
                }
            }
   
        }
        

        if(GameManager.savedata.account.guide[0] < 5)
        {
            MainMenu.GetInstance().backtype = BackMainType.GUIDE;
        }

        // Advances the first guide's step counter and defers Guide01 to ShowButton.
        if(!Guide01.GetInstance().guideOver)
        {
            GameManager.savedata.SetGuideStep(0,GameManager.savedata.account.guidestep[0] + 1);
            guide01 = true;
        }

        reward = prolist;

        this.rewardlist = rewardlist;

        // Relinks navigation around hidden slots. With one reward, slot 0 is shown; at i = 1 slot
        // 0 gets right link 0 and down link 5, and at i = 2 slot 1 gets right link 0. Shown
        // neighbours use -1 instead.
        for(int i = 0; i < rewardirtems.Count; i++)
        {
            if(i < rewardlist.Count)
            {
                rewardirtems[i].gcom.visible = true;
                rewardirtems[i].Refresh(rewardlist[i],2);


                if(i - 1 >= 0)
                {
                    rewardirtems[i-1].transform.GetComponent<TVBtnG>().AppointRightBtn = -1;
                }

                if(i == 1)
                {
                    rewardirtems[0].transform.GetComponent<TVBtnG>().AppointDownBtn = -1;
                }
            }
            else
            {
                rewardirtems[i].gcom.visible = false;
                if(i - 1 >= 0)
                {
                    rewardirtems[i-1].transform.GetComponent<TVBtnG>().AppointRightBtn = 0;
                }

                if(i == 1)
                {
                    rewardirtems[0].transform.GetComponent<TVBtnG>().AppointDownBtn = 5;
                }
            }
        }

        // The next button's up link is the count of rewards; for one reward it is 1.
        btns[4].AppointUpBtn = rewardlist.Count;

    }

    /// <summary>
    /// Show sets timeScale to 1 before starting this, because WaitForFixedUpdate never resumes
    /// while time is frozen. It waits 15 fixed steps before showing rewards and 25 more before
    /// enabling input and buttons.
    /// </summary>
    private IEnumerator ShowButton()
    {
        for(int i = 0; i < 15; i++)
        {
            yield return new WaitForFixedUpdate();
        }
        list.visible = true;

        for(int i = 0; i < 25; i++)
        {
            yield return new WaitForFixedUpdate();
        }

        control.StopReceivingTouch = false;
        gcom.GetChild("buttonGroup").visible = true;

        // Runs the pending first guide once, then marks it finished in the save and on Guide01.
        if(guide01)
        {
            guide01 = false;
            Guide01.GetInstance().Show(true);

            GameManager.savedata.SetGuide(0,2);
            GameManager.savedata.SetGuideStep(0,0);

            Guide01.GetInstance().guideOver = true;
        }
    }

    /// <summary>
    /// A missing component, on first use or after Dispose, loads the package and rebuilds the
    /// panel.
    /// </summary>
    public override void Show(bool b)
    {
        if(gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/battlewin");

            GComponent g = UIPackage.CreateObject("battlewin", "BattleWinNoStarPanel").asCom;
            GRoot.inst.AddChild(g);
            Init(g);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);

        if(b)
        {
            UIControlG.GetInstance().changeUIImmediatly(transform.gameObject);
            // On show, time is unfrozen and input is blocked, with buttons hidden, until
            // ShowButton re-enables them.
            Time.timeScale = 1;

            control.StopReceivingTouch = true;
            gcom.GetChild("buttonGroup").visible = false;
            mono.StartCoroutine(ShowButton());
        }
        else
        {
            // Hiding unloads the package and disposes the panel, so the next Show rebuilds it.
            UIPackage.RemovePackage("ui/battlewin");
            Dispose();
        }
    }
}
