/*
 * Shows the victory screen and records the result. Refresh stores stars and tutorial flags in the
 * save data, fills up to three reward slots and relinks their remote-control navigation, and calls
 * Show(true) to start StarAnimation. StarAnimation plays one transition per earned star; the last
 * one calls AnimationOver, and ShowButton then reveals the rewards and the buttons and unlocks
 * input. The newest and guide01 flags carry state from Refresh to NextBtn and ShowButton. Hiding
 * removes the package and disposes the panel.
 */
using System.Collections;
using System.Collections.Generic;

public class BattleWinPanel : GPanelBase
{
    #region variable
    private List<FairyGUI.GTextField> textlist = new List<FairyGUI.GTextField>();

    private static BattleWinPanel _instance;
    private List<RewardProcess> reward;
    private List<Reward> rewardlist;
    private List<RewardItem> rewardirtems = new List<RewardItem>();

    private FairyGUI.GList list;

    /// <summary>
    /// Stars earned, stored by Refresh; StarAnimation uses it to decide which star transition
    /// carries the AnimationOver callback.
    /// </summary>
    private int starcount;
    private MonoComponent mono;

    public FairyGUI.GObject nextbtn;

    private ControlUITVG control;
    private List<TVBtnG> btns;
    #endregion
    /// <summary>
    /// Set when Refresh advances the first tutorial's step; ShowButton consumes it and opens
    /// Guide01 once.
    /// </summary>
    private bool guide01;
    /// <summary>
    /// True when the won level was the save's NewLevelID before UpdateLevelSave ran; NextBtn reads
    /// it and clears it.
    /// </summary>
    private bool newest;
    #region function
    public static BattleWinPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BattleWinPanel();
        }
        return _instance;
    }
    #region override function
    public override void Init(FairyGUI.GComponent c)
    {
        base.Init(c);
        textlist.Clear();
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        //btn

        FairyGUI.GObject cancelbtn = (c.GetChild("DetailBtn"));
        cancelbtn.onClick.Add(DetailBtn);
        nextbtn = (c.GetChild("NextBtn"));
        nextbtn.onClick.Add(NextBtn);
        btns = new List<TVBtnG>();
        list = gcom.GetChild("rewardlist").asList;
        list.foldInvisibleItems = true;
        list.visible = false;
        rewardirtems.Clear();
        // Three reward slots are taken from the list's first three children; Refresh hides any
        // slot that has no reward.
        for (int i = 0; i < 3; i++)
        {
            
            RewardItem it = new RewardItem();
            it.Init(list.GetChildAt(i).asCom);
            it.gcom.visible = false;
            rewardirtems.Add(it);
            btns.Add(UIManager.GetInstance().AddTvBtnG(it.gcom));
        }
        // Table order: indices 0 to 2 are the reward slots, 3 is Detail, and 4 and 5 are both
        // entries for the Next button. Refresh relies on these indices.
        btns.Add(UIManager.GetInstance().AddTvBtnG(cancelbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(nextbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(nextbtn));
        control.refreshButtonsTable(btns, btns.Count, 3, 2, 1, 1);
        control.isGetOldBut = true;

        // The star-condition labels are fixed text, set once when the panel is built.
        gcom.GetChild("star2Text").text = "二星条件：战损≥" + (30).ToString()+ "%";
        gcom.GetChild("star3Text").text = "三星条件：战损≥" + (50).ToString()+ "%";
    }
    #endregion
    #region 框体方法
    public void DetailBtn()
    {
        BattleDetailPanel.GetInstance().Show(true);
    }
    public void BackBtn()
    {
        Show(false);
        BattleManager.GetInstance().EndBattle();
        LoadingPanel.GetInstance().UnloadScene(delegate
        {
            MainMenu.GetInstance().Show(true);
        });
    }
    void NextBtn()
    {
        // AI country and daily battles always return straight to the main menu.
        if (BattleManager.GetInstance().battletype == BattleType.AICOUNTRY ||
            BattleManager.GetInstance().battletype == BattleType.AICOUNTRYBACK ||
            BattleManager.GetInstance().battletype == BattleType.Daily )
        {
            Show(false);
            BattleManager.GetInstance().EndBattle();
            LoadingPanel.GetInstance().UnloadScene(delegate
            {
                MainMenu.GetInstance().Show(true);
            });
        }
        else
        {
            // If NewLevelID still equals the current level after the save update, Next behaves
            // exactly like BackBtn.
            if (GameManager.savedata.NewLevelID == BattleManager.GetInstance().currentlevel.id)
            {
                BackBtn();
            }
            else
            {
                // After a first clear, the current level is moved to the first id returned by
                // GetNextLevel, unless that id is the same level.
                if (newest)
                {
                    newest = false;
                    int[] ids = GameManager.localdata.GetNextLevel(BattleManager.GetInstance().currentlevel.id);
                    
                    if (ids[0] != BattleManager.GetInstance().currentlevel.id)
                    {
                        BattleManager.GetInstance().currentlevel = GameManager.localdata.GetLevelInfo(ids[0]);
                    }
                }
                
                Show(false);
                BattleManager.GetInstance().EndBattle();
                LoadingPanel.GetInstance().UnloadScene(delegate
                {
                    MainMenu.GetInstance().Show(true);
                });
                
            }
        }
    }
    #endregion
    #region other method
    /// <summary>
    /// Show(true) runs first so that Init has built the reward slots before they are filled;
    /// StarAnimation waits three frames, so the filling finishes before the stars play.
    /// </summary>
    public void Refresh(int time, int starcount, List<RewardProcess> prolist, List<Reward> rewardlist)
    {
        this.starcount = starcount;
        Show(true);
        SetControllerState("star", starcount);
        // Save data is only written for battles that are not AI country battles; daily levels go
        // through their own save call.
        if (BattleManager.GetInstance().battletype != BattleType.AICOUNTRY && BattleManager.GetInstance().battletype != BattleType.AICOUNTRYBACK)
        {
            LevelInfo info = BattleManager.GetInstance().currentlevel;
            if (info.isDaily)
            {
                GameManager.savedata.UpdateDailyLevelSave(info.id, starcount);
            }
            else
            {
                // Checked before UpdateLevelSave, which can move NewLevelID on; reading it
                // afterwards would miss the first clear. Reset first, so an earlier win leaves no mark.
                newest = false;
                if (info.id == GameManager.savedata.NewLevelID)
                {
                    newest = true;
                }
                
                GameManager.savedata.UpdateLevelSave(info.id, starcount);
                //判断新手引导
                for (int i = 0; i < 5; i++)
                {
                    if (info.id == GameManager.GetInstance().UnlockLevel[i])
                    {
                        if (GameManager.savedata.account.guide[i + 1] == 0)
                        {
                            if (i != 2)
                            {
                                MainMenu.GetInstance().backtype = BackMainType.GUIDE;
                            }
                            GameManager.savedata.SetGuide(i + 1, 1);
                            break;
                        }
                    }
                }
            }
        }
        // While guide entry 0 is below 5, the main menu returns to the guide, whatever the battle
        // type.
        if (GameManager.savedata.account.guide[0] < 5)
        {
            MainMenu.GetInstance().backtype = BackMainType.GUIDE;
        }

        if (!Guide01.GetInstance().guideOver)
        {
            GameManager.savedata.SetGuideStep(0, GameManager.savedata.account.guidestep[0] + 1);
            guide01 = true;
        }

        reward = prolist;
        this.rewardlist = rewardlist;
        // Example with two rewards: i=1 sets slot 0's right and down links to -1; i=2 hides slot 2
        // and sets slot 1's right link to 0. With one reward, i=1 hides slot 1 and gives slot 0 a
        // right link of 0 and a down link of 5.
        for (int i = 0; i < rewardirtems.Count; i++)
        {
            if (i < rewardlist.Count)
            {
                rewardirtems[i].gcom.visible = true;
                rewardirtems[i].Refresh(rewardlist[i], 2);
                if (i-1 >= 0)
                {
                    rewardirtems[i - 1].transform.GetComponent<TVBtnG>().AppointRightBtn = -1;
                }
                if (i == 1)
                {
                    rewardirtems[0].transform.GetComponent<TVBtnG>().AppointDownBtn = -1;
                }
            }
            else
            {
                rewardirtems[i].gcom.visible = false;
                if (i - 1 >= 0)
                {
                    rewardirtems[i - 1].transform.GetComponent<TVBtnG>().AppointRightBtn = 0;
                }
                if (i == 1)
                {
                    rewardirtems[0].transform.GetComponent<TVBtnG>().AppointDownBtn = 5;
                }
            }
            
        }
        // Entry 4, the first Next entry, gets an up link equal to the reward count, for example 3
        // when all slots are filled.
        btns[4].AppointUpBtn = rewardlist.Count;
    }
    /// <summary>
    /// Waits three frames, then plays star1 and leaves 25 fixed steps between stars. Only the
    /// transition of the last earned star gets AnimationOver: a count of 1 ends on star1, 2 on
    /// star2, and 3 or more on star3. A count of 0 plays star1 with no callback and never reaches
    /// AnimationOver.
    /// </summary>
    IEnumerator StarAnimation()
    {
        int i = 0;
        while (i < 3)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            i++;
        }

        if (starcount == 1)
        {
            gcom.GetTransition("star1").Play(AnimationOver);
        }
        else
        {
            gcom.GetTransition("star1").Play();
        }
        int b;
        for (b = 0; b < 25; b++)
        {
            yield return new UnityEngine.WaitForFixedUpdate();
        }
        if (starcount > 1)
        {
            if (starcount == 2)
            {
                gcom.GetTransition("star2").Play(AnimationOver);
            }
            else
            {
                gcom.GetTransition("star2").Play();
            }
        }
        for (b = 0; b < 25; b++)
        {
            yield return new UnityEngine.WaitForFixedUpdate();
        }
        if (starcount > 2)
        {
            gcom.GetTransition("star3").Play(AnimationOver);
        }
    }
    private void AnimationOver()
    {
        mono.StartCoroutine(ShowButton());
    }
    /// <summary>
    /// After 15 fixed steps the reward list appears; after 25 more, input is unlocked, the buttons
    /// are shown and focus goes to the current button.
    /// </summary>
    IEnumerator ShowButton()
    {
        int b;
        for (b = 0; b < 15; b++)
        {
            yield return new UnityEngine.WaitForFixedUpdate();
        }
        //成果展示
        list.visible = true;
        for (b = 0; b < 25; b++)
        {
            yield return new UnityEngine.WaitForFixedUpdate();
        }
        control.StopReceivingTouch = false;
        //按钮
         gcom.GetChild("buttonGroup").visible = true;
        control.nowBtn.ChooseNow(true);
        // Opens the tutorial only once the buttons are shown, then marks that tutorial as finished
        // so it does not run again.
        if (guide01)
        {
            guide01 = false;
            Guide01.GetInstance().Show(true);
            GameManager.savedata.SetGuide(0, 2);
            GameManager.savedata.SetGuideStep(0, 0);
            Guide01.GetInstance().guideOver = true;
        }
    }
    #endregion
    #region override function
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            FairyGUI.UIPackage.AddPackage("ui/battlewin");
            FairyGUI.GComponent com;
            com = FairyGUI.UIPackage.CreateObject("battlewin", "BattleWinPanel").asCom;
            FairyGUI.GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
			UIControlG.GetInstance().changeUIImmediatly(transform.gameObject);
            UnityEngine.Time.timeScale = 1;
            // Input stays locked until ShowButton releases it at the end of the animations.
            control.StopReceivingTouch = true;
            //按钮
            gcom.GetChild("buttonGroup").visible = false;
            mono.StartCoroutine(StarAnimation());
        }
        else
        {
            // Unloads the package and disposes the panel, so Init runs again on the next show.
            FairyGUI.UIPackage.RemovePackage("ui/battlewin");
            Dispose();
        }
    }
    #endregion
    #region list选中
    
    #endregion
    #endregion
}
