using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using GSDK;
using DG.Tweening;
using FairyGUI;
using LitJson;

public class BattleDetailPanel : GPanelBase
{
    private int maxcount = 0;
    private int chooseindex = 0;
    /// <summary>
    /// Holds one HeroDamageUI per child already placed in the "self" list, in child order. Refresh
    /// fills these by position and trims the ones beyond maxcount; enemylist does the same for
    /// "enemy".
    /// </summary>
    private List<HeroDamageUI> selflist = new List<HeroDamageUI>();
    private List<HeroDamageUI> enemylist = new List<HeroDamageUI>();
    /// <summary>
    /// Lazily created by GetInstance. Show builds its UI when gcom or transform is missing.
    /// </summary>
    private static BattleDetailPanel _instance;
    public BattleDetailPanel()
    {
    }

    ///<summary> 获取唯一实例 </summary>
    public static BattleDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BattleDetailPanel();
        }
        return _instance;
    }

    /// <summary>
    /// Show calls this on first use. It wires the close button and the up and down actions to the
    /// TV controller, then wraps each row that already exists in the two lists.
    /// </summary>
    public override void Init(GComponent c)
    {

        base.Init(c);

        // The ControlUITVG on the panel's game object takes directional input, and upAction and
        // downAction send that input to Up and Down.
        ControlUITVG controlg = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        controlg.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);

        controlg.upAction = Up;
        controlg.downAction = Down;
        List<TVBtnG> results = new List<TVBtnG>();
        controlg.isGetOldBut = false;
        // The button list passed here is empty with zero counts, so the panel's input runs through
        // backBtn and the up and down actions set above.
        controlg.refreshButtonsTable(results, results.Count, results.Count, 1, 1, 0);

        // No rows are created here. The list's existing children are wrapped, so the number of
        // rows in the UI package caps how many heroes each side can show.
        var right = c.GetChild("self").asList;
        right.foldInvisibleItems = false;
        var rightchilds = right.GetChildren();
        for (int i = 0; i < rightchilds.Length; i++)
        {
            var unit = new HeroDamageUI();
            unit.Init(rightchilds[i].asCom);
            selflist.Add(unit);
        }

        var left = c.GetChild("enemy").asList;
        right.foldInvisibleItems = false;
        var leftchilds = left.GetChildren();
        for (int i = 0; i < leftchilds.Length; i++)
        {
            var unit = new HeroDamageUI();
            unit.Init(leftchilds[i].asCom);
            enemylist.Add(unit);
        }
    }

    /// <summary>
    /// Scrolls both lists to the same index so self and enemy rows stay side by side. It stops at
    /// index 0.
    /// </summary>
    private void Up()
    {
        if (chooseindex > 0)
        {
            chooseindex--;
            gcom.GetChild("self").asList.ScrollToView(chooseindex, true, true);
            gcom.GetChild("enemy").asList.ScrollToView(chooseindex, true, true);
            RefreshArrow();
        }
    }

    private void Down()
    {
        // The bound is maxcount minus 3. With maxcount 6, chooseindex+1 < 3 lets the index go
        // 0→1→2 and then stop. With four or fewer rows it never moves.
        if (chooseindex + 1 < maxcount - 3)
        {
            chooseindex++;
            gcom.GetChild("self").asList.ScrollToView(chooseindex, true, true);
            gcom.GetChild("enemy").asList.ScrollToView(chooseindex, true, true);
            RefreshArrow();
        }
    }

    /// <summary>
    /// Uses the same tests as Down and Up, so an arrow shows only when pressing that direction
    /// would scroll.
    /// </summary>
    private void RefreshArrow()
    {
        if (chooseindex + 1 < maxcount - 3)
        {
            gcom.GetChild("down").visible = true;
        }
        else
        {
            gcom.GetChild("down").visible = false;
        }

        if (chooseindex > 0)
        {
            gcom.GetChild("up").visible = true;
        }
        else
        {
            gcom.GetChild("up").visible = false;
        }
    }

    ///<summary> 刷新结算界面 </summary>
    public void Refresh()
    {
        // The first hero's dps is the full-bar reference for every row's slider, so a hero whose
        // dps equals top fills its bar.
        List<Hero> herolist = BattleManager.GetInstance().GetDpsHeroList();
        int top = herolist[0].attribute.dps;
        int selfIndex = 0;
        int enemyIndex = 0;
        // Heroes go into slots by team in list order. Any teamtype other than SELF lands in the
        // enemy column.
        for (int i = 0; i < herolist.Count; i++)
        {
            if (herolist[i].teamtype == TeamType.SELF)
            {
                selflist[selfIndex].Refresh(herolist[i].info, herolist[i].attribute.defeat, herolist[i].attribute.dps, top, true, herolist[i].attribute.star, herolist[i].attribute.lv);
                selfIndex++;
            }
            else
            {
                enemylist[enemyIndex].Refresh(herolist[i].info, herolist[i].attribute.defeat, herolist[i].attribute.dps, top, false, herolist[i].attribute.star, herolist[i].attribute.lv);
                enemyIndex++;
            }
        }
        // This is the longer of the two columns. Example: 5 self and 3 enemy heroes give maxcount
        // 5.
        maxcount = selfIndex > enemyIndex ? selfIndex : enemyIndex;
        // Slots past maxcount are disposed and removed from both lists. The loop walks from the
        // end so removal does not shift indexes still to be visited.
        for (int i = selflist.Count - 1; i >= maxcount; i--)
        {
            selflist[i].Dispose();
            selflist.RemoveAt(i);
        }
        for (int i = enemylist.Count - 1; i >= maxcount; i--)
        {
            enemylist[i].Dispose();
            enemylist.RemoveAt(i);
        }
        // Slots between a side's count and maxcount stay but are hidden. With 5 and 3, enemy slots
        // 3 and 4 are hidden so both columns keep equal length.
        for (int i = selfIndex; i < selflist.Count; i++)
        {
            selflist[i].gcom.visible = false;
        }
        for (int i = enemyIndex; i < enemylist.Count; i++)
        {
            enemylist[i].gcom.visible = false;
        }
        RefreshArrow();
    }

    /// <summary>
    /// Resets the scroll position and drops the row wrappers. Init builds them again on the next
    /// creation.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        chooseindex = 0;
        selflist.Clear();
        enemylist.Clear();
    }

    public override void Show(bool b)
    {

        // The UI is built from the "battle" package. This method does not add that package, so it
        // must already be loaded.
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("battle", "BattleDetailPanel").asCom;
            GRoot.inst.AddChild(com);
            this.Init(com);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        
            base.Show(b);

            // Opening hides any result panel that currently has a transform, registers with
            // UIControlG and fills the rows. Closing makes those panels visible again, unregisters
            // and disposes, so the detail view sits over the result screen and returns to it.
            if (b)
            {
                if (BattleWinPanel.GetInstance().transform != null)
                {
                    BattleWinPanel.GetInstance().gcom.visible = false;
                }
                if (BattleLosePanel.GetInstance().transform != null)
                {
                    BattleLosePanel.GetInstance().gcom.visible = false;
                }
                if (BestHeroPanel.GetInstance().transform != null)
                {
                    BestHeroPanel.GetInstance().gcom.visible = false;
                }
                if (AILosePanel.GetInstance().transform != null)
                {
                    AILosePanel.GetInstance().gcom.visible = false;
                }
                UIControlG.GetInstance().addUI(transform.gameObject);
                Refresh();
            }
            else
            {
                if (BattleWinPanel.GetInstance().transform != null)
                {
                    BattleWinPanel.GetInstance().gcom.visible = true;
                }
                if (BattleLosePanel.GetInstance().transform != null)
                {
                    BattleLosePanel.GetInstance().gcom.visible = true;
                }
                if (BestHeroPanel.GetInstance().transform != null)
                {
                    BestHeroPanel.GetInstance().gcom.visible = true;
                }
                if (AILosePanel.GetInstance().transform != null)
                {
                    AILosePanel.GetInstance().gcom.visible = true;
                }
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            }
       
    }
}

///<summary> 结算界面英雄副本伤害ui </summary>
public class HeroDamageUI : GPanelBase
{
    /// <summary>
    /// Wraps the child "n2", which Refresh also uses for the enemy icon override.
    /// </summary>
    private HeroIcon heroIcon;
    public HeroDamageUI()
    {
    }

    public override void Init(GComponent c)
    {

        base.Init(c);
        heroIcon = new HeroIcon();
        heroIcon.Init(gcom.GetChild("n2").asCom);
    }

    ///<summary> 刷新 </summary>
    public void Refresh(HeroInfo info, int defeat, int damage, int top, bool isself, int star, int lv)
    {
        heroIcon.Refresh(new HeroSave(info.id, lv, star));
        gcom.text = info.name;
        gcom.GetChild("defeat").asTextField.text = defeat + string.Empty;
        // Damage text is wrapped in a FairyGUI color tag with two colors.
        gcom.GetChild("damage").asTextField.text = "[color=#FFFFFF,#FFD500]" + damage + "[/color]";
        gcom.GetChild("slider").asProgress.value = ((float)damage / (float)top) * (float)100;
        // Controller c1 on the slider picks the bar style: index 0 for self, 1 for enemy.
        if (isself)
        {
            gcom.GetChild("slider").asProgress.GetController("c1").selectedIndex = 0;
        }
        else
        {
            gcom.GetChild("slider").asProgress.GetController("c1").selectedIndex = 1;

            // Enemy heroes use the "-2" variant of their icon from the Lib package when that item
            // exists. Otherwise the icon HeroIcon set stays.
            string url = "ui://Lib/" + info.icon + "-2";
            if (UIPackage.GetItemByURL(url) != null)
            {
                gcom.GetChild("n2").icon = url;
            }
        }
    }
}


///<summary> 战斗失败结算panel </summary>
public class BattleLosePanel : GPanelBase
{
    private static BattleLosePanel _instance;

    /// <summary>
    /// Order is train, hero, equip, detail, back, back. Show sets AppointUpBtn on index 4, the back
    /// button.
    /// </summary>
    private List<TVBtnG> btns = new List<TVBtnG>();
    public BattleLosePanel()
    {
    }

    ///<summary> 获取唯一实例 </summary>
    public static BattleLosePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BattleLosePanel();
        }
        return _instance;
    }

    /// <summary>
    /// Called from Show after the "battlelose" package is added. It wires five buttons and
    /// registers them with the TV controller in the order of btns.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG controlg = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject backbtn = c.GetChild("BackBtn");
        backbtn.onClick.Add(BackBtn);
        GObject detailbtn = c.GetChild("DetailBtn");
        detailbtn.onClick.Add(DetailBtn);

        GObject hero = c.GetChild("GotoPubHero");
        hero.onClick.Add(GotoPubHero);
        GObject equip = c.GetChild("GotoPubEquip");
        equip.onClick.Add(GotoPubEquip);
        GObject train = c.GetChild("GotoTrain");
        train.onClick.Add(GotoTrain);

        btns.Clear();
        btns.Add(UIManager.GetInstance().AddTvBtnG(train));
        btns.Add(UIManager.GetInstance().AddTvBtnG(hero));
        btns.Add(UIManager.GetInstance().AddTvBtnG(equip));
        btns.Add(UIManager.GetInstance().AddTvBtnG(detailbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(backbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(backbtn));

        controlg.isGetOldBut = true;
        controlg.refreshButtonsTable(btns, btns.Count, 3, 2 ,1, 1);
    }

    ///<summary> 详情 </summary>
    public void DetailBtn()
    {
        // BattleDetailPanel.Show(true) hides this panel while the detail view is open and shows it
        // again when that view closes.
        BattleDetailPanel.GetInstance().Show(true);
    }

    ///<summary> 去武将招募 </summary>
    private void GotoPubHero()
    {
        MainMenu.GetInstance().backtype = BackMainType.PubHero;
        Show(false);
        BattleManager.GetInstance().EndBattle();
        LoadingPanel.GetInstance().UnloadScene(delegate
        {
            MainMenu.GetInstance().Show(true);
        });

    }

    ///<summary>去装备招募 </summary>
    private void GotoPubEquip()
    {
        MainMenu.GetInstance().backtype = BackMainType.PubEquip;
        Show(false);
        BattleManager.GetInstance().EndBattle();
        LoadingPanel.GetInstance().UnloadScene(delegate
        {
            MainMenu.GetInstance().Show(true);
        });

    }

    ///<summary> 去英雄培养 </summary>
    private void GotoTrain()
    {
        MainMenu.GetInstance().backtype = BackMainType.TRAIN;
        Show(false);
        BattleManager.GetInstance().EndBattle();
        LoadingPanel.GetInstance().UnloadScene(delegate
        {
            MainMenu.GetInstance().Show(true);
        });

    }

    ///<summary> 点击返回开始界面 </summary>
    private void BackBtn()
    {
        Show(false);
        BattleManager.GetInstance().EndBattle();

        LoadingPanel.GetInstance().UnloadScene(delegate
        {
            MainMenu.GetInstance().Show(true);
        });
    }

    public override void Show(bool b)
    {
        // The package is added before the object is created and removed on hide, so every show
        // after a hide loads it again.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/battlelose");
            GComponent com = UIPackage.CreateObject("battlelose", "BattleLosePanel").asCom;
            GRoot.inst.AddChild(com);
            this.Init(com);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        
            base.Show(b);

            if (b)
            {

                UIControlG.GetInstance().changeUIImmediatly(transform.gameObject);
                // Showing this panel resets time scale to 1.
                Time.timeScale = 1;
                // When guide[2] is below 4, the panel takes controller state 1 and the back
                // button's up target is 2. Otherwise it takes state 2 and target 3.
                if (GameManager.savedata.account.guide[2] < 4)
                {
                    SetControllerState("c1", 1);
                    btns[4].AppointUpBtn=2;
                }
                else
                {
                    btns[4].AppointUpBtn = 3;
                    SetControllerState("c1", 2);
                }


            }
            else
            {
                // The package is removed before Dispose, and the next Show rebuilds the panel from
                // scratch.
                UIPackage.RemovePackage("ui/battlelose");
                Dispose();
            }

    }

}
