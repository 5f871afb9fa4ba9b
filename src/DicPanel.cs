/*
 * Lists the heroes of one country as a grid of cards, switched by four tabs numbered 1 to 4, with
 * a bar showing how many dictionary entries the player owns. Refresh builds the panel on first use
 * through CheckInit, sets the bar, clears the grid and shows it. Choosing a tab runs SelectPag,
 * which fills the grid through UpdataList; that method reuses cached heroCard objects and wraps
 * each one in a new DicHeroBtn. Two linked ControlUITVG objects let focus pass between the tab
 * column and the grid. Clicking a card opens DicDetailPanel for that hero, and choosing a card
 * scrolls the grid to it.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class DicPanel :GPanelBase {


    public DicPanel()
    {

    }


    /// <summary>
    /// 0 means no tab is chosen; 1 to 4 are the shu, wei, wu and qun tabs, and the value is also
    /// cast to Country for the hero lookup.
    /// </summary>
    int PagIndex;


    GProgressBar sliderHero;

    GList itemlist;

    ControlUITVG control;
    ControlUITVG listcontrol;

    /// <summary>
    /// Cache of heroCard objects by grid position; it grows to the largest country shown and is
    /// disposed only in closeAct.
    /// </summary>
    private List<GObject> itemlistObj = new List<GObject>();


    MonoComponent mono;

    public GObject shuBtn;
    public GObject weiBtn;
    public GObject wuBtn;
    public GObject qunBtn;

    private static DicPanel _instance;
    public static DicPanel GetInstance()
    {
        if (_instance == null)
            _instance = new DicPanel();
        return (DicPanel)_instance; 
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        //加个关闭
        GObject backbtn = c.GetChild("CloseBtn");
        backbtn.onClick.Add(Close);
        TVBtnG backtvbtn = UIManager.GetInstance().AddTvBtnG(backbtn);

        control.backBtn = backtvbtn;


        PagIndex = 0;
        shuBtn = c.GetChild("dicContent").asCom.GetChild("shu");
        weiBtn = c.GetChild("dicContent").asCom.GetChild("wei");
        wuBtn = c.GetChild("dicContent").asCom.GetChild("wu");
        qunBtn = c.GetChild("dicContent").asCom.GetChild("qun");

        itemlist = gcom.GetChild("dicContent").asCom.GetChild("HeroList").asCom.GetChild("HeroList").asList;
        listcontrol = itemlist.displayObject.gameObject.AddComponent<ControlUITVG>();

        // Links the grid control to the tab control in both directions, so focus can move right
        // into the grid and back left.
        listcontrol.fromUI = control;
        listcontrol.leftControl = control;
        control.rightControl = listcontrol;
        listcontrol.backAction = listback;
        listcontrol.IrregularArray = false;

        // A mouse click goes through pagonclick, while choosing a tab through its TVBtnG calls
        // SelectPag directly.
        shuBtn.onClick.Add(() => {pagonclick(1);});
        weiBtn.onClick.Add(() => {pagonclick(2);});
        wuBtn.onClick.Add(() => {pagonclick(3);});
        qunBtn.onClick.Add(() => {pagonclick(4);});

        TVBtnG shuTVBtn = UIManager.GetInstance().AddTvBtnG(shuBtn);
        TVBtnG weiTVBtn = UIManager.GetInstance().AddTvBtnG(weiBtn);
        TVBtnG wuTVBtn = UIManager.GetInstance().AddTvBtnG(wuBtn);
        TVBtnG qunTVBtn = UIManager.GetInstance().AddTvBtnG(qunBtn);

        shuTVBtn.tvonchoose = () => { SelectPag(1); };
        weiTVBtn.tvonchoose = () => { SelectPag(2); };
        wuTVBtn.tvonchoose = () => { SelectPag(3); };
        qunTVBtn.tvonchoose = () => { SelectPag(4); };

        List<TVBtnG> btnlist = new List<TVBtnG>();
        btnlist.Add(shuTVBtn);
        btnlist.Add(weiTVBtn);
        btnlist.Add(wuTVBtn);
        btnlist.Add(qunTVBtn);

        // Registers the four tab buttons as the tab control's button table.
        control.refreshButtonsTable(btnlist, btnlist.Count, 1, 0, 0, 0);

        control.IrregularArray = false;


        sliderHero = c.GetChild("dicContent").asCom.GetChild("sliderHero").asProgress;



        mono = transform.gameObject.AddComponent<MonoComponent>();
    }

    public void pagonclick(int pag)
    {

        // If the grid holds focus, focus is first returned to the tabs.
        if (UIControlG.NowShowControlUITV != null)
        {
            if (UIControlG.NowShowControlUITV == listcontrol)
            {
                listback();
            }
        }


        // A click on a different tab makes it the chosen button; a click on the tab that is
        // already chosen passes the grid control to WaitForTimesChangeUiInPanel with a 0.1 delay.
        if (control.nowBtn == null || control.nowBtn.btnIndex != pag)
        {
            control.ChangeChooseBtn(pag);
        }
        else if (control.nowBtn.btnIndex == pag)
        {
            control.WaitForTimesChangeUiInPanel(0.1f, control.rightControl);
        }
    }

    /// <summary>
    /// Deselects the current card and hands focus back to the tab control's gameObject.
    /// </summary>
    private void listback()
    {
        if (listcontrol.nowBtn != null)
            listcontrol.nowBtn.Choose(false,true,true);
        UIControlG.GetInstance().changeUIInPanel(control.gameObject);
    }


    /// <summary>
    /// Tab numbers are 1-based: for pag 3, only the wu button (i = 2) gets controller page 0 and
    /// the others get page 1.
    /// </summary>
    private void btnstat(int pag)
    {
        GComponent[] btnlist = { shuBtn.asCom, weiBtn.asCom, wuBtn.asCom, qunBtn.asCom };

        for(int i=0;i<btnlist.Length;i++)
        {
            if (i+1==pag)
            {
                btnlist[i].GetController("button").selectedIndex=0;
            }else
            {
                btnlist[i].GetController("button").selectedIndex = 1;
            }
        }
        
    }


    void SelectPag(int pag)
    {
        // Choosing the tab that is already shown does nothing; Refresh sets PagIndex to 0, so the
        // first choice after it always rebuilds.
        if (pag != PagIndex)
        {
            PagIndex = pag;

            btnstat(PagIndex);

            UpdataList();

        }
    }


    void UpdataList()
    {
        // Without arguments, FairyGUI's RemoveChildren detaches the cards without disposing them,
        // so the cached cards can be added again below.
        itemlist.RemoveChildren();


        // Copies the result so that sorting does not reorder the list it came from.
        List<HeroInfo> dellist = new List<HeroInfo>(GameManager.localdata.GetHeroInfoByCountry((Country)PagIndex));

        // Higher quality comes first, then lower id: qualities 3 and 2 return -1, so the quality 3
        // hero leads; at equal quality, ids 5 and 7 put 5 first.
        dellist.Sort((a, b) => {

            if (a.quality>b.quality)
            {
                return -1;
            }else if (a.quality < b.quality)
            {
                return 1;
            }
            else if (a.id > b.id)
            {
                return 1;
            }
            else if (a.id < b.id)
            {
                return -1;
            }
            else
            {
                return 0;
            }
            
        
        });


        List<TVBtnG> tvlist = new List<TVBtnG>();
        for (int i = 0; i < dellist.Count; i++)
        {
            // Reuses the cached card at this position if there is one; otherwise it creates a card
            // and caches it.
            if (itemlistObj.Count > i)
            {
                GObject item = itemlist.AddChild(itemlistObj[i]);



                DicHeroBtn dichrobtn = new DicHeroBtn();
                // The index is 1-based; chooseItem subtracts 1 to get the grid position.
                dichrobtn.Index = i + 1;
                dichrobtn.Init(item.asCom);
                dichrobtn.Refresh(dellist[i]);

                tvlist.Add(dichrobtn.tvbtnG);
            }
            else
            {
         
                GObject item = UIPackage.CreateObject("dic", "heroCard");
                itemlistObj.Add(item);

                GObject item1 = itemlist.AddChild(item);

                DicHeroBtn dichrobtn = new DicHeroBtn();
                dichrobtn.Index = i + 1;
                dichrobtn.Init(item1.asCom);
                dichrobtn.Refresh(dellist[i]);

                tvlist.Add(dichrobtn.tvbtnG);
            }

        }

        
        // Replaces the grid control's button table with the cards just built.
        listcontrol.refreshButtonsTable(tvlist, tvlist.Count, 5, 0, 0, 0);
    }


    public void Refresh()
    {
        CheckInit();


        // Percentage owned, e.g. 12 of 48 entries gives 25.
        sliderHero.value = ((float)GameManager.GetInstance().GetDicHave()/(float)GameManager.GetInstance().GetDicAll())*100;

        // Copies the bar's title into titleShow wrapped in a color tag.
        sliderHero.GetChild("titleShow").text = "[color=#FFFFFF,#FFD500]" + sliderHero.GetChild("title").text+"[/color]";

        // Clears the grid and forgets the last tab, so the tab chosen next builds it again.
        itemlist.RemoveChildren();
        PagIndex = 0;

        Show(true);




    }

    public void chooseItem(int pos,bool anim)
    {
        itemlist.ScrollToView(pos - 1,anim,true);
    }

    /// <summary>
    /// Builds the panel when it was never built or has been disposed; Refresh and Show both call it
    /// first.
    /// </summary>
    void CheckInit()
    {
        if (gcom==null || transform==null)
        {
      UIPackage.AddPackage("ui/dic");
        GComponent c = UIPackage.CreateObject("dic", "DicPanel").asCom;
        GRoot.inst.AddChild(c);
        Init(c);
        gcom.fairyBatching = true;  
        gcom.MakeFullScreen();
        // Runs on close: unregisters the panel, removes the ui/dic package, disposes every cached
        // card and then disposes the panel.
        closeAct = () =>
        {
            UIControlG.GetInstance().closeUI( transform.gameObject);
            UIPackage.RemovePackage("ui/dic");

            for(int i=0;i<itemlistObj.Count;i++)
            {
                itemlistObj[i].Dispose();
            }

            itemlistObj.Clear();

            Dispose();
        };
        
        }
    }

    public override void Show(bool b)
    {
        CheckInit();
        base.Show(b);
        
        if (b)
        {

            UIControlG.GetInstance().addUI(transform.gameObject);

        }else
        {
        }

        
        
        
        
    }


    


}

/// <summary>
/// Wrapper for one hero card in the grid; UpdataList creates a new one each time it places a card.
/// </summary>
public class DicHeroBtn :GPanelBase {


    public int Index;
    public HeroInfo heroinfo;
    private HeroSave herosave;

    public TVBtnG tvbtnG;
    
    
    float lasty = 0;

    public override void Init(GComponent c)
    {
        base.Init(c);
            tvbtnG = UIManager.GetInstance().AddTvBtnG(gcom);

        // Cards are reused, so old click handlers are cleared before this wrapper adds its own.
        gcom.onClick.Clear();
        gcom.onClick.Add(OnClick);
        tvbtnG.tvonchoose = OnChoose;

    }

    public void Refresh(HeroInfo _heroinfo)
    {
        heroinfo = _heroinfo;
        herosave = GameManager.savedata.GetHeroSave(heroinfo.id);

        // Controller c3 is 0 when the save data holds this hero and 1 when it does not.
        if (herosave!=null)
        {
            SetControllerState("c3",0);
        }else
        {
            SetControllerState("c3", 1);
        }

        SetControllerState("quality", (int)(heroinfo.quality));
        gcom.text = heroinfo.name;
        gcom.icon = "ui://Lib/" + (heroinfo).icon;
    }

    public void OnChoose()
    {
        // Passes the 1-based Index, which chooseItem turns back into a grid position.
        DicPanel.GetInstance().chooseItem(Index,true);
    }

    void OnClick()
    {

        // Opens the detail panel for this card's hero.
        DicDetailPanel.GetInstance().Refresh(heroinfo);

    }
}
