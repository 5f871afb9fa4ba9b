/*
 * Runs a FairyGUI hero screen with two parts: a scrolling list of hero icons built from save data,
 * and an "out" list of four sections (equipment, skills, talents and fates) that show the selected
 * hero. Key and TV navigation is layered through ControlUITVG controllers: `control` for the hero
 * icons, `outcontrol` for the four section tabs, and one controller per section. Close climbs back
 * one layer per call. Show creates the UI and runs Init the first time, and Open rebuilds the
 * icons through Refresh(int) and finishes in OpenOver, which enables key input. The shared fields
 * herosave and heroinfo hold the current hero and are read by every Refresh* method, so they must
 * be set before those run. Equipment actions go through other panels, and stat differences are
 * shown by ShowAttributeChange.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton panel. GetInstance only creates the C# object; the UI itself is built by Show when
/// gcom or transform is missing.
/// </summary>
public class HeroPanel : GPanelBase
{

    /// <summary>
    /// Tween that lowers the previously raised section back to y 0. It is kept so ChooseOutObj can
    /// complete it when that same section is raised again.
    /// </summary>
    private GTweener downTweener;
    /// <summary>
    /// Tween that raises the chosen section to y -15. ChooseOutObj(-1) completes it before lowering
    /// everything.
    /// </summary>
    private GTweener upTweener;
    /// <summary>
    /// Id of the hero last clicked or opened. OpenByBackType reopens the panel on this hero.
    /// </summary>
    public int backHeroID = 0;

    /// <summary>
    /// Index into outObjList of the section that is raised now, or -1 when none is raised.
    /// </summary>
    private int nowIndex = -1;
    /// <summary>正坐下沉的index</summary>
    private int downIndexPre = -1;
    /// <summary>
    /// Holds the same four children as outlist, in the same order 0..3, so it can be indexed by
    /// section for tweens.
    /// </summary>
    private List<GObject> outObjList = new List<GObject>();

    /// <summary>
    /// 0 means return to the special equipment through EquipPanel. A value n &gt; 0 means fixed
    /// slot n-1, which OpenByBackType selects as equipcontrol button n+4. ClickEquip resets it to
    /// 0.
    /// </summary>
    public int backEquipIndex = 0;
    /// <summary>
    /// Hero requested by Open, or 0 for none. With 0, Refresh falls back to the first sorted hero.
    /// OpenOver resets it to 0 once the requested icon is found. While it is non-zero, chooseItem
    /// does not replace herosave.
    /// </summary>
    public int openHeroID = 0;
    /// <summary>
    /// When true, OpenOver moves key focus straight to the section tabs.
    /// </summary>
    private bool goInside = false;
    /// <summary>
    /// Icon whose "upGroup" is tweened up to y 0. Moving to another icon or to the equip tab tweens
    /// it back down to y 21.
    /// </summary>
    public HeroIcon nowIcon = null;
    /// <summary>
    /// MonoComponent added to the panel's GameObject. Show(false) stops all of its coroutines.
    /// </summary>
    public MonoComponent mono;
    private GList itemlistObj;
    public List<HeroIcon> heroiconlist = new List<HeroIcon>();
    public ControlUITVG control;
    public ControlUITVG equipcontrol;
    public ControlUITVG skillcontrol;
    public ControlUITVG talentcontrol;
    public ControlUITVG fatecontrol;

    public List<FixedEquipItem> fixedequiplist = new List<FixedEquipItem>();
    public List<SkillItem> skilllist = new List<SkillItem>();
    public List<TalentItem> talentlist = new List<TalentItem>();
    public List<FateItem> fatelist = new List<FateItem>();

    /// <summary>
    /// Detail view for the current hero. Several refresh paths call Refresh(herosave.id, ...) on
    /// it, and ShowAttributeChange places its popups next to its "guang" child.
    /// </summary>
    public HeroDetail heropaneldetail = new HeroDetail();
    public GObject[] outlist;
    public GComponent outCom;
    public ControlUITVG outcontrol;
    public GComponent equip;
    public GButton equipSpecial;

    /// <summary>
    /// Id of the equipment worn by the current hero, as found by ClickEquip, or 0 if it wears none.
    /// ChangeEquip uses it to choose between equipping and replacing.
    /// </summary>
    private int nowEquipId = 0;
    private HeroInfo heroinfo;
    private HeroSave herosave;
    /// <summary>
    /// Hero stats taken in ClickEquip before any equipment change. TakeOffEquip compares them with
    /// the new stats.
    /// </summary>
    private AttributeInfo oldAttribute;
    /// <summary>
    /// Makes the hero voice play at most once per selection. onPanelChange increments it, and each
    /// icon's onchoose resets it to 0.
    /// </summary>
    private int playsoundcount = 0;
    private AudioSource source;

    private static HeroPanel _instance;
    /// <summary>
    /// Creates the instance lazily on the first call. Later calls return that same object.
    /// </summary>
    public static HeroPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new HeroPanel();
        }
        return _instance;
    }

    /// <summary>
    /// Builds the panel's controls and navigation for the component c. `control` is created first
    /// because every other layer copies its backBtn. Each section gets item wrappers and a
    /// ControlUITVG. The four tabs are then gathered into outcontrol, whose handlers move focus
    /// down into a section.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
        // Root navigation layer over the hero icons. It is also the layer Close reaches last
        // before the panel really closes.
        this.control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closeGObj = c.GetChild("CloseBtn");
        closeGObj.onClick.Add(this.Close);
        // Clicking the close button and pressing back both go through Close, so both climb the
        // same layer stack.
        this.control.backBtn = UIManager.GetInstance().AddTvBtnG(closeGObj);
        this.control.changtopuitv = true;
        this.itemlistObj = c.GetChild("itemList").asList;

        this.heropaneldetail.Init(this.gcom.GetChild("detailsui").asCom);

        this.outCom = this.gcom.GetChild("out").asCom;
        // Init assumes the out list has at least four children, in the order equipment, skill,
        // talent, fate. The code below indexes them 0..3.
        this.outlist = this.outCom.asList.GetChildren();
        this.outObjList.Clear();
        for (int i = 0; i < this.outlist.Length; i++)
        {
            this.outObjList.Add(this.outlist[i]);
        }
        // EQUIP
        this.equip = this.outlist[0].asCom;
        GComponent equipcontrolbtn = this.equip.GetChild("control").asCom;
        TVBtnG equipbtn = UIManager.GetInstance().AddTvBtnG(equipcontrolbtn);
        // Runs when focus lands on the equipment tab. It removes the gray from all tabs. Only
        // after both guides are finished does it raise this tab, scroll to it and lower the icon
        // that was raised. The other tabs call ChooseOutObj without this outer check, but
        // ChooseOutObj itself returns early until both guides are done.
        equipbtn.tvonchoose = delegate ()
        {
            this.OutComCancelGrey();
            if (Guide03.GetInstance().guideOver && GuideTreasure.GetInstance().guideOver)
            {
                this.ChooseOutObj(0);
                if (Guide03.GetInstance().guideOver)
                {
                    this.SetControllerState("c4", 0);
                }
                equipcontrolbtn.GetController("c1").selectedIndex = 0;
                this.outCom.asList.ScrollToView(0, true, true);
                // Controller c1 is set to 1..4 for the focused tab and back to 0 by the
                // tvchoosefalse handlers. c2 = 1 marks a tab as focused, and an icon's onchoose
                // sets c2 to 2.
                this.SetControllerState("c1", 1);
                this.SetControllerState("c2", 1);
                if (this.nowIcon != null)
                {
                    // nowIcon is cleared before the tween starts. GTweener.Kill(true) completes
                    // any rise still running, so the drop to y 21 (0.2 s) starts from the end of
                    // that rise.
                    var preicon = this.nowIcon;
                    this.nowIcon = null;
                    if (preicon.chooseTween != null)
                    {
                        preicon.chooseTween.Kill(true);
                    }
                    preicon.unchooseTween = preicon.gcom.GetChild("upGroup").TweenMoveY(21f, 0.2f);
                }
            }
        };

        //SKILL
        GComponent skill = this.outlist[1].asCom;
        GComponent skillcontrolbtn = skill.GetChild("control").asCom;
        TVBtnG skillbtn = UIManager.GetInstance().AddTvBtnG(skillcontrolbtn);
        skillbtn.tvonchoose = delegate ()
        {
            this.OutComCancelGrey();
            this.ChooseOutObj(1);
            if (Guide03.GetInstance().guideOver)
            {
                this.SetControllerState("c4", 0);
            }

            skillcontrolbtn.GetController("c1").selectedIndex = 0;
            this.outCom.asList.ScrollToView(1, true, true);
            this.SetControllerState("c1", 2);
            this.SetControllerState("c2", 1);
        };

        //TALENT
        GComponent talent = this.outlist[2].asCom;
        GComponent talentcontrolbtn = talent.GetChild("control").asCom;
        TVBtnG talentbtn = UIManager.GetInstance().AddTvBtnG(talentcontrolbtn);
        talentbtn.tvonchoose = delegate ()
        {
            this.OutComCancelGrey();
            this.ChooseOutObj(2);
            if (Guide03.GetInstance().guideOver)
            {
                this.SetControllerState("c4", 0);
            }
            talentcontrolbtn.GetController("c1").selectedIndex = 0;
            this.outCom.asList.ScrollToView(2, true, true);
            this.SetControllerState("c1", 3);
            this.SetControllerState("c2", 1);
        };

        //fate
        GComponent fate = this.outlist[3].asCom;
        GComponent fatecontrolbtn = fate.GetChild("control").asCom;
        TVBtnG fatebtn = UIManager.GetInstance().AddTvBtnG(fatecontrolbtn);
        fatebtn.tvonchoose = delegate ()
        {
            this.OutComCancelGrey();
            this.ChooseOutObj(3);
            if (Guide03.GetInstance().guideOver)
            {
                this.SetControllerState("c4", 0);
            }
            fatecontrolbtn.GetController("c1").selectedIndex = 0;
            this.outCom.asList.ScrollToView(3, true, true);
            this.SetControllerState("c1", 4);
            this.SetControllerState("c2", 1);
        };

        //EQUIP CONTROL
        GObject[] fixedequiplist = equip.GetChild("fixedequiplist").asList.GetChildren();
        for (int i = 0; i < fixedequiplist.Length; i++)
        {
            FixedEquipItem fixeequipItem = new FixedEquipItem();
            fixeequipItem.Init(fixedequiplist[i].asCom);
            this.fixedequiplist.Add(fixeequipItem);
        }
        this.equipSpecial = equip.GetChild("equip").asButton;
        this.equipSpecial.onClick.Add(this.ClickEquip);
        this.equipcontrol = equip.displayObject.gameObject.AddComponent<ControlUITVG>();
        this.equipcontrol.backBtn = this.control.backBtn;
        this.equipcontrol.isGetOldBut = false;
        this.equipcontrol.changtopuitv = true;
        // The one equipSpecial button is registered four times, ahead of the fixed items. With the
        // width of 4 passed below, it fills the first four slots, which is why OpenByBackType
        // offsets fixed slots by 4.
        List<TVBtnG> tmp = new List<TVBtnG>();
        tmp.Add(UIManager.GetInstance().AddTvBtnG(this.equipSpecial));
        tmp.Add(UIManager.GetInstance().AddTvBtnG(this.equipSpecial));
        tmp.Add(UIManager.GetInstance().AddTvBtnG(this.equipSpecial));
        tmp.Add(UIManager.GetInstance().AddTvBtnG(this.equipSpecial));
        for (int i = 0; i < this.fixedequiplist.Count; i++)
        {
            // Here fixedequiplist is the local GObject array. Its length equals the field's Count
            // because the field was filled from it just above.
            tmp.Add(UIManager.GetInstance().AddTvBtnG(fixedequiplist[i].asCom));
        }
        // The two calls differ only in their last argument. The same guide[2] == 0 check blocks
        // equipment in ClickEquip and sets the "lock" state in RefreshEquip.
        if (GameManager.savedata.account.guide[2] == 0)
        {
            this.equipcontrol.refreshButtonsTable(tmp, tmp.Count, 4, 0, 0, 1);
        }
        else
        {
            this.equipcontrol.refreshButtonsTable(tmp, tmp.Count, 4, 0, 0, 0);
        }

        //SKILL CONTROL
        GObject[] skilllist = skill.GetChild("skilllist").asList.GetChildren();
        for (int i = 0; i < skilllist.Length; i++)
        {
            SkillItem skilllistitem = new SkillItem();
            skilllistitem.Init(skilllist[i].asCom);
            // Each wrapper keeps its slot position, which RefreshSkill matches to
            // heroinfo.skilllist[i] in the same order.
            skilllistitem.skillindex = i;
            this.skilllist.Add(skilllistitem);
        }
        this.skillcontrol = skill.displayObject.gameObject.AddComponent<ControlUITVG>();
        this.skillcontrol.backBtn = this.control.backBtn;
        this.skillcontrol.isGetOldBut = false;
        this.skillcontrol.changtopuitv = true;
        tmp = new List<TVBtnG>();
        for (int i = 0; i < this.skilllist.Count; i++)
        {
            tmp.Add(UIManager.GetInstance().AddTvBtnG(this.skilllist[i].gcom));
        }
        this.skillcontrol.refreshButtonsTable(tmp, tmp.Count, 1, tmp.Count, 0, 0);

        //TALENT CONTROL
        GObject[] talentlist = talent.GetChild("skilllist").asList.GetChildren();
        for (int i = 0; i < talentlist.Length; i++)
        {
            TalentItem talentlistitem = new TalentItem();
            talentlistitem.Init(talentlist[i].asCom);
            talentlistitem.talentindex = i;
            this.talentlist.Add(talentlistitem);
        }
        this.talentcontrol = talent.displayObject.gameObject.AddComponent<ControlUITVG>();
        this.talentcontrol.backBtn = this.control.backBtn;
        this.talentcontrol.isGetOldBut = false;
        this.talentcontrol.changtopuitv = true;
        tmp = new List<TVBtnG>();
        for (int i = 0; i < this.talentlist.Count; i++)
        {
            tmp.Add(UIManager.GetInstance().AddTvBtnG(this.talentlist[i].gcom));
        }
        this.talentcontrol.refreshButtonsTable(tmp, tmp.Count, 1, tmp.Count, 0, 0);

        //FATE CONTROL
        GObject[] fatelist = fate.GetChild("skilllist").asList.GetChildren();
        for (int i = 0; i < fatelist.Length; i++)
        {
            FateItem fatelistitem = new FateItem();
            fatelistitem.Init(fatelist[i].asCom);
            this.fatelist.Add(fatelistitem);
        }
        this.fatecontrol = fate.displayObject.gameObject.AddComponent<ControlUITVG>();
        this.fatecontrol.backBtn = this.control.backBtn;
        this.fatecontrol.isGetOldBut = false;
        this.fatecontrol.changtopuitv = true;
        tmp = new List<TVBtnG>();
        for (int i = 0; i < this.fatelist.Count; i++)
        {
            tmp.Add(UIManager.GetInstance().AddTvBtnG(this.fatelist[i].gcom));
        }
        this.fatecontrol.refreshButtonsTable(tmp, tmp.Count, 1, tmp.Count, 0, 0);

        //OUT CONTROL
        this.outcontrol = this.outCom.displayObject.gameObject.AddComponent<ControlUITVG>();
        this.outcontrol.backBtn = this.control.backBtn;
        this.outcontrol.changtopuitv = true;
        this.outcontrol.isGetOldBut = true;
        List<TVBtnG> tmp2 = new List<TVBtnG>();
        tmp2.Add(equipbtn);
        // When focus leaves a tab, c1 is reset and every hero icon except control.nowBtn is
        // grayed. This shows which hero the sections belong to.
        equipbtn.tvchoosefalse = delegate ()
        {
            this.SetControllerState("c1", 0);
            this.HeroListGary(true);
        };
        // Clicking a tab goes down into its section. It grays a neighbouring tab, sets c4 to 1 and
        // the tab's own c1 to 1, then makes the section's controller the top UI. The skill, talent
        // and fate handlers also select button 1 in their section; the equipment handler does not.
        equipcontrolbtn.onClick.Add(delegate ()
        {
            skill.grayed = true;
            this.SetControllerState("c4", 1);
            equipcontrolbtn.GetController("c1").selectedIndex = 1;
            this.SetControllerState("c1", 0);
            UIControlG.GetInstance().changeTopUI(this.equipcontrol.gameObject);
        });

        tmp2.Add(skillbtn);
        skillbtn.tvchoosefalse = delegate ()
        {
            this.SetControllerState("c1", 0);
            this.HeroListGary(true);
        };
        skillcontrolbtn.onClick.Add(delegate ()
        {
            talent.grayed = true;
            this.SetControllerState("c4", 1);
            skillcontrolbtn.GetController("c1").selectedIndex = 1;
            this.SetControllerState("c1", 0);
            UIControlG.GetInstance().changeTopUI(this.skillcontrol.gameObject);
            this.skillcontrol.ChangeChooseBtn(1);
        });

        tmp2.Add(talentbtn);
        talentbtn.tvchoosefalse = delegate ()
        {
            this.SetControllerState("c1", 0);
            this.HeroListGary(true);
        };
        talentcontrolbtn.onClick.Add(delegate ()
        {
            fate.grayed = true;
            this.SetControllerState("c4", 1);
            talentcontrolbtn.GetController("c1").selectedIndex = 1;
            this.SetControllerState("c1", 0);
            UIControlG.GetInstance().changeTopUI(this.talentcontrol.gameObject);
            this.talentcontrol.ChangeChooseBtn(1);
        });

        tmp2.Add(fatebtn);
        fatebtn.tvchoosefalse = delegate ()
        {
            this.SetControllerState("c1", 0);
            this.HeroListGary(true);
        };
        fatecontrolbtn.onClick.Add(delegate ()
        {
            // Entering the fate section grays the talent tab, the same tab the skill handler
            // grays.
            talent.grayed = true;
            this.SetControllerState("c4", 1);
            fatecontrolbtn.GetController("c1").selectedIndex = 1;
            this.SetControllerState("c1", 0);
            UIControlG.GetInstance().changeTopUI(this.fatecontrol.gameObject);
            this.fatecontrol.ChangeChooseBtn(1);
        });

        this.outcontrol.refreshButtonsTable(tmp2, tmp2.Count, tmp2.Count, 1, 0, 0);

        // The hero-icon layer points up to the tab layer. An icon's onclick uses upControl to move
        // focus into the sections when the same hero is clicked again.
        this.control.upControl = this.outcontrol;
        // Plays the hero's voice clip, loaded as "hero/" + sound, when the panel changes. It plays
        // only if sound is not "0" and nothing has played since the last icon selection. The
        // AudioSource is created at the end of Init, before this delegate can run.
        this.outcontrol.onPanelChange = delegate ()
        {
            if (this.heroinfo.sound != "0" && this.playsoundcount == 0)
            {
                this.source.playOnAwake = false;
                this.source.clip = AudioManager.GetInstance().GetSound("hero/" + this.heroinfo.sound);
                this.source.Play();
                this.playsoundcount += 1;
            }
        };
        // Moving down out of the tab layer closes one level, the same as pressing back.
        this.outcontrol.downAction = delegate ()
        {
            this.Close();
        };
        this.source = this.transform.gameObject.AddComponent<AudioSource>();
        this.mono = this.transform.gameObject.AddComponent<MonoComponent>();

    }
    /// <summary>
    /// Removes the gray from all four tabs, undoing the gray that a tab click puts on a
    /// neighbouring tab.
    /// </summary>
    private void OutComCancelGrey()
    {
        for (int i = 0; i < outlist.Length; i++)
        {
            outlist[i].grayed = false;
        }
    }

    /// <summary>
    /// 选中哪个功能
    /// </summary>
    /// <param name="index">0-3选中对应，<0都下沉</param>
    private void ChooseOutObj(int index)
    {
        // Does nothing while both guides are unfinished or when index is already raised. So
        // ChooseOutObj(-1) with nothing raised (nowIndex -1) returns here and never indexes
        // outObjList at -1.
        if (index == nowIndex || Guide03.GetInstance().guideOver == false || GuideTreasure.GetInstance().guideOver == false) return;
        if (index < 0)
        {
            // The pending rise is completed first so that the 0.5 s tween down starts from the
            // raised position.
            if (upTweener != null)
            {
                upTweener.Kill(true);
            }
            this.outObjList[nowIndex].TweenMoveY(0f, 0.5f);
            downIndexPre = -1;
            nowIndex = -1;
            return;
        }
        // If the section being raised is the one still sinking, its down tween is completed so
        // that it doesn't keep moving toward 0 while the new tween pulls it to -15. Example: tab 0
        // raised, then ChooseOutObj(2) lowers tab 0 (downIndexPre 0). An immediate ChooseOutObj(0)
        // then completes tab 0's drop and raises it again.
        if (downIndexPre == index && downTweener != null)
        {
            downTweener.Kill(true);
        }
        upTweener = outObjList[index].TweenMoveY(-15f, 0.5f);
        if (nowIndex > -1)
        {
            downTweener = outObjList[nowIndex].TweenMoveY(0f, 0.5f);
            downIndexPre = nowIndex;

        }
        nowIndex = index;
    }
    /// <summary>
    /// Handles a click on the special equipment button. It blocks the click while equipment is
    /// locked or none is owned, records the current stats, and finds the equipment this hero wears.
    /// With none worn it goes straight to ChangeEquip; otherwise it offers change, take off or
    /// details through DirChoosePanel.
    /// </summary>
    public void ClickEquip()
    {
        if (GameManager.savedata.account.guide[2] == 0)
        {
            NoticePanel.GetInstance().Refresh(GameManager.GetInstance().GetUnlockTips(UnlockModelType.Bag, UnlockBuildingType.Treasure, true) + "解锁神兵", false, null, false, false, null);
            return;
        }
        this.backEquipIndex = 0;
        // With no equipment at all, a notice is shown whose callback opens TreasurePanel on its
        // button 3.
        List<EquipSave> equiplist = GameManager.savedata.GetEquipSaveList();
        if (equiplist.Count == 0)
        {
            NoticePanel.GetInstance().Refresh("没有可穿戴的神兵", false, delegate
            {
                TreasurePanel.GetInstance().Show(true);
                TreasurePanel.GetInstance().control.ChangeChooseBtn(3);
            }, false, false, null);
            return;
        }
        // The stats are taken before any change so that TakeOffEquip can show the difference
        // afterwards.
        this.oldAttribute = GameManager.GetInstance().GetHeroAttribute(this.herosave.id, this.herosave.lv, this.herosave.star, true, null, 0);
        this.nowEquipId = 0;
        // The first equipment whose host is this hero is taken. The loop compares host with
        // heroinfo.id, while the rest of the method uses herosave.id for the same hero.
        for (int i = 0; i < equiplist.Count; i++)
        {
            if (equiplist[i].host == this.heroinfo.id)
            {
                nowEquipId = equiplist[i].id;
                break;
            }
        }
        if (nowEquipId == 0)
        {
            this.ChangeEquip();
        }
        else
        {
            DirChoosePanel.GetInstance().Refresh(this.ChangeEquip, this.TakeOffEquip, this.GotoEquipPanel, this.GotoEquipPanel, this.nowEquipId, DirChooseType.EQUIP);
            // The button's red point is copied to both sides of the direction chooser.
            if (equipSpecial.GetController("redpoint").selectedIndex == 1)
            {
                DirChoosePanel.GetInstance().left.GetController("redpoint").selectedIndex = 1;
                DirChoosePanel.GetInstance().right.GetController("redpoint").selectedIndex = 1;
            }
            // The "fate" state is turned on when the worn equipment appears in one of this hero's
            // fates.
            if(GetEquipFate(GameManager.savedata.GetEquipSaveByHero(this.herosave.id).id))
            {
                DirChoosePanel.GetInstance().GetController("fate").selectedIndex = 1;
            }
        }
    }
    private void GotoEquipPanel()
    {
        MainMenu.GetInstance().backtype = BackMainType.Equip;
        EquipPanel.GetInstance().Refresh(GameManager.savedata.GetEquipSaveByHero(this.heroinfo.id));
    }
    /// <summary>
    /// If the hero wears the only equipment that exists, nothing can replace it, so a notice opens
    /// TreasurePanel instead. Otherwise ChangeEquipPanel opens, and its second argument tells
    /// whether an item is being replaced (nowEquipId != 0).
    /// </summary>
    private void ChangeEquip()
    {
        List<EquipSave> equiplist = GameManager.savedata.GetEquipSaveList();
        if (equiplist.Count == 1 && nowEquipId != 0)
        {
            NoticePanel.GetInstance().Refresh("没有可替换的神兵", false, delegate
            {
                TreasurePanel.GetInstance().Show(true);
                TreasurePanel.GetInstance().control.ChangeChooseBtn(3);
            }, false, false, null);
            return;
        }
        if (nowEquipId == 0)
        {
            ChangeEquipPanel.GetInstance().open(this.herosave.id, false);
        }
        else
        {
            ChangeEquipPanel.GetInstance().open(this.herosave.id, true);
        }

    }

    /// <summary>
    /// After a fixed-equipment change, only the detail view and the fixed slots are refreshed, with
    /// red points on.
    /// </summary>
    public void FixedChangedRefresh()
    {
        this.heropaneldetail.Refresh(this.herosave.id, false);
        this.RefreshFixedEquip(true);
    }

    /// <summary>
    /// A special-equipment change also refreshes the talent and fate sections as well as the
    /// equipment view, but not skills or fixed slots.
    /// </summary>
    public void EquipChangedRefresh()
    {
        this.heropaneldetail.Refresh(this.herosave.id, false);
        this.RefreshEquip();
        this.RefreshTalent();
        this.RefreshFate();
    }

    /// <summary>
    /// Must follow ClickEquip, which sets oldAttribute. New stats are read from the hero save after
    /// UnWearEquipHeroPos so the difference reflects the removal.
    /// </summary>
    private void TakeOffEquip()
    {
        GameManager.savedata.UnWearEquipHeroPos(this.herosave.id);
        this.EquipChangedRefresh();
        AttributeInfo nowAttribute = GameManager.GetInstance().GetHeroAttribute(GameManager.savedata.GetHeroSave(this.herosave.id));
        this.ShowAttributeChange(oldAttribute, nowAttribute);
    }

    /// <summary>
    /// Goes back one navigation layer per call: from a section to the tabs, from the tabs to the
    /// hero list (lowering the raised tab), and from the hero list to actually closing. If the top
    /// controller is none of these, nothing happens.
    /// </summary>
    public override void Close()
    {
        if (UIControlG.NowShowControlUITV != null)
        {
            if (UIControlG.NowShowControlUITV == this.equipcontrol || UIControlG.NowShowControlUITV == this.skillcontrol || UIControlG.NowShowControlUITV == this.fatecontrol || UIControlG.NowShowControlUITV == this.talentcontrol)
            {
                UIControlG.GetInstance().changeTopUI(this.outcontrol.gameObject);
            }
            else if (UIControlG.NowShowControlUITV == this.outcontrol)
            {
                MainMenu.GetInstance().backtype = BackMainType.ROOT;
                this.outcontrol.ChangeChooseBtn(1);
                // With nothing raised this is a no-op, because ChooseOutObj returns early when
                // index equals nowIndex.
                this.ChooseOutObj(-1);
                UIControlG.GetInstance().changeTopUI(this.control.gameObject);
            }
            else if (UIControlG.NowShowControlUITV == this.control)
            {
                MainMenu.GetInstance().backtype = BackMainType.ROOT;
                // Y tweens on the tabs are completed before closing so none keeps running on
                // objects the close removes.
                for (int i = 0; i < this.outObjList.Count; i++)
                {
                    TweenManager.KillTweens(this.outObjList[i], TweenPropType.Y, true);
                }
                base.Close();
            }
        }
    }

    /// <summary>
    /// Reopens the panel at once after returning from an equipment panel. It focuses backHeroID's
    /// icon, puts the equipment tab in its raised position without a tween, and enters
    /// equipcontrol. It then reopens EquipPanel or the fixed-equipment panel according to
    /// backEquipIndex.
    /// </summary>
    public void OpenByBackType()
    {
        this.Open(this.backHeroID, true, true);
        for (int i = 0; i < heroiconlist.Count; i++)
        {
            if (heroiconlist[i].herosave.id == this.backHeroID)
            {
                heroiconlist[i].OnClick();
                break;
            }
        }
        this.SetControllerState("c2", 1);
        this.SetControllerState("c4", 1);
        // The tab is placed at the raised y of -15 directly, not through ChooseOutObj, so nowIndex
        // is left unchanged.
        outObjList[0].position = new Vector3(outObjList[0].position.x, -15f, outObjList[0].position.z);
        this.outcontrol.showChooseBtn(false);
        this.outlist[0].asCom.GetChild("control").asCom.GetController("c1").selectedIndex = 1;
        UIControlG.GetInstance().changeTopUI(this.equipcontrol.gameObject);
        if (this.backEquipIndex == 0)
        {
            this.GotoEquipPanel();
            EquipPanel.GetInstance().OpenByBackType();
        }
        else
        {
            // Skips the four equipSpecial entries at the head of equipcontrol. Example:
            // backEquipIndex 2 selects button 6 and clicks the fixed item with fixedEquipIndex 1.
            this.equipcontrol.ChangeChooseBtn(this.backEquipIndex + 4);
            for (int i = 0; i < fixedequiplist.Count; i++)
            {
                if (fixedequiplist[i].fixedEquipIndex == this.backEquipIndex - 1)
                {
                    fixedequiplist[i].OnClick();
                    break;
                }
            }
            FixedEquipPanel.GetInstance().OpenByBackType();
        }
    }

    /// <summary>
    /// Show runs first because it creates the UI and runs Init on the first open, and Refresh needs
    /// itemlistObj. The list scrolls to Index - 1 because HeroIcon.Index counts from 1.
    /// </summary>
    public void Open(int heroID, bool imme = false, bool goInside = false)
    {
        this.openHeroID = heroID;
        this.Show(true);

        this.Refresh(this.openHeroID);

        this.goInside = goInside;

        if (this.openHeroID != 0)
        {
            for (int i = 0; i < this.heroiconlist.Count; i++)
            {
                if (this.heroiconlist[i].herosave.id == this.openHeroID)
                {
                    this.itemlistObj.ScrollToView(heroiconlist[i].Index - 1, false, true);
                    break;
                }
            }
        }

        // The animated path calls OpenOver when openAct ends. The immediate path plays openImme
        // and calls OpenOver at once, so key input is enabled at once as well.
        if (imme == false)
        {
            gcom.GetTransition("openAct").Play(this.OpenOver);
        }
        else
        {
            gcom.GetTransition("openImme").Play();
            this.OpenOver();
        }
    }

    /// <summary>
    /// Disposes the old icons and sorts the heroes from herolist. It picks herosave (the requested
    /// hero, or the first after sorting) and creates one icon per hero with its focus and click
    /// handlers. Finally it fills all sections. With openHeroID 0, the list must contain at least
    /// one hero.
    /// </summary>
    private void Refresh(int openHeroID)
    {
        this.itemlistObj.RemoveChildren();
        foreach (HeroIcon item in this.heroiconlist)
        {
            item.Dispose();
        }
        this.heroiconlist.Clear();
        List<HeroSave> savelist = GameManager.savedata.herolist;
        // On-battle heroes (IsOnBattle > 0) come first, by ascending battle value. The rest follow
        // by descending quality, then ascending id. Example: A on battle 2, B on battle 1, C off
        // battle with quality 3, D off battle with quality 5 sort as B, A, D, C.
        savelist.Sort((HeroSave a, HeroSave b) =>
        {
            HeroInfo ainfo = a.GetInfo();
            HeroInfo binfo = b.GetInfo();
            int aBattler = GameManager.savedata.IsOnBattle(a.id);
            int bBattler = GameManager.savedata.IsOnBattle(b.id);
            if (aBattler == 0 && bBattler > 0)
            {
                return 1;
            }
            else if (aBattler > 0 && bBattler > 0)
            {
                if (aBattler > bBattler)
                {
                    return 1;
                }
                else if (aBattler < bBattler)
                {
                    return -1;
                }
                return 0;
            }
            else if (aBattler == 0 && bBattler == 0)
            {
                if (ainfo.quality < binfo.quality)
                {
                    return 1;
                }
                else if (ainfo.quality > binfo.quality)
                {
                    return -1;
                }
                else
                {
                    if (a.id > b.id)
                    {
                        return 1;
                    }
                    else if (a.id < b.id)
                    {
                        return -1;
                    }
                    return 0;
                }
            }
            else
            {
                return -1;
            }
        });
        if (openHeroID != 0)
        {
            this.herosave = GameManager.savedata.GetHeroSave(openHeroID);
        }
        else
        {
            this.herosave = savelist[0];
        }
        this.heroinfo = this.herosave.GetInfo();
        List<TVBtnG> tmp = new List<TVBtnG>();
        for (int i = 0; i < savelist.Count; i++)
        {
            GObject child = UIPackage.CreateObject("main", "herochoose");
            GObject gobj = this.itemlistObj.AddChild(child);

            HeroIcon item = new HeroIcon();
            item.Index = i + 1;
            item.Init(gobj.asCom);
            item.Refresh(savelist[i]);
            item.gcom.GetChild("icon").scale = new Vector2(-1f, 1f);//翻转
            // The icon gains focus. Once both guides are done it resets the voice count, selects
            // the icon and removes gray from the list. The icon's upGroup rises (0.5 s, then
            // ChooseAniPing) only when this Refresh got openHeroID 0, the menu is not returning
            // from Equip or a guide, and the icon isn't already nowIcon. The captured openHeroID
            // is the parameter, not the field.
            item.onchoose = delegate ()
            {
                if (Guide03.GetInstance().guideOver && GuideTreasure.GetInstance().guideOver)
                {
                    this.playsoundcount = 0;
                    this.SetControllerState("c2", 2);
                    this.chooseItem(item, true);
                    this.HeroListGary(false);
                    if (GuideTreasure.GetInstance().guideOver && openHeroID == 0 && MainMenu.GetInstance().backtype != BackMainType.Equip && MainMenu.GetInstance().backtype != BackMainType.GUIDE&&this.nowIcon!=item)
                    {
                        if (this.nowIcon != null)
                        {
                            var preicon = this.nowIcon;
                            this.nowIcon = item;
                            if (preicon.chooseTween != null)
                            {
                                preicon.chooseTween.Kill(true);
                            }
                            preicon.unchooseTween = preicon.gcom.GetChild("upGroup").TweenMoveY(21, 0.2f);
                        }
                        else
                        {
                            this.nowIcon = item;
                        }
                        if (item.unchooseTween != null)
                        {
                            item.unchooseTween.Kill(true);
                        }
                        item.chooseTween = item.gcom.GetChild("upGroup").TweenMoveY(0f, 0.5f).OnComplete(delegate ()
                        {
                            item.ChooseAniPing();
                        });
                    }
                }
            };
            // If a different hero is clicked, focus moves to that icon in the hero list. Clicking
            // the hero already shown moves into the tabs after 0.1 s and selects tab button 1.
            item.onclick = delegate ()
            {
                this.SetControllerState("c1", 0);
                this.backHeroID = item.herosave.id;//函数里面会调到key系统里面的自动点击上次的东西，需要在此处记录HeroID
                if (this.herosave != item.herosave)
                {
                    UIControlG.GetInstance().changeTopUI(this.control.gameObject);
                    this.control.ChangeChooseBtn(item.tvbtnG);
                }
                else
                {
                    control.WaitForTimesChangeUiInPanel(0.1f, this.control.upControl);
                    this.outcontrol.ChangeChooseBtn(1);
                }
            };
            tmp.Add(item.tvbtnG);
            this.heroiconlist.Add(item);
        }
        // Icon buttons are registered in sorted order, which matches Index - 1, so positions used
        // for scrolling and buttons agree.
        this.control.refreshButtonsTable(tmp, tmp.Count, tmp.Count, 0, 0, 0);

        // Fills the detail view and every section for the chosen herosave, then updates the hero
        // red point on the main menu.
        this.Refresh(true, true);
        MainMenu.GetInstance().RefreshHeroRedPoint();
    }

    /// <summary>
    /// With true, grays every icon except the one whose button is control.nowBtn. With false,
    /// removes the gray from all icons.
    /// </summary>
    public void HeroListGary(bool gary)
    {
        for (int i = 0; i < this.heroiconlist.Count; i++)
        {
            if (gary && this.heroiconlist[i].tvbtnG != this.control.nowBtn)
            {
                this.heroiconlist[i].gcom.grayed = true;
            }
            else
            {
                this.heroiconlist[i].gcom.grayed = false;
            }
        }
    }

    /// <summary>
    /// heroinfo is always updated from local data for the icon's hero. herosave changes, and the
    /// panel refreshes, only when openHeroID is 0, so a requested hero stays shown until OpenOver
    /// clears the request. The out list then scrolls back to the first tab.
    /// </summary>
    public void chooseItem(HeroIcon icon, bool anim)
    {
        this.heroinfo = GameManager.localdata.GetHeroInfo(icon.herosave.id);
        //判断当前的herosave id如果不一样则要重新刷新
        if (this.herosave == null || this.herosave.id != icon.herosave.id)
        {
            if (this.openHeroID == 0)
            {
                this.herosave = icon.herosave;
                this.Refresh(true, true);  //打开界面的时候herosave并不为空，不应该去刷新这个界面（他的更新应该在测试按键外边对应controlbtn那里）
                                           //但是herosave又不能初始为空，herosave=null会报错
            }
        }
        this.gcom.GetChild("out").asList.ScrollToView(0, true);
        this.chooseItem(icon.Index, anim);
    }

    /// <summary>
    /// Scrolls to icon pos (1-based) and shows the arrows for the scroll position. Arrows appear
    /// only when the content overflows the view by more than half an icon. Example: icon width 200,
    /// contentWidth 1000, viewWidth 600 gives overflow 400 &gt; 100 and percRatio 0.1. Then percX
    /// 0.05 shows only the right arrow, 0.95 only the left, and 0.5 both.
    /// </summary>
    public void chooseItem(int pos, bool anim)
    {
        this.itemlistObj.ScrollToView(pos - 1, anim, true);
        GObject leftarrow = this.gcom.GetChild("leftarrow");
        GObject rightarrow = this.gcom.GetChild("rightarrow");
        ScrollPane sp = itemlistObj.scrollPane;
        float percRatio = this.itemlistObj.GetChildAt(0).actualWidth / 2f / sp.contentWidth;
        if (sp.contentWidth - sp.viewWidth > this.itemlistObj.GetChildAt(0).actualWidth / 2f)
        {
            if (sp.percX <= percRatio)
            {
                leftarrow.visible = false;
                rightarrow.visible = true;
            }
            else if (sp.percX >= 1 - percRatio)
            {
                leftarrow.visible = true;
                rightarrow.visible = false;
            }
            else
            {
                leftarrow.visible = true;
                rightarrow.visible = true;
            }
        }
        else
        {
            leftarrow.visible = false;
            rightarrow.visible = false;
        }
    }

    /// <summary>
    /// Init appends to these lists, so clearing them keeps a later Init from doubling their items.
    /// Only the fate items have Dispose called on them.
    /// </summary>
    public override void Dispose()
    {
        this.herosave = null;
        this.skilllist.Clear();
        this.fixedequiplist.Clear();
        this.talentlist.Clear();
        for (int i = 0; i < this.fatelist.Count; i++)
        {
            this.fatelist[i].Dispose();
        }
        this.fatelist.Clear();
        base.Dispose();
    }

    /// <summary>
    /// Ends the opening: re-enables key input, which Show(true) disabled, and registers the panel.
    /// A requested hero that isn't first in the sorted list is scrolled to and focused. When it is
    /// found or is already first, backHeroID takes its id and openHeroID returns to 0. If it is not
    /// found, openHeroID stays set.
    /// </summary>
    private void OpenOver()
    {
        UIControlG.CanResponseKeyControlUITV = true;
        UIControlG.GetInstance().addUI(this.transform.gameObject);
        if (this.openHeroID != 0)
        {
            if (this.openHeroID != this.heroiconlist[0].herosave.id)
            {
                for (int i = 0; i < this.heroiconlist.Count; i++)
                {
                    if (this.heroiconlist[i].herosave.id == this.openHeroID)
                    {
                        this.backHeroID = this.openHeroID;
                        this.openHeroID = 0;

                        this.itemlistObj.ScrollToView(heroiconlist[i].Index - 1, false, true);
                        this.control.ChangeChooseBtn(this.heroiconlist[i].tvbtnG);
                        break;
                    }
                }
            }
            else
            {
                this.backHeroID = this.openHeroID;
                this.openHeroID = 0;
            }
        }
        if (this.goInside)
        {
            UIControlG.GetInstance().changeTopUI(this.outcontrol.gameObject);
        }
    }

    /// <summary>
    /// The package is loaded and the component is built and initialised only when gcom or transform
    /// is missing. The show branch hides the main menu and blocks key input until OpenOver. The
    /// hide branch tears everything down: it closes the UI, removes the package and runs Dispose.
    /// </summary>
    public override void Show(bool b)
    {
        if (this.gcom == null || this.transform == null)
        {
            UIPackage.AddPackage("ui/hero");
            GComponent gcomp = UIPackage.CreateObject("hero", "HeroPanel").asCom;
            GRoot.inst.AddChild(gcomp);
            this.waitUpdateNum = 5;
            this.Init(gcomp);
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
            //Dotween播放动画的时候不刷新graphic的颜色，所以发现有时候动画是正常的，但是变暗只有一帧的情况，一般是在DOtween的回调函数里修改了
            this.gcom.GetTransition("openAct").invalidateBatchingEveryFrame = true;
        }
        base.Show(b);
        // While Guide03 is unfinished, c4 is set to 1 on every show. The tab handlers set c4 back
        // to 0 only after that guide is over.
        if (b == true) //show
        {
            MainMenu.GetInstance().gcom.visible = false;
            UIControlG.CanResponseKeyControlUITV = false;
            if (!Guide03.GetInstance().guideOver)
            {
                this.SetControllerState("c4", 1);
            }
        }
        else //hid
        {
            // Coroutines are stopped before teardown, and nowIcon is cleared so no stale icon is
            // lowered on the next open.
            this.mono.StopAllCoroutines();
            base.Show(b);
            this.nowIcon = null;
            UIControlG.GetInstance().closeUI(this.transform.gameObject);
            UIPackage.RemovePackage("ui/hero");
            this.Dispose();
        }
    }

    /// <summary>
    /// Updates red points on at most the first six icons. With hasEquip false they are all cleared.
    /// Otherwise an icon shows the point when its hero is on battle and wears no special equipment.
    /// Refresh sorts on-battle heroes to the front, so they are the first icons checked.
    /// </summary>
    public void RefreshEquipRedpoint(bool hasEquip)
    {
        for (int i = 0; i < 6 && i < heroiconlist.Count; i++)
        {
            if (!hasEquip)
            {
                heroiconlist[i].gcom.GetController("redpoint").selectedIndex = 0;
            }
            else
            {
                if (GameManager.savedata.IsOnBattle(heroiconlist[i].herosave.id) != 0
                 && GameManager.savedata.GetEquipSaveByHero(heroiconlist[i].herosave.id) == null)
                {
                    heroiconlist[i].gcom.GetController("redpoint").selectedIndex = 1;
                }
                else
                {
                    heroiconlist[i].gcom.GetController("redpoint").selectedIndex = 0;
                }
            }
        }
    }
    /// <summary>
    /// Redraws the detail view and all five section groups for herosave and heroinfo. Both must be
    /// set beforehand. refreshHeroIcon is passed to the detail view and fixedRedPoint to the fixed
    /// slots.
    /// </summary>
    public bool Refresh(bool refreshHeroIcon, bool fixedRedPoint)
    {
        bool hasequip = false;
        this.heropaneldetail.Refresh(herosave.id, refreshHeroIcon);
        this.RefreshFixedEquip(fixedRedPoint);
        this.RefreshEquip();
        this.RefreshSkill();
        this.RefreshTalent();
        this.RefreshFate();
        return hasequip;
    }
    /// <summary>
    /// Each fixed slot is refreshed with its position i, so slot order follows the fixed equipment
    /// list order.
    /// </summary>
    public void RefreshFixedEquip(bool fixedRedPoint)
    {
        for (int i = 0; i < fixedequiplist.Count; i++)
        {
            this.fixedequiplist[i].Refresh(this.herosave, i, fixedRedPoint);
        }
    }
    /// <summary>
    /// Skill i is unlocked when the hero's star is at least GetUnlockStar(i, quality). Slots beyond
    /// the hero's skill count are drawn empty as White, 0, locked.
    /// </summary>
    private void RefreshSkill()
    {
        for (int i = 0; i < skilllist.Count; i++)
        {
            if (i < this.heroinfo.skilllist.Count)
            {
                this.skilllist[i].Refresh(this.heroinfo.quality, this.heroinfo.skilllist[i], this.herosave.star >= GameManager.GetInstance().GetUnlockStar(i, this.heroinfo.quality));
            }
            else
            {
                this.skilllist[i].Refresh(Quality.White, 0, false);
            }
        }
    }
    /// <summary>
    /// Talent i is unlocked when the hero's level is at least GetUnlockLv(i). Slots beyond the
    /// hero's talent count are drawn empty.
    /// </summary>
    private void RefreshTalent()
    {
        for (int i = 0; i < talentlist.Count; i++)
        {
            if (i < this.heroinfo.talentlist.Count)
            {
                this.talentlist[i].Refresh(this.heroinfo.quality, this.heroinfo.talentlist[i], this.herosave.lv >= GameManager.GetInstance().GetUnlockLv(i));
            }
            else
            {
                this.talentlist[i].Refresh(Quality.White, 0, false);
            }
        }
    }

    /// <summary>
    /// Fate slots get the hero id and that fate entry. Extra slots get (0, 0).
    /// </summary>
    private void RefreshFate()
    {
        for (int i = 0; i < fatelist.Count; i++)
        {
            if (i < this.heroinfo.fatelist.Count)
            {
                this.fatelist[i].Refresh(this.heroinfo.id, this.heroinfo.fatelist[i]);
            }
            else
            {
                this.fatelist[i].Refresh(0, 0);
            }
        }
    }

    /// <summary>
    /// Shows the worn special equipment (stars, level, name, quality, icon from the "Lib" package
    /// URL) or the empty state. The red point then comes from the upgrade check or the empty-slot
    /// check. The "lock" state is only ever set to 1 here.
    /// </summary>
    private void RefreshEquip()
    {
        if (GameManager.savedata.account.guide[2] == 0)
        {
            this.equip.asCom.GetController("lock").selectedIndex = 1;
        }
        EquipSave equipdatas = GameManager.savedata.GetEquipSaveByHero(this.herosave.id);
        if (this.equipSpecial.GetController("redpoint").selectedIndex == 1)
        {
            this.equipSpecial.GetChild("redpoint").asCom.GetChild("n1").alpha = 0;
        }
        if (equipdatas == null)
        {
            this.equip.GetController("c1").selectedIndex = 1;
            this.equip.GetChild("equip").icon = string.Empty;
            this.equipSpecial.GetController("quality").selectedIndex = 0;
            this.equipSpecial.GetChild("redpoint").asCom.GetController("c1").selectedIndex = 0;
            this.RefreshRedPointByNullEquip();
        }
        else
        {
            this.equip.GetController("c1").selectedIndex = 0;
            this.equip.GetChild("star").asCom.GetController("c1").selectedIndex = equipdatas.star;
            this.equip.GetChild("LvText").text = "等级：" + equipdatas.lv;
            this.equip.GetChild("title").text = equipdatas.GetInfo().name;
            this.equip.asCom.GetController("quality").selectedIndex = (int)equipdatas.GetInfo().quality;
            this.equip.GetChild("equip").icon = "ui://Lib/" + equipdatas.GetInfo().icon;
            this.equipSpecial.GetController("quality").selectedIndex = (int)equipdatas.GetInfo().quality;
            this.RefreshRedPointByEquipSave(equipdatas);
        }

    }

    /// <summary>
    /// At level 50 or above no point is shown. Otherwise the material comes from meterialID[lv /
    /// 10] and the required count from meterialNum[lv % 10]. Example: lv 23 reads material entry 2
    /// and count entry 3. The point appears once the treasure guide is done and enough is owned.
    /// meterialID needs more than lv / 10 entries and meterialNum at least 10.
    /// </summary>
    private void RefreshRedPointByEquipSave(EquipSave equipdatas)
    {
        if (equipdatas.lv >= 50)
        {
            this.equipSpecial.GetController("redpoint").selectedIndex = 0;
            return;
        }
        MaterialInfo meterialinfo = GameManager.localdata.GetMaterialById(equipdatas.GetInfo().meterialID[equipdatas.lv / 10]);
        if (GuideTreasure.GetInstance().guideOver && GameManager.savedata.GetMaterialSave(meterialinfo.id) != null
          && GameManager.savedata.GetMaterialSave(meterialinfo.id).count >= equipdatas.GetInfo().meterialNum[equipdatas.lv % 10])
        {
            this.equipSpecial.GetChild("redpoint").asCom.GetController("c1").selectedIndex = 1;
            this.equipSpecial.GetController("redpoint").selectedIndex = 1;
        }
        else
        {
            this.equipSpecial.GetController("redpoint").selectedIndex = 0;
        }
    }

    /// <summary>
    /// The empty slot shows a point only when the treasure guide is done, guide[2] is at least 3,
    /// the hero is on battle, and at least one equipment has host 0. The inner c1 is set to 0 here,
    /// while the upgrade case sets it to 1.
    /// </summary>
    private void RefreshRedPointByNullEquip()
    {
        if (GuideTreasure.GetInstance().guideOver == true && GameManager.savedata.account.guide[2] >= 3)
        {
            if (GameManager.savedata.IsOnBattle(this.herosave.id) > 0)
            {
                int redpoint = 0;
                List<EquipSave> equiplist = GameManager.savedata.GetEquipSaveList();
                for (int i = 0; i < equiplist.Count; i++)
                {
                    if (equiplist[i].host == 0)
                    {
                        redpoint += 1;
                        this.equipSpecial.GetChild("redpoint").asCom.GetController("c1").selectedIndex = 0;
                        this.equipSpecial.GetController("redpoint").selectedIndex = 1;
                        break;
                    }
                }
                if (redpoint == 0)
                {
                    this.equipSpecial.GetController("redpoint").selectedIndex = 0;
                }
            }
            else
            {
                this.equipSpecial.GetController("redpoint").selectedIndex = 0;
            }
        }
        else
        {
            this.equipSpecial.GetController("redpoint").selectedIndex = 0;
        }
    }

    /// <summary>
    /// Returns true when any of the current hero's fates references equipID. An empty fate list
    /// gives false.
    /// </summary>
    private bool GetEquipFate(int equipID)
    {
        for (int i = 0; i < heroinfo.fatelist.Count; i++)
        {
            FateInfo fateinfo = GameManager.localdata.GetFateInfo(this.heroinfo.fatelist[i]);
            if (fateinfo.equip == equipID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects the non-zero differences in max HP, attack, defence and def2, and shows one
    /// "AttributeChange" popup per difference beside the detail view's "guang". Popups play 0.5 s
    /// apart and dispose themselves when done. Example: HP 1000→1200 and attack 300→280 show "+200"
    /// at once and "-20" after 0.5 s.
    /// </summary>
    public void ShowAttributeChange(AttributeInfo befor, AttributeInfo after)
    {
        List<string> attr = new List<string>();
        List<float> change = new List<float>();
        if (after.maxhp - befor.maxhp != 0)
        {
            attr.Add("生命");
            change.Add(after.maxhp - befor.maxhp);
        }
        if (after.att - befor.att != 0)
        {
            attr.Add("攻击");
            change.Add(after.att - befor.att);
        }
        if (after.def - befor.def != 0)
        {
            attr.Add("防御");
            change.Add(after.def - befor.def);
        }
        if (after.def2 - befor.def2 != 0)
        {
            attr.Add("技能抗性");
            change.Add(after.def2 - befor.def2);
        }
        for (int i = 0; i < attr.Count; i++)
        {
            GComponent attributeAni = UIPackage.CreateObject("hero", "AttributeChange").asCom;
            GRoot.inst.AddChild(attributeAni);
            Transition fade = null;
            if (change[i] > 0)
            {
                fade = attributeAni.GetTransition("up");
                attributeAni.text = attr[i] + "+" + change[i];
            }
            else
            {
                // A drop switches c2 to 1 and shows the absolute value after a minus sign. Both
                // cases play the same "up" transition.
                attributeAni.GetController("c2").selectedIndex = 1;
                fade = attributeAni.GetTransition("up");
                attributeAni.text = attr[i] + "-" + Math.Abs(change[i]);
            }
            GObject front = this.heropaneldetail.gcom.GetChild("guang");
            // The popup is placed at the horizontal middle of "guang", moved right by half the
            // popup's own width, and converted to root coordinates because it is added to GRoot.
            Vector3 pos = front.LocalToRoot(new Vector2(front.size.x / 2 + attributeAni.size.x / 2, 0), GRoot.inst);
            attributeAni.position = pos;
            attributeAni.GetChild("title").alpha = 0;
            fade.Play(1, 0.5f * i, delegate ()
            {
                attributeAni.Dispose();
            });
        }

    }

}
