/*
 * Runs the team screen, where heroes are placed in regular positions and special heroes are
 * switched on or off. Init builds one TeamBtn for each child of the team group and gives it a
 * position from GameManager.selfpos. A slot click comes back through OnClick, which stores the
 * current position and opens a choose dialog or another panel; its callbacks then change the save
 * data and call RefreshAll. RefreshAttribute slides the hero detail panel in or out.
 * CheckQuickLevelUp offers at most one paid level-up each time the panel opens.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using System;

public class TeamPanel : GPanelBase {
    private static TeamPanel _instance;

    public List<TeamBtn> btnlist = new List<TeamBtn>();
    public HeroDetail heropaneldetail = new HeroDetail();

    public ControlUITVG control;

    /// <summary>
    /// Hero shown in the detail panel; 0 means the panel has slid out.
    /// </summary>
    private int heroidOld;
    /// <summary>
    /// Position of the last clicked slot; the dialog callbacks read it after the click.
    /// </summary>
    private int currentposid;
    private int currentheroid;
    private GTweener tweener;
    /// <summary>
    /// Cleared after one level-up offer and set again by each Show(true).
    /// </summary>
    private bool canQuickFlag = true;
    public TeamPanel() {

    }

    public static TeamPanel GetInstance() {
        if (_instance == null) {
            _instance = new TeamPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);
        // Clearing the list stops buttons from an earlier Init being refreshed again.
        this.btnlist.Clear();
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);

        List<TVBtnG> btnlist = new List<TVBtnG>();

        GGroup group = gcom.GetChild("teamgroup").asGroup;
        int count = gcom.numChildren;
        int index = 1;
        // The buttons are built in display order, and the nth grouped child gets position
        // selfpos[n-1].
        for (int i = 0; i < count; i++) {
            GObject child = gcom.GetChildAt(i);
            if (child.group == group) {
                btnlist.Add(UIManager.GetInstance().AddTvBtnG(child));

                TeamBtn btn = new TeamBtn();
                btn.posid = GameManager.selfpos[index - 1];
                btn.Init(child.asCom);
                index++;

                this.btnlist.Add(btn);
            }
        }

        heropaneldetail.Init(gcom.GetChild("detailsui").asCom);
        AccountUI accountui = new AccountUI();
        accountui.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(accountui);

        // The navigation grid has 3 columns, with count / 3 rows.
        control.refreshButtonsTable(btnlist, btnlist.Count, 3, btnlist.Count / 3,2,1);
        // Returning from a child panel redraws every slot.
        control.onPanelBack = RefreshAll;
    }

    private void ChooseHero() {
        ChooseHeroPanel.GetInstance().RefreshByTeam(currentposid, currentheroid);
    }

    public void ClickHero(int heroid) {
        int oldpower = GameManager.GetInstance().GetFightPower();
        // The hero first leaves any slot it already holds, so it never appears in two positions.
        int offpos = GameManager.savedata.SetHeroOffByHero(heroid);
        if (offpos > 0) {
            RefreshAll();
        }
        // Because the hero is placed before the level check, GetHighestLevelInTeam counts it too.
        GameManager.savedata.SetHeroOn(currentposid, heroid);

        PowerChangePanel.GetInstance().Refresh(GameManager.GetInstance().GetFightPower() - oldpower);
        RefreshAll();
        RefreshAttribute(heroid);

        CheckQuickLevelUp(heroid);
    }

    private void CheckQuickLevelUp(int heroid) {
        // A hero that is training gets no offer.
        if (canQuickFlag && !GameManager.savedata.IsOnTrain(heroid)) {
            int upLevel = StrongPanel.GetInstance().upLevel;
            HeroSave hero = GameManager.savedata.GetHeroSave(heroid);
            // For a hero at level 10 with upLevel 5 and a team high of 20, the offer appears
            // because 15 <= 20; blue-quality heroes and heroes at level 30 or above are skipped.
            if (hero.GetInfo().quality != Quality.Blue
                && hero.lv < 30 && (hero.lv + upLevel) <= GetHighestLevelInTeam()) {
                int price = GetQuickPrice(hero.lv, upLevel);
                HeroSave newHero = new HeroSave(hero.id, hero.lv + upLevel, hero.star);
                StrongPanel.GetInstance().Open(new HeroStageUpInfo(newHero,new HeroSave(hero)), price);
                canQuickFlag = false;
            }
        }
    }

    private int GetQuickPrice(int lv, int upLevel) {
        // The price is half the training cost between the two levels, rounded to the nearest 10.
        int oldPrice = GameManager.localdata.GetTrainPrice(lv, lv + upLevel) / 2;
        Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~" + oldPrice);
        // 617 has remainder 7, so it becomes 620; 612 has remainder 2, so it becomes 610.
        if ((oldPrice - (oldPrice / 10 * 10)) >= 5) {
            oldPrice = oldPrice / 10 * 10 + 10;
        } else {
            oldPrice = oldPrice / 10 * 10;
        }
        return oldPrice;
    }

    /// <summary>
    /// Empty slots (id 0) are skipped, and a team with no heroes gives 0.
    /// </summary>
    private int GetHighestLevelInTeam() {
        int highestLevel = 0;
        for (int i = 0;i < GameManager.savedata.account.teamlist.Count; i++) {
            int heroid = GameManager.savedata.account.teamlist[i];
            if (heroid != 0) {
                HeroSave hero = GameManager.savedata.GetHeroSave(heroid);
                if (hero.lv > highestLevel) {
                    highestLevel = hero.lv;
                }
            }
        }
        return highestLevel;
    }

    private void HeroOff() {
        int oldpower = GameManager.GetInstance().GetFightPower();

        // The power shown is the difference in fight power from before the change to after it.
        GameManager.savedata.SetHeroOffByPos(currentposid);

        PowerChangePanel.GetInstance().Refresh(GameManager.GetInstance().GetFightPower() - oldpower);
        RefreshAll();

        RefreshAttribute(0);
    }

    private void SpecialUp() {
        int oldpower = GameManager.GetInstance().GetFightPower();

        // A special hero that is already on opens its own panel on that hero; otherwise it is
        // switched on.
        if (GameManager.savedata.GetSpecialHeroSave(currentposid - 6).on) {
            SpecialHeroPanel.GetInstance().OpenImme();
            SpecialHeroPanel.GetInstance().RefreshFromTeam(currentposid - 6);
            SpecialHeroPanel.GetInstance().control.nowBtn.ChooseNow(true, false);
        } else {
            GameManager.savedata.SetSpecialHeroOn(currentposid - 6, true);
        }

        PowerChangePanel.GetInstance().Refresh(GameManager.GetInstance().GetFightPower() - oldpower);
        RefreshAll();
    }

    private void SpecialDown() {
        GameManager.savedata.SetSpecialHeroOn(currentposid - 6, false);
        RefreshAll();
    }

    public void OnClick(int posid) {
        // Stored first because the callbacks given to DirChoosePanel and ChooseHeroPanel run later
        // and read it.
        currentposid = posid;
        if (posid > 6) {
            // While special heroes are still locked, only an unlock notice is shown.
            if (GameManager.savedata.account.guide[1] == 0) {
                NoticePanel.GetInstance().Refresh(GameManager.GetInstance().GetUnlockTips(UnlockModelType.SpecialHero, UnlockBuildingType.Daily, false), false, null, false, false, null);
            } else {
                SpecialHeroSave sp = GameManager.savedata.GetSpecialHeroSave(posid - 6);
                // A special hero that exists but is off gets a dialog with only "up" active: the
                // button is relabelled and "down" is greyed.
                if (sp != null) {
                    if (!GameManager.savedata.GetSpecialHeroSave(currentposid - 6).on) {
                        DirChoosePanel.GetInstance().Refresh(SpecialUp, null, null, null, posid - 6, DirChooseType.SPECIALHERO);
                        DirChoosePanel.GetInstance().gcom.GetChild("Up").text = "[color=#FFFFFF,#FFD500]上 阵[/color]";
                        DirChoosePanel.GetInstance().down.grayed = true;
                    } else {
                        DirChoosePanel.GetInstance().Refresh(SpecialUp, SpecialDown, null, null, posid - 6, DirChooseType.SPECIALHERO);
                    }
                } else {
                    // When the slot has no special hero save, its panel opens directly.
                    SpecialHeroPanel.GetInstance().OpenImme();
                    SpecialHeroPanel.GetInstance().RefreshFromTeam(posid - 6);
                    SpecialHeroPanel.GetInstance().control.nowBtn.ChooseNow(true, false);
                }
            }
        } else {
            // A filled slot offers change or remove; an empty slot goes straight to hero choice.
            currentheroid = GameManager.savedata.account.teamlist[posid - 1];
            if (currentheroid > 0) {
                DirChoosePanel.GetInstance().Refresh(ChooseHero, HeroOff, null, null, currentheroid, DirChooseType.HERO);
            } else {
                ChooseHeroPanel.GetInstance().RefreshByTeam(currentposid, currentheroid);
            }
        }
    }

    public void RefreshAll() {
        gcom.visible = true;
        // The hero check runs once, and its result decides red points on every slot.
        bool b = GameManager.GetInstance().CheckCanUpHero();
        for (int i = 0; i < btnlist.Count; i++) {
            btnlist[i].Refresh(b);
        }
        UIManager.GetInstance().RefreshAccount();
    }

    public void Refresh(int posid) {
        for (int i = 0; i < btnlist.Count; i++) {
            // Only the matching slot is redrawn, and no red point is requested.
            if (btnlist[i].posid == posid)
                btnlist[i].Refresh(false);
        }
    }

    public void RefreshAttribute(int heroid) {
        // Killing with completion sets the previous tween to its end before the panel slides out
        // to x 1188.
        if (heroid == 0) {
            heroidOld = heroid;
            if (tweener != null) {
                tweener.Kill(true);
            }
            tweener = heropaneldetail.gcom.TweenMoveX(1188, 0.5f);
        } else if (!UIControlG.IsOnGuideControl && heroidOld != heroid) {
            // The panel slides in to x 803 only if it was hidden; otherwise only its contents
            // change.
            if (heroidOld == 0) {
                if (tweener != null) {
                    tweener.Kill(true);
                }
                if (!UIControlG.IsOnGuideControl) {
                    tweener = heropaneldetail.gcom.TweenMoveX(803, 0.5f);
                }
            }

            heroidOld = heroid;
            heropaneldetail.Refresh(heroid, true);
        }
    }

    public override void Dispose() {
        base.Dispose();
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            UIPackage.AddPackage("ui/team");
            GComponent _main = UIPackage.CreateObject("team", "TeamPanel").asCom;
            GRoot.inst.AddChild(_main);

            Init(_main);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b) {
            // Opening allows a new level-up offer and marks the detail panel as hidden.
            canQuickFlag = true;
            heroidOld = 0;
            RefreshAll();
            UIControlG.GetInstance().addUI(transform.gameObject);
            int[] posArray = GameManager.selfpos;
            // Focus moves to the button of the first filled team slot: if teamlist[1] is the first
            // hero and selfpos[4] is 2, button 5 is chosen.
            for (int i = 0; i < GameManager.savedata.account.teamlist.Count; ++i) {
                int heroid = GameManager.savedata.account.teamlist[i];
                if (heroid > 0) {
                    for (int j = 0; j < posArray.Length; j++) {
                        if (posArray[j] == (i + 1)) {
                            transform.GetComponent<ControlUITVG>().ChangeChooseBtn(j + 1);
                            break;
                        }
                    }
                    break;
                }
            }
            // Other panels are hidden while this one is open and shown again when it closes.
            MainMenu.GetInstance().gcom.visible = false;
            if (SpecialHeroPanel.GetInstance().transform != null) {
                SpecialHeroPanel.GetInstance().gcom.visible = false;
            }
            if (ChooseDailyPanel.GetInstance().transform != null) {
                ChooseDailyPanel.GetInstance().gcom.visible = false;
            }
            if (LevelDetailPanel.GetInstance().transform != null) {
                LevelDetailPanel.GetInstance().gcom.visible = false;
            }
            if (ChooseLevelPanel.GetInstance().transform != null) {
                ChooseLevelPanel.GetInstance().gcom.visible = false;
            }
            if (HeroPanel.GetInstance().transform != null) {
                HeroPanel.GetInstance().gcom.visible = false;
            }

            if (BagPanel.GetInstance().transform != null) {
                BagPanel.GetInstance().gcom.visible = false;
                EquipPanel.GetInstance().gcom.visible = false;
            }
        } else {
            // Ends any running slide before the view is disposed.
            if (tweener != null) {
                tweener.Kill(true);
            }
            // HeroPanel is shown again only when FixedEquipPanel also exists.
            if (HeroPanel.GetInstance().transform != null && FixedEquipPanel.GetInstance().transform != null) {
                HeroPanel.GetInstance().gcom.visible = true;
            }
            if (ChooseDailyPanel.GetInstance().transform != null) {
                ChooseDailyPanel.GetInstance().gcom.visible = true;
            }
            if (ChooseLevelPanel.GetInstance().transform != null) {
                ChooseLevelPanel.GetInstance().gcom.visible = true;
            }
            if (SpecialHeroPanel.GetInstance().transform != null) {
                SpecialHeroPanel.GetInstance().gcom.visible = true;
            }
            if (LevelDetailPanel.GetInstance().transform != null) {
                LevelDetailPanel.GetInstance().gcom.visible = true;
            }

            if (BagPanel.GetInstance().transform != null) {
                BagPanel.GetInstance().gcom.visible = true;
                EquipPanel.GetInstance().gcom.visible = true;
            }

            if (CountryFightDetailPanel.GetInstance().transform != null) {
                CountryFightDetailPanel.GetInstance().gcom.visible = true;
                CountryFightPanel.GetInstance().gcom.visible = true;
            }

            if (CountrySpecialFightPanel.GetInstance().transform != null) {
                CountrySpecialFightPanel.GetInstance().gcom.visible = true;
                CountryFightPanel.GetInstance().gcom.visible = true;
            }

            UIControlG.GetInstance().closeUI(transform.gameObject);
            // The package is loaded again on the next Show, because gcom is then rebuilt.
            UIPackage.RemovePackage("ui/team");
            Dispose();
        }
    }
}
