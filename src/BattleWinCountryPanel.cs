/*
 * Shows the post-battle victory screen that turns the first reward into country experience, lists
 * the remaining rewards and animates the experience bar. Open fills the labels and reward slots
 * through RefreshUi, then either starts the AddExpBefore coroutine or, at the top level, shows the
 * buttons at once. AddExpBefore adds the experience to the save and animates the bar. After a
 * level-up it opens CountryLevelUpPanel, whose callback runs AddExpAfter or ShowButton. Touch
 * input stays off from the start of the animation until ShowButton, or the top-level branch, turns
 * it back on. Hiding the panel disposes it, and the next Show builds it again from the UI package.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using FairyGUI;

public class BattleWinCountryPanel : GPanelBase
{
    /// <summary>
    /// One wrapper per child already in the "rewardList" layout, built once in Init. RefreshUi
    /// shows the first N of them for N rewards and hides the rest.
    /// </summary>
    List<RewardItem> rewardirtems = new List<RewardItem>();

    MonoComponent mono;
    private ControlUITVG control;

    /// <summary>
    /// Percentage points the bar advances per fixed update. Each animation coroutine recomputes it
    /// before its loop.
    /// </summary>
    private float addSpeed = 1f;
    /// <summary>
    /// Country experience gained from this battle, taken from the first reward in Open.
    /// </summary>
    private int exp;

    private GObject sureBtn;
    private GObject countrylv;
    private GObject countryexp;
    private GObject expbar;
    private GObject note;
    private GObject detailBtn;

    #region PaneSet
    private static BattleWinCountryPanel _instance = null;
    public static BattleWinCountryPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BattleWinCountryPanel();
        }
        return _instance;
    }

    ///////////////////////
    public BattleWinCountryPanel()
    {

    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        detailBtn = c.GetChild("DetailBtn");
        sureBtn = c.GetChild("SureBtn");

        countrylv = c.GetChild("countrylv");
        countryexp = c.GetChild("countryexp");
        expbar = c.GetChild("expbar");
        note = c.GetChild("note");

      
        mono = transform.gameObject.AddComponent<MonoComponent>();

        // Collects a TVBtnG for each reward item, then the detail button and the confirm button,
        // in that order, for control.refreshButtonsTable.
        List<TVBtnG> datas = new List<TVBtnG>();

        GList list = gcom.GetChild("rewardList").asList;
        // Lets slots hidden by RefreshUi take no space in the list layout.
        list.foldInvisibleItems = true;
        rewardirtems.Clear();
        // The list is never resized, so the number of reward slots is the number of children in
        // the layout.
        for (int i = 0; i < list.GetChildren().Length; i++)
        {
            RewardItem ritem = new RewardItem();
            ritem.Init(list.GetChildAt(i).asCom);
            rewardirtems.Add(ritem);
            datas.Add(UIManager.GetInstance().AddTvBtnG(ritem.gcom));
        }

        sureBtn.onClick.Add(onSureBtn);

        detailBtn.onClick.Add(DetailBtn);
        datas.Add(UIManager.GetInstance().AddTvBtnG(detailBtn));

        datas.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));


        datas.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        control.refreshButtonsTable(datas, datas.Count, 3, 0, 3, 1);
    }

    void onSureBtn()
    {
        // Show(false) disposes this panel and removes its packages before the battle is ended. The
        // main menu appears only in the callback, after the scene has unloaded.
        Show(false);
        BattleManager.GetInstance().EndBattle();
        LoadingPanel.GetInstance().UnloadScene(() =>
        {
            MainMenu.GetInstance().Show(true);
        });
    }

    public void DetailBtn()
    {
        BattleDetailPanel.GetInstance().Show(true);
    }

    /// <summary>
    /// rewardlist[0] must be the experience reward. Its count becomes exp and it is removed from
    /// the caller's list, so only the remaining entries fill the slots. RefreshUi runs before any
    /// experience is added, so the bar first shows the old values.
    /// </summary>
    public void Open(List<Reward> rewardlist, string enemyName, bool isBack)
    {
        Show(true);

        exp = rewardlist[0].count;
        rewardlist.RemoveAt(0);
        RefreshUi(rewardlist);

        if (!isBack)
        {
            note.text = "成功掠夺" + enemyName + "的主公府！";
        }
        else
        {
            note.text = "成功取得被" + enemyName + "掠夺的资源！";
        }
         
        // The level is below the id of the last countryminelist entry, which acts as the level
        // cap, so experience is added and animated. At the cap, no experience is added.
        if (GameManager.savedata.countrysave.lv < GameManager.localdata.countryminelist[GameManager.localdata.countryminelist.Count - 1].id)
        {
            // Touch stays blocked while the bar animates. ShowButton, or the top-level branch
            // after a level-up, restores it.
            gcom.touchable = false;
            control.StopReceivingTouch = true;
            mono.StartCoroutine(AddExpBefore());
 
        }
        else
        {
            SetControllerState("isFull", 1);
            ShowButton();
        }
    }
    /// <summary>
    /// Captures the bar state, adds exp to the save, waits, then animates the bar. If a level was
    /// gained, it fills the bar to 100 and hands off to CountryLevelUpPanel.
    /// </summary>
    IEnumerator AddExpBefore()
    {

        CountrySave countrysave = GameManager.savedata.countrysave;
        int expBefore = countrysave.exp;
        float valueBefore = (float)expBefore / (float)countrysave.GetMineInfo().upExp * 100f;
        // Read before AddCountryExp, because GetMineInfo reflects the save's current level, which
        // may change on the next call.
        int maxBefore = countrysave.GetMineInfo().upExp;

        bool hasuplv = false;

        hasuplv = GameManager.savedata.AddCountryExp(exp);
        float valueAfter = (float)countrysave.exp / (float)countrysave.GetMineInfo().upExp * 100f;
        int maxAfter = countrysave.GetMineInfo().upExp;
        int expAfter = countrysave.exp;
        // Holds the old bar for 50 fixed updates before animating.
        for (int i = 0; i < 50; i++)
        {
            yield return new WaitForFixedUpdate();
        }

        // A gap under 30 points is spread over 30 steps, and a larger gap moves 1 point per step.
        // For example, a fill from 40 to 55 gives 15/30 = 0.5 per step, and a level-up from 80
        // gives 20/30 ≈ 0.67 per step up to 100.
        if (hasuplv)
            if (100 - valueBefore < 30)
            {
                addSpeed = (100 - valueBefore) / 30;
            }
            else
            {
                addSpeed = 1f;
            }
        else
            if (valueAfter - valueBefore < 30)
        {
            addSpeed = (valueAfter - valueBefore) / 30;
        }
        else
        {
            addSpeed = 1f;
        }

        if (hasuplv)
        {
            // Values past 100 are clamped so the final frame shows exactly maxBefore/maxBefore.
            while (valueBefore < 100f)
            {
                valueBefore += addSpeed;
                if (valueBefore > 100f)
                {
                    valueBefore = 100;
                }
                expbar.asProgress.value = valueBefore;
                expbar.asCom.GetChild("titleShow").text = (int)(maxBefore * valueBefore / 100f) + "/" + maxBefore;
                yield return new WaitForFixedUpdate();
            }

            countrylv.text = "等级" + countrysave.lv;

            // Still below the cap after levelling, the bar restarts at 0 with the new level's
            // maximum. The rest of the experience is animated only after the level-up panel's
            // callback.
            if (countrysave.lv < GameManager.localdata.countryminelist[GameManager.localdata.countryminelist.Count - 1].id)
            {
                expbar.asProgress.value = 0;
                expbar.asCom.GetChild("titleShow").text ="0/"+ maxAfter;
                CountryLevelUpPanel.GetInstance().Open(() =>
                {
                    mono.StartCoroutine(AddExpAfter());
                });
            }
            else
            {
                // The cap has now been reached, so touch is restored here and the buttons appear
                // once the level-up panel calls back.
                CountryLevelUpPanel.GetInstance().Open(() =>
                {
                    ShowButton();
                });
                gcom.touchable = true;
                control.StopReceivingTouch = false;
            }
           
        }
        else
        {
            // With no level-up, the bar animates only up to the new ratio. The last step prints
            // the exact expAfter instead of a rounded fraction.
            while (valueBefore < valueAfter)
            {
                valueBefore += addSpeed;
                if (valueBefore >= valueAfter)
                {
                    valueBefore = valueAfter;
                    expbar.asCom.GetChild("titleShow").text = expAfter + "/" + maxBefore;
                }
                else
                {
                    expbar.asCom.GetChild("titleShow").text = (int)(maxBefore * valueBefore / 100f) + "/" + maxBefore;
                }

                expbar.asProgress.value = valueBefore;
                yield return new WaitForFixedUpdate();
            }
            ShowButton();
        }
    }

    /// <summary>
    /// Animates from 0 to the experience left over in the new level, then shows the buttons. For
    /// example, 12 of 40 gives 30 points at 1 per step, while 6 of 40 gives 15 points at 0.5 per
    /// step.
    /// </summary>
    IEnumerator AddExpAfter()
    {

        CountrySave countrysave = GameManager.savedata.countrysave;
        float valueBefore = 0;
        int expAfter = countrysave.exp;
        float valueAfter = (float)expAfter / (float)countrysave.GetMineInfo().upExp * 100f;
        int maxAfter = countrysave.GetMineInfo().upExp;

        if(valueAfter<30)
        {
            addSpeed = valueAfter/ 30;
        }
        else
        {
            addSpeed = 1f;
        }
        while (valueBefore < valueAfter)
        {
            valueBefore += addSpeed;
            if (valueBefore >= valueAfter)
            {
                valueBefore = valueAfter;
                expbar.asCom.GetChild("titleShow").text = expAfter + "/" + maxAfter;
            }
            else
            {
                expbar.asCom.GetChild("titleShow").text = (int)(maxAfter * valueBefore / 100f) + "/" + maxAfter;
            }

            expbar.asProgress.value = valueBefore;
            yield return new WaitForFixedUpdate();
        }
        ShowButton();
    }

    /// <summary>
    /// Ends the locked state by revealing the button group, restoring touch and selecting the
    /// current navigation button.
    /// </summary>
    void ShowButton()
    {
        gcom.GetChild("buttonGroup").visible = true;
        gcom.touchable = true;
        control.StopReceivingTouch = false;
        control.nowBtn.ChooseNow(true, false);
    }

    void RefreshUi(List<Reward> rewardlist)
    {

        CountrySave countrySave = GameManager.savedata.countrysave;
        countrylv.text = "等级" + countrySave.lv;
        countryexp.text = "经验+" + exp;
        expbar.asProgress.value = (float)countrySave.exp / (float)countrySave.GetMineInfo().upExp * 100f;
        expbar.asCom.GetChild("titleShow").text = countrySave.exp + "/" + countrySave.GetMineInfo().upExp;
        for (int i = 0; i < rewardirtems.Count; i++)
        {

            if (i < rewardlist.Count)
            {
                rewardirtems[i].gcom.visible = true;
                rewardirtems[i].Refresh(rewardlist[i], 1);
            }
            else
            {
                rewardirtems[i].gcom.visible = false;
            }
        }

        // For one to three rewards, sureBtn's AppointUpBtn is set to the reward count. Any other
        // count leaves it unchanged.
        switch (rewardlist.Count)
        {
            case 1:

                UIManager.GetInstance().AddTvBtnG(sureBtn).AppointUpBtn = 1;
                break;
            case 2:
                UIManager.GetInstance().AddTvBtnG(sureBtn).AppointUpBtn = 2;
                break;
            case 3:
                UIManager.GetInstance().AddTvBtnG(sureBtn).AppointUpBtn = 3;
                break;
        }
    }

    public override void Show(bool b)
    {
        // Builds the panel on first use or after Dispose, by loading both packages and creating
        // the component full screen.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/battlewin");
            UIPackage.AddPackage("ui/countryres");
            GComponent com = UIPackage.CreateObject("battlewin", "BattleWinCountryPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);

        if (b)
        {
            // Resets time scale to normal speed whenever the panel is shown.
            Time.timeScale = 1;
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // Hiding is a full teardown: the panel is unregistered, its packages are removed and
            // it is disposed, so the next Show rebuilds it.
            UIPackage.RemovePackage("ui/battlewin");
            UIPackage.RemovePackage("ui/countryres");
            Dispose();
        }
    }

    #endregion PaneSet
}
