/*
 * Shows one hero's encyclopedia entry: a looping skeleton animation, text fields, country, quality
 * and soldier controllers, and three pages of skills, talents and fates. The panel is a lazily
 * built singleton. Refresh calls Show(true), which builds the component through Init on first use,
 * then fills every field from the HeroInfo and the lookups on GameManager.localdata. Fate icons
 * are created on each Refresh and tracked in objList and iconList, so the next Refresh or Dispose
 * can release them. Showing hides the dictionary, bag and main menu panels; hiding restores them
 * and hides the skeleton graph later through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using Spine.Unity;
using Spine;
public class DicDetailPanel :GPanelBase {


    public DicDetailPanel()
    {

    }


    /// <summary>
    /// Component added in Init that gives this panel something to run HideHero on with
    /// StartCoroutine.
    /// </summary>
    MonoComponent mono;

    HeroInfo heroinfo;
    GGraph iconGraph;
    GList outCom;
    /// <summary>
    /// Children of outCom, taken once in Init: index 0 is the skill page, 1 the talent page, 2 the
    /// fate page.
    /// </summary>
    GObject[] outlist;

    GComponent heroDetail;


    GTextField nameText;

    GTextField destext;

    GTextField heroType;

    GTextField attackType;

    GTextField titleText;

    ControlUITVG control;

    AudioSource source;

    /// <summary>
    /// Icon lists of the fate slots filled in the last Refresh, one per visible slot and in slot
    /// order, so iconList[i] belongs to fate slot i.
    /// </summary>
    private List<GList> iconList=new List<GList>();

    /// <summary>
    /// For each visible fate slot, the icons created for it; disposed at the start of the next
    /// Refresh and in Dispose.
    /// </summary>
    private List<List<GObject>> objList = new List<List<GObject>>();

    private static DicDetailPanel _instance;
    /// <summary>
    /// Only creates the object; no UI exists until Show builds it.
    /// </summary>
    public static DicDetailPanel GetInstance()
    {
        if (_instance == null)
            _instance = new DicDetailPanel();
        return (DicDetailPanel)_instance; 
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject backbtn = c.GetChild("CloseBtn");
        backbtn.onClick.Add(Close);
        TVBtnG backtvbtn = UIManager.GetInstance().AddTvBtnG(backbtn);

        control.backBtn = backtvbtn;

        outCom = gcom.GetChild("scaler").asCom.GetChild("out").asList;
        outlist = outCom.GetChildren();

        heroDetail = gcom.GetChild("scaler").asCom.GetChild("heroDetail").asCom;

        iconGraph = heroDetail.GetChild("graph").asGraph;

        nameText = heroDetail.GetChild("Name").asTextField;
        destext = heroDetail.GetChild("HeroDes").asTextField;
        heroType = heroDetail.GetChild("HeroType").asTextField;

        attackType = heroDetail.GetChild("AttackType").asTextField;

        titleText = heroDetail.GetChild("title").asTextField;

        // One AudioSource reused by every Refresh; setting a new clip replaces the previous one
        // before it plays.
        source = transform.gameObject.AddComponent<AudioSource>();

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();

        control.rightAction = RightAction;
        control.leftAction=LeftAction;
    }


    /// <summary>
    /// Returns to the first page (skills) with an animated scroll.
    /// </summary>
    private void LeftAction()
    {
        SetControllerState("c1",0);
        outCom.ScrollToView(0, true, true);
    }

    private void RightAction()
    {
        SetControllerState("c1", 1);
        // Scrolls to index 2, the fate page.
        outCom.ScrollToView(2, true, true);
    }
    public void Refresh(HeroInfo hero)
    {
        // Must come first: on the first call Show runs Init, and until then outlist, source and
        // the text fields are still null.
        Show(true);
        heroinfo = hero;


        // The string "0" marks a hero without a voice clip; any other value is loaded as "hero/"
        // plus that value.
        if (heroinfo.sound != "0")
        {
            source.clip= AudioManager.GetInstance().GetSound("hero/"+heroinfo.sound);
            source.Play();
        }


        // The resource path appends the id after "hero0", e.g. id 12 loads "sgry/hero012" and id 5
        // loads "sgry/hero05".
        GameObject btnPrefab = Object.Instantiate(Resources.Load("sgry/hero0"+heroinfo.id)) as GameObject;
        SkeletonAnimation heroSk = btnPrefab.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
        heroSk.transform.localScale = new Vector3(100,100,100);
          heroSk.state.SetAnimation(0, "idle", true);
        // FairyGUI's GoWrapper reparents the skeleton under its own transform, so destroying the
        // instantiated prefab afterwards leaves the skeleton on screen.
        GoWrapper heroGoWrapper = new GoWrapper(heroSk.gameObject);
        iconGraph.SetNativeObject(heroGoWrapper);

        Object.Destroy(btnPrefab);


        DicInfo dicinfo = GameManager.localdata.GetDicInfoByHeroID(heroinfo.id);

        nameText.text = heroinfo.name;
        // The leading spaces indent the first line of the description.
        destext.text = "       "+dicinfo.destext;

        attackType.text = dicinfo.attackType;

        // Type and title get a fixed label placed before the looked-up text.
        heroType.text = "武将定位："+dicinfo.heroType;

        titleText.text = "称号：" +dicinfo.titletext;

        // Enum values are used directly as controller page indices, so the pages must follow the
        // enum order.
        heroDetail.GetController("country").selectedIndex = (int)heroinfo.country;

        heroDetail.GetController("quality").selectedIndex=(int)heroinfo.quality;

        heroDetail.GetController("soldier").selectedIndex=(int)GameManager.localdata.GetSoldierInfo(heroinfo.soldierid).type;

        GObject[] skilllist = outlist[0].asCom.GetChild("skilllist").asList.GetChildren();
        // Fills as many slots as the hero has skills and hides the rest, e.g. 4 slots and 2 skills
        // fill slots 0 and 1 and hide 2 and 3; skills beyond the slot count are not shown.
        for (int i = 0; i < skilllist.Length; i++)
        {
            if (i<heroinfo.skilllist.Count)
            {
                SkillInfo skillinfo = GameManager.localdata.GetSkillInfo(heroinfo.skilllist[i]);
                skilllist[i].text = skillinfo.name;
                skilllist[i].asCom.GetChild("des").text = skillinfo.des;
                skilllist[i].icon = "ui://Lib/" + skillinfo.icon;
                skilllist[i].visible = true;
            }
            else
            {

                skilllist[i].visible = false;
                
            }

        }


        GObject[] talentlist = outlist[1].asCom.GetChild("skilllist").asList.GetChildren();
        // Same pattern as the skills, but the description comes from TalentInfo.GetDes.
        for (int i = 0; i < talentlist.Length; i++)
        {
            if (i < heroinfo.talentlist.Count)
            {
                TalentInfo talentinfo = GameManager.localdata.GetTalentInfo(heroinfo.talentlist[i]);

                talentlist[i].text = talentinfo.name;
                talentlist[i].asCom.GetChild("des").text = talentinfo.GetDes();
                talentlist[i].icon = "ui://Lib/" + talentinfo.icon;
                talentlist[i].visible = true;
            }
            else
            {
               
                talentlist[i].visible = false;
            }

        }

        // Releases the fate icons made by the previous Refresh before new ones are built.
        for(int i=0;i<objList.Count;i++)
        {
            for (int j = 0; j < objList[i].Count; j++) {
                objList[i][j].Dispose();
            }

            objList[i].Clear();
        }

        objList.Clear();

        // Detaches whatever remains in the old fate icon lists; the lists are collected again
        // below.
        for(int i=0;i<iconList.Count;i++)
        {
            iconList[i].RemoveChildren();
        }


        iconList.Clear();


        GObject[] fatelist = outlist[2].asCom.GetChild("skilllist").asList.GetChildren();
        // A slot is visible exactly when i is below the fate count, so every earlier slot was also
        // visible and added to iconList, which keeps iconList[i] aligned with slot i.
        for (int i = 0; i < fatelist.Length; i++)
        {
            if (i < heroinfo.fatelist.Count)
            {
                fatelist[i].visible = true;

                iconList.Add(fatelist[i].asCom.GetChild("iconList").asList);

                FateInfo fateinfo = GameManager.localdata.GetFateInfo(heroinfo.fatelist[i]);

              

                fatelist[i].asCom.GetChild("title").text = fateinfo.name;
                fatelist[i].asCom.GetChild("add").text = fateinfo.GetAddText();



                List<GObject> liststotemp = new List<GObject>();

                // An equip of 0 means the fate is a hero combination: one hero icon per hero in
                // herolist; otherwise it shows a single equipment icon.
                if (fateinfo.equip == 0)
                {
                    for (int j = 0; j < fateinfo.herolist.Count; j++)
                    {


                        GObject heroicon = (GObject)UIPackage.CreateObject("Lib", "heroicon");
                        // AddChild returns the added object, which is recorded so that it can be
                        // disposed later.
                        liststotemp.Add(iconList[i].AddChild(heroicon));

                        HeroInfo _heroinfo = GameManager.localdata.GetHeroInfo(fateinfo.herolist[j]);
                        heroicon.asCom.GetController("quality").selectedIndex = (int)_heroinfo.quality;
                        heroicon.icon = "ui://Lib/" + (_heroinfo).icon;
                        heroicon.asCom.GetController("c1").selectedIndex = 2;

                    }
                }else
                {
                   
                    GObject equipicon = UIPackage.CreateObject("Lib", "RewardPreview");
                    liststotemp.Add(iconList[i].AddChild(equipicon));

                    EquipInfo equipinfo = GameManager.localdata.GetEquipInfo(fateinfo.equip);
                    equipicon.asCom.GetController("quality").selectedIndex = (int)equipinfo.quality;
                    equipicon.icon = "ui://Lib/" + (equipinfo).icon;



                }


                // One entry per visible slot, in the same order as iconList.
                objList.Add(liststotemp);


            }
            else {fatelist[i].visible = false;}
        }


    }

    /// <summary>
    /// Waits three fixed-update steps and then hides the skeleton graph; Show(true) sets it visible
    /// again.
    /// </summary>
    IEnumerator HideHero()
    {
        for (int i = 0; i<3; i++)
        {
            yield return new WaitForFixedUpdate();
        }

        iconGraph.visible = false;

    }

    public override void Show(bool b)
    {
        // Builds the panel on first use, or again after Dispose has cleared it.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/dic");
            GComponent c = UIPackage.CreateObject("dic", "DicDetailPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // Runs on close: removes the panel from UIControlG and disposes it, so the next Show
            // builds it again.
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            };
        }
        base.Show(b);
        if (b)
        {

            // Each panel is hidden only if it has been built, which is checked through its
            // transform.
            if (BagDetailPanel.GetInstance().transform != null)
            {
                BagDetailPanel.GetInstance().gcom.visible = false;
            }
            if (DicPanel.GetInstance().transform != null)
            {
                DicPanel.GetInstance().gcom.visible = false;
            }




            MainMenu.GetInstance( ).gcom.visible = false;
          
            if (BagPanel.GetInstance().transform != null)
            {
                BagPanel.GetInstance().gcom.visible = false;
            }
            
                                                                  
                                                                  
            // Every opening starts on the first page and jumps there without animation.
            SetControllerState("c1", 0);                          
            outCom.ScrollToView(0, false, true);


            iconGraph.visible = true;
            AudioManager.GetInstance().PlaySound("ui/intro_paper");


            // Registers the panel with UIControlG while it is shown.
            UIControlG.GetInstance().addUI(transform.gameObject);
       

                                                                  

        }else
        {
            
            
            if (DicPanel.GetInstance().transform != null)
            {
                DicPanel.GetInstance().gcom.visible = true;
            }

            if (BagDetailPanel.GetInstance().transform != null)
            {
                BagDetailPanel.GetInstance().gcom.visible = true;
            }

            MainMenu.GetInstance().gcom.visible = true;
            if (BagPanel.GetInstance().transform != null)
            {
                BagPanel.GetInstance().gcom.visible = true;
            }

            // MysteryDetailPanel is made visible together with MysteryPanel, but only MysteryPanel
            // is checked for having been built.
            if (MysteryPanel.GetInstance().transform != null)
            {
                MysteryPanel.GetInstance().gcom.visible = true;
                MysteryDetailPanel.GetInstance().gcom.visible = true;
            }


            // The skeleton graph stays visible for three fixed-update steps before it is hidden.
            mono.StartCoroutine(HideHero());
        }








    }





    override
   public void Dispose()
    {
        // Disposes the fate icons this panel created before the base class disposes the panel.
        for (int i = 0; i < objList.Count; i++)
        {
            for (int j = 0; j < objList[i].Count; j++)
            {
                objList[i][j].Dispose();
            }

            objList[i].Clear();
        }

        objList.Clear();
        base.Dispose();
    }



}
