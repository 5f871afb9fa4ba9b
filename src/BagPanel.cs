/*
 * Drives the bag screen: five tab buttons pick a page (equipment, chests, materials, hero pieces,
 * equipment pieces), and the panel fills one shared FairyGUI list with item cells for that page
 * from the save data. Two ControlUITVG controllers handle remote-style focus, one for the tabs and
 * one for the list, linked left and right so focus can move between them. Show builds the UI
 * lazily and Init wires the handlers; after that, SelectPag and updataList rebuild the cells,
 * reusing list children and hiding extras. OpenChest rolls chest rewards, shows them, then
 * refreshes the list and red points.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using DG.Tweening;
using UnityEngine;
public class BagPanel : GPanelBase
{
    /// <summary>
    /// Current page number: 0 until a tab is chosen, then 1 equip, 2 chest, 3 material, 4 hero
    /// piece, 5 equip piece, matching the tab handlers and btnstat order.
    /// </summary>
    int PagIndex; 
    /// <summary>
    /// Focus controller for the five tab buttons; listcontrol is its right-hand neighbour while the
    /// list has cells.
    /// </summary>
    ControlUITVG control;
    ControlUITVG listcontrol;
    /// <summary>
    /// Zero-based position of the last clicked equipment cell, set by its click handler.
    /// OpenByBackType uses it to index equipItemList.
    /// </summary>
    public int backID;
    public GList itemlistObj;
    public GObject equipBtn;
    public GObject matierialBtn;
    public GObject pieceBtn;
    public GObject heroPieceBtn;
    public GObject chestBtn;
    /// <summary>
    /// When true, the hero piece tab shows red point state 2 and ClearPieceRedPoint keeps the
    /// pieces' isNew flags. Choosing the tab sets it back to false.
    /// </summary>
    public bool heroPieceRedPoint;
    public bool equipPieceRedPoint;
    /// <summary>
    /// Item wrappers for the cells currently built. updataList clears them before each rebuild, and
    /// Show disposes them. Equipment and equipment piece cells both go into equipItemList.
    /// </summary>
    private List<EquipItem> equipItemList = new List<EquipItem>();
    private List<HeroItem> heroItemList = new List<HeroItem>();
    private List<MaterialItem> materialItemList = new List<MaterialItem>();
    private List<ChestItem> chestItemList = new List<ChestItem>();
    private static BagPanel _instance;
    public BagPanel() : base()
    {

    }
    /// <summary>
    /// Creates the panel on the first call and returns the same instance afterwards. The UI itself
    /// is not built until Show runs.
    /// </summary>
    public static BagPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BagPanel();
        }
        return _instance;
    }
    /// <summary>
    /// Finds the tabs and the list under "scaler" and attaches the two focus controllers. Each tab
    /// gets a click handler and a focus-choose handler. Show calls it once, when it creates the
    /// component.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject backBtn=c.GetChild("CloseBtn");
        backBtn.onClick.Add(Close);
        // The close button both calls Close and is registered as the controller's back button, so
        // the back key gets the same list-first behaviour.
        control.backBtn = UIManager.GetInstance().AddTvBtnG(backBtn);
        PagIndex = 0;


        equipBtn = c.GetChild("scaler").asCom.GetChild("equipBtn");
        matierialBtn = c.GetChild("scaler").asCom.GetChild("matierialBtn");
        heroPieceBtn = c.GetChild("scaler").asCom.GetChild("heroPieceBtn");
        chestBtn = c.GetChild("scaler").asCom.GetChild("chestBtn");
        pieceBtn = c.GetChild("scaler").asCom.GetChild("pieceBtn");
        itemlistObj = c.GetChild("scaler").asCom.GetChild("itemList").asList;

        // Hidden children take no space, so the spare cells that GetListItemAndSetVisible hides
        // leave no gaps.
        itemlistObj.foldInvisibleItems = true;

        listcontrol = itemlistObj.displayObject.gameObject.AddComponent<ControlUITVG>();
        // Linking the controllers both ways lets directional navigation move between tabs and
        // list. The list's back action returns focus to the tabs instead of closing the panel.
        listcontrol.fromUI = control;

        listcontrol.leftControl = control;
        control.rightControl = listcontrol;
        listcontrol.backAction = listback;

        TVBtnG equip= UIManager.GetInstance().AddTvBtnG(equipBtn);
        TVBtnG matierial = UIManager.GetInstance().AddTvBtnG(matierialBtn);
        TVBtnG heropiece = UIManager.GetInstance().AddTvBtnG(heroPieceBtn);
        TVBtnG chest = UIManager.GetInstance().AddTvBtnG(chestBtn);
        TVBtnG piece= UIManager.GetInstance().AddTvBtnG(pieceBtn);

        // Clicking a tab that is not current switches to it. Clicking the current tab moves focus
        // into its list. Tabs 2 to 5 below repeat this with their own page numbers.
        equipBtn.onClick.Add(() =>{
            if (PagIndex != 1)
            {
                pagonclick(1);
            }
            else
            {
                toListUi();
            }
        });
        chestBtn.onClick.Add(() => {
            if (PagIndex != 2)
            {
                pagonclick(2);
            }
            else
            {
                toListUi();
            }
        });
        matierialBtn.onClick.Add(() => {
            if (PagIndex != 3)
            {
                pagonclick(3);
            }
            else
            {
                toListUi();
            }
        });
        heroPieceBtn.onClick.Add(() =>
        {
            if (PagIndex != 4)
            {
                pagonclick(4);
            }
            else
            {
                toListUi();
            }
        });
        pieceBtn.onClick.Add(() =>
        {
            if (PagIndex != 5)
            {
                pagonclick(5);
            }
            else
            {
                toListUi();
            }
        });
        // The page itself changes when the focus controller chooses a tab. That covers both clicks
        // routed through pagonclick and directional navigation.
        equip.tvonchoose = () =>
        {
            SelectPag(1);
        };
        chest.tvonchoose = () =>
        {
            SelectPag(2);
        };
        matierial.tvonchoose = () =>
        {
            SelectPag(3);
        };
        // SelectPag runs before the flag is cleared. While page 4 is being selected,
        // ClearPieceRedPoint skips hero pieces anyway, and the next switch away sees the flag
        // false and clears their isNew marks.
        heropiece.tvonchoose = () =>
        {
            SelectPag(4);
            heroPieceBtn.asCom.GetController("redpoint").selectedIndex = 0;
            heroPieceRedPoint = false;
        };
        piece.tvonchoose = () =>
        {
            SelectPag(5);
            pieceBtn.asCom.GetController("redpoint").selectedIndex = 0;
            equipPieceRedPoint = false;
        };

        // Added in the same order as the page numbers 1 to 5 and the button array in btnstat.
        List<TVBtnG> listtvbtns = new List<TVBtnG>();
        listtvbtns.Add(equip);
        listtvbtns.Add(chest);
        listtvbtns.Add(matierial);
        listtvbtns.Add(heropiece);
        listtvbtns.Add(piece);
        control.refreshButtonsTable(listtvbtns, listtvbtns.Count, 1);
        control.IrregularArray = false;
        // Runs when focus comes back to the list from another panel. It rebuilds the current page
        // and keeps the old selection, so changes made elsewhere show up. Returning from the panel
        // named "NoticePanel" skips the rebuild.
        listcontrol.onPanelBack = () =>
        {
            if (listcontrol.WhereToMeControlUITVG != null && listcontrol.WhereToMeControlUITVG.gameObject!=null && listcontrol.WhereToMeControlUITVG.gameObject.name== "NoticePanel")
            {
            }
            else
            {
                updataList(true);
            }
            
            
        };
    }

    /// <summary>
    /// If the list holds focus, focus goes back to the tabs first. Then the chosen tab changes,
    /// unless it already is this page. The tab's tvonchoose handler then runs SelectPag.
    /// </summary>
    public void pagonclick(int pag)
    {
        if(UIControlG.NowShowControlUITV != null  && UIControlG.NowShowControlUITV == listcontrol)
        {
            listback();
        }
        if (control.nowBtn == null || control.nowBtn.btnIndex != pag)
        {

            control.ChangeChooseBtn(pag);
        } 
    }
    /// <summary>
    /// Moves focus into the list only while the tabs hold it and a right neighbour exists.
    /// updataList sets that neighbour to null when the page is empty, so an empty list never takes
    /// focus.
    /// </summary>
    void toListUi()
    {
        if (UIControlG.NowShowControlUITV != null && UIControlG.NowShowControlUITV == control && control.rightControl!=null)
        {
            if (control.nowBtn != null)
            {
                control.nowBtn.Choose(false);
            }
            UIControlG.GetInstance().changeUIInPanel(listcontrol.gameObject);
        }
    }
    /// <summary>
    /// The back action is layered. When the list has focus, it only returns focus to the tabs. When
    /// the tabs have focus, it closes the panel. When no controller is showing, it does nothing.
    /// </summary>
    public override void Close()
    {
        if (UIControlG.NowShowControlUITV != null)
        {
            if(UIControlG.NowShowControlUITV == listcontrol)
            {

                listback();
            }
            else
            {
                base.Close();
            }
        }
    }
    /// <summary>
    /// Clears the list's chosen cell, then hands focus to the tabs if the list had it. Calling it
    /// while the tabs have focus is harmless.
    /// </summary>
    void listback()
    {
        if (listcontrol.nowBtn != null)
        {
            listcontrol.nowBtn.Choose(false);
        }
        if (UIControlG.NowShowControlUITV == listcontrol)
        {
            UIControlG.GetInstance().changeUIInPanel(control.gameObject);
        }
    }
    /// <summary>
    /// Sets controller "button" to 0 on the active tab and 1 on the rest. The array order maps page
    /// n to index n-1; for example, page 3 makes the material tab 0.
    /// </summary>
    void btnstat(int pag)
    {
        GComponent[] gllist = {equipBtn.asCom,chestBtn.asCom,matierialBtn.asCom,heroPieceBtn.asCom,pieceBtn.asCom};
        for (int i = 0; i < gllist.Length; i++)
        {
            if (i+1 == pag)
            {
                gllist[i].GetController("button").selectedIndex = 0;
            }
            else
            {
                gllist[i].GetController("button").selectedIndex = 1;
            }
        }
    }
    /// <summary>
    /// Rebuilds only when the page actually changes. Red points are cleared first, using the new
    /// PagIndex, then the tab styles and list are updated, and the list scrolls back to its first
    /// cell.
    /// </summary>
    void SelectPag(int pag)
    {
        if(pag != PagIndex)
        {
            PagIndex = pag;
            ClearPieceRedPoint();
            btnstat(PagIndex);
            updataList();

            if (itemlistObj.GetChildren().Length >= 1)
            {
                itemlistObj.ScrollToView(0, false, true);
            }
        }
    }
    /// <summary>
    /// Shows the panel immediately and replays a click on the equipment cell at backID, which
    /// refreshes EquipPanel and focuses the list. It then opens the quick-get panel for that item's
    /// next-level material. equipItemList must still hold the equipment page built when backID was
    /// set.
    /// </summary>
    public void OpenByBackType()
    {
        Show(true);
        gcom.GetTransition("openImme").Play();
        equipItemList[backID].onClick();
        // The material of the next level, as EquipPanel and HeroPanel pick it: lv 23 gives slot 2.
        QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(equipItemList[backID].equipsave.GetInfo().meterialID[equipItemList[backID].equipsave.lv / 10]));
        QuickGetPanel.GetInstance().OpenByBackType();
    }
    /// <summary>
    /// Blocks touch and remote input while the "openAct" transition plays. OpenOver restores both
    /// when it finishes.
    /// </summary>
    public void Open()
    {
        Show(true);
        gcom.touchable = false;
        control.StopReceivingTouch = true;
        gcom.GetTransition("openAct").Play(OpenOver);
    }
    void OpenOver()
    {
        gcom.touchable = true;
        control.StopReceivingTouch = false;
    }

    /// <summary>
    /// Clears the "new" mark on every owned piece of a kind whose page is not current, unless that
    /// kind's red point flag is still set. Pieces with count 0 keep their mark.
    /// </summary>
    void ClearPieceRedPoint()
    {
        if (PagIndex != 5)
        {
            List<EquipPieceSave> tempList = new List<EquipPieceSave>();
            for (int i = 0; i < GameManager.savedata.equippiecesaves.Count; i++)
            {
                if (GameManager.savedata.equippiecesaves[i].count > 0)
                {
                    if (!equipPieceRedPoint)
                    {
                        GameManager.savedata.equippiecesaves[i].isNew =false;
                    }
                    
                }
            }
           
        }
        if (PagIndex != 4)
        {
            List<HeroPieceSave> tempList = new List<HeroPieceSave>();
            for (int i = 0; i < GameManager.savedata.heropiecesaves.Count; i++)
            {
                if (GameManager.savedata.heropiecesaves[i].count> 0)
                {
                    if (!heroPieceRedPoint)
                    {
                        GameManager.savedata.heropiecesaves[i].isNew = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns a cell for position nowIndex, creating a new "EquipItem" child when the index is one
    /// past the end. Returns null and hides the child for positions at or past dataLength. Callers
    /// loop up to the larger of data count and child count, so a hidden position always has an
    /// existing child.
    /// </summary>
    GObject GetListItemAndSetVisible(int dataLength, int nowIndex)
    {
        GObject obj=null;
        if (nowIndex< dataLength)
        {
            if (nowIndex == itemlistObj.GetChildren().Length)
            {
                GObject newItem = UIPackage.CreateObject("main", "EquipItem");
                obj = itemlistObj.AddChild(newItem);
            }
            else
            {
                obj = itemlistObj.GetChildAt(nowIndex);
                obj.visible = true;
            }
        }
        else
        {
            GObject obj2 = itemlistObj.GetChildAt(nowIndex);
            obj2.visible = false;
        }
        return obj;
    }
    /// <summary>
    /// Builds one cell per saved equipment, sorted by EquipComparer on "qua" then "id". Leftover
    /// children from a larger page are hidden. When the list is empty, the info text depends on
    /// guide step 2.
    /// </summary>
    void GenerateEquipList(List<TVBtnG> btns)
    {
        List<EquipSave> equiplist = GameManager.savedata.GetEquipSaveList() ;
        if (equiplist.Count == 0)
        {
            if(GameManager.savedata.account.guide[2] == 0)
            {
                gcom.GetChild("scaler").asCom.GetChild("info").text = GameManager.GetInstance().GetUnlockTips(UnlockModelType.Bag, UnlockBuildingType.Treasure, true) + "解锁神兵";

            }
            else
            {
                gcom.GetChild("scaler").asCom.GetChild("info").text = "[color=#F75659]神兵库[/color]是获取神兵的最佳方式";
            }
        }
        equiplist.Sort(new EquipComparer(new List<string> {"qua","id"}));

        // The loop runs to the larger of the two counts. With 3 items and 7 existing children,
        // positions 3 to 6 are hidden and skipped, and positions 0 to 2 are refilled.
        for (int i = 0; i < equiplist.Count || i < itemlistObj.GetChildren().Length; i++)
        {
            GObject itemobj = GetListItemAndSetVisible(equiplist.Count, i);
            if (itemobj == null)
            {
                continue;
            }

            // Index is 1-based. chooseItem converts it back with pos - 1, and backID stores Index
            // - 1 as a position in equiplist and in equipItemList.
            EquipItem item = new EquipItem();
            item.Index = i + 1;
            item.Init(itemobj.asCom);
            item.Refresh(equiplist[i]);
            // A click moves focus into the list if the tabs had it and marks this cell as chosen.
            // It then shows the equipment in EquipPanel and records its position for
            // OpenByBackType.
            item.onclick = () =>
            {

                if (UIControlG.NowShowControlUITV != null && UIControlG.NowShowControlUITV == control)
                {
                    UIControlG.GetInstance().changeUIInPanel(listcontrol.gameObject);
                }

                if (control.nowBtn == null || listcontrol.nowBtn != item.tvbtnG)
                {
                    listcontrol.ChangeChooseBtn(item.tvbtnG);
                }
                EquipPanel.GetInstance().Refresh(item.equipsave);

                backID = item.Index - 1;
            };
            // Choosing a cell by navigation only scrolls it into view. The detail panel updates on
            // click.
            item.onchoose = () =>
            {
                chooseItem(item.Index, true);
            };
            equipItemList.Add(item);
            btns.Add(item.tvbtnG);
        }
    }
    /// <summary>
    /// Lists chests with a positive count, ascending by id. When there are none, the hint is set
    /// and focus is pulled back from the list before it empties.
    /// </summary>
    void GenerateChestList(List<TVBtnG> btns)
    {        
        List<ChestSave> newchestlist = new List<ChestSave>();
        for (int i = 0; i < GameManager.savedata.chestsaves.Count; i++)
        {

            if (GameManager.savedata.chestsaves[i].count >0)
            {
                newchestlist.Add(GameManager.savedata.chestsaves[i]);
            }
        }
        if (newchestlist.Count == 0)
        {
            gcom.GetChild("scaler").asCom.GetChild("info").text = "[color=#F75659]征战[/color]过程中有概率获得宝箱";
            listback();
        }
        newchestlist.Sort((a, b) =>
        {
            if (a.id > b.id)
            {
                return 1;
            }
            else if (a.id == b.id)
            {
                return 0;
            }
            else return -1;
        });
        for (int i = 0; i < newchestlist.Count || i < itemlistObj.GetChildren().Length; i++)
        {
            GObject itemobj = GetListItemAndSetVisible(newchestlist.Count, i);
            if (itemobj == null)
            {
                continue;
            }
            ChestItem item = new ChestItem();
            item.Index = i + 1;
            item.Init(itemobj.asCom);
            item.Refresh(newchestlist[i]);
            item.onclick = () =>
            {

                if (UIControlG.NowShowControlUITV != null && UIControlG.NowShowControlUITV == control)
                {
                    UIControlG.GetInstance().changeUIInPanel(listcontrol.gameObject);
                }

                if (control.nowBtn == null || listcontrol.nowBtn != item.tvbtnG)
                {
                    listcontrol.ChangeChooseBtn(item.tvbtnG);
                }
                BagDetailPanel.GetInstance().Refresh(item.chestsave);
            };
            item.onchoose = () =>
            {
                chooseItem(item.Index, true);
            };
            chestItemList.Add(item);
            btns.Add(item.tvbtnG);
        }
    }
    /// <summary>
    /// Lists materials with a positive count, ascending by id. A click shows a material reward of
    /// the full owned count in BagDetailPanel.
    /// </summary>
    void GetMaterialList(List<TVBtnG> btns)
    {
        List<MaterialSave> newmateriallist = new List<MaterialSave>();
        for (int i = 0; i < GameManager.savedata.materialsaves.Count; i++)
        {

            if (GameManager.savedata.materialsaves[i].count > 0)
            {
                newmateriallist.Add(GameManager.savedata.materialsaves[i]);
            }
        }
        if (newmateriallist.Count == 0)
        {
            listback();
            gcom.GetChild("scaler").asCom.GetChild("info").text = "[color=#F75659]扫荡[/color]和[color=#F75659]神秘商店[/color]可以快速获得材料";
        }
        newmateriallist.Sort((a, b) =>
        {
            if (a.id > b.id)
            {
                return 1;
            }
            else if (a.id == b.id)
            {
                return 0;
            }
            else return -1;
        });
        for (int i = 0; i < newmateriallist.Count || i < itemlistObj.GetChildren().Length; i++)
        {
            GObject itemobj = GetListItemAndSetVisible(newmateriallist.Count, i);
            if (itemobj == null)
            {
                continue;
            }
            MaterialItem item = new MaterialItem();
            item.Index = i + 1;
            item.Init(itemobj.asCom);
            item.Refresh(newmateriallist[i]);
            item.onclick = () =>
            {
                if (UIControlG.NowShowControlUITV != null && UIControlG.NowShowControlUITV == control)
                {
                    UIControlG.GetInstance().changeUIInPanel(listcontrol.gameObject);
                }
                if (control.nowBtn == null || listcontrol.nowBtn != item.tvbtnG)
                {
                    listcontrol.ChangeChooseBtn(item.tvbtnG);
                }
                BagDetailPanel.GetInstance().Refresh(new Reward(RewardType.Material, item.materialsave.GetInfo().id, item.materialsave.count));
            };
            item.onchoose = () =>
            {
                chooseItem(item.Index, true);
            };
            materialItemList.Add(item);
            btns.Add(item.tvbtnG);
        }
    }
    /// <summary>
    /// Lists owned hero pieces by quality, highest first, then by id, lowest first. For example,
    /// pieces (quality 3, id 7), (quality 5, id 9) and (quality 3, id 2) order as id 9, 2, 7.
    /// </summary>
    void GenerateHeroPieceList(List<TVBtnG> btns)
    {
        List<HeroPieceSave> newheropiecelist = new List<HeroPieceSave>();
        for (int i = 0; i < GameManager.savedata.heropiecesaves.Count; i++)
        {

            if (GameManager.savedata.heropiecesaves[i].count > 0)
            {
                newheropiecelist.Add(GameManager.savedata.heropiecesaves[i]);
            }
        }
        if (newheropiecelist.Count == 0)
        {
            if (GameManager.savedata.account.guide[2] == 0)
            {
                gcom.GetChild("scaler").asCom.GetChild("info").text = "在[color=#F75659]酒馆[/color]可以获得武将碎片";

            }
            else
            {
                gcom.GetChild("scaler").asCom.GetChild("info").text = "在[color=#F75659]神秘商店[/color]中可以快速获得武将碎片";

            }
        }
        newheropiecelist.Sort((a, b)=>
        {
            HeroInfo infoA = a.GetInfo();
            HeroInfo infoB = b.GetInfo();
            if (infoA.quality > infoB.quality)
            {
                return -1;
            }
            if (infoA.quality < infoB.quality)
            {
                return 1;
            }
            if (a.id < b.id)
            {
                return -1;
            }
            if (a.id > b.id)
            {
                return 1;
            }
            return 0;
        });
        for (int i = 0; i < newheropiecelist.Count || i < itemlistObj.GetChildren().Length; i++)
        {
            GObject itemobj= GetListItemAndSetVisible(newheropiecelist.Count,i);
            if (itemobj == null)
            {
                continue ;
            }
            HeroItem item = new HeroItem();
            item.Index = i + 1;
            item.Init(itemobj.asCom);
            item.Refresh(newheropiecelist[i]);
            item.onclick = () =>
            {
                if (UIControlG.NowShowControlUITV != null && UIControlG.NowShowControlUITV == control)
                {
                    UIControlG.GetInstance().changeUIInPanel(listcontrol.gameObject);
                }
                if (control.nowBtn == null || listcontrol.nowBtn != item.tvbtnG)
                {
                    listcontrol.ChangeChooseBtn(item.tvbtnG);
                }
                BagDetailPanel.GetInstance().Refresh(new Reward(RewardType.HeroPiece, item.piecesave.id, item.piecesave.count));
            };
            // Choosing a piece clears its "new" mark in the save and sets its cell's "new"
            // controller to 0, besides scrolling to it.
            item.onchoose = () =>
            {
                chooseItem(item.Index, true);
                item.piecesave.isNew = false;
                item.SetControllerState("new", 0);
            };
            heroItemList.Add(item);
            btns.Add(item.tvbtnG);
        }
    }
    /// <summary>
    /// Same flow as the hero piece list, using equipment piece saves and equipment quality. The
    /// cells are EquipItem wrappers and are added to equipItemList.
    /// </summary>
    void GenerateEquipPieceList(List<TVBtnG> btns)
    {
        List<EquipPieceSave> newequippiecelist = new List<EquipPieceSave>();
        for (int i = 0; i < GameManager.savedata.equippiecesaves.Count; i++)
        {
            if (GameManager.savedata.equippiecesaves[i].count > 0)
            {
                newequippiecelist.Add(GameManager.savedata.equippiecesaves[i]);
            }
        }
        if (newequippiecelist.Count == 0)
        {
            if (GameManager.savedata.account.guide[2] == 0)
            {
                gcom.GetChild("scaler").asCom.GetChild("info").text = GameManager.GetInstance().GetUnlockTips(UnlockModelType.Bag, UnlockBuildingType.Treasure, true) + "解锁神兵";
            }
            else
            {
                gcom.GetChild("scaler").asCom.GetChild("info").text = "[color=#F75659]神兵库[/color]是获取神兵的最佳方式";
            }
        }
        newequippiecelist.Sort((a, b) =>
        {
            EquipInfo infoA = a.GetInfo();
            EquipInfo infoB = b.GetInfo();
            if (infoA.quality > infoB.quality)
            {
                return -1;
            }
            if (infoA.quality < infoB.quality)
            {
                return 1;
            }
            if (a.id < b.id)
            {
                return - 1;
            }
            if (a.id == b.id)
            {
                return 0;
            }
            return 1;
        });
        for (int i = 0; i < newequippiecelist.Count || i < itemlistObj.GetChildren().Length; i++)
        {
            GObject itemobj = GetListItemAndSetVisible(newequippiecelist.Count, i);
            if (itemobj == null)
            {
                continue;
            }
            EquipItem item = new EquipItem();
            item.Index = i + 1;
            item.Init(itemobj.asCom);
            item.Refresh(newequippiecelist[i]);
            item.onclick = () =>
            {
                if (UIControlG.NowShowControlUITV != null && UIControlG.NowShowControlUITV == control)
                {
                    UIControlG.GetInstance().changeUIInPanel(listcontrol.gameObject);
                }
                if (control.nowBtn == null || listcontrol.nowBtn != item.tvbtnG)
                {
                    listcontrol.ChangeChooseBtn(item.tvbtnG);
                }
                BagDetailPanel.GetInstance().Refresh(new Reward(RewardType.EquipPiece, item.piecesave.id, item.piecesave.count));
            };
            item.onchoose = () =>
            {
                chooseItem(item.Index, true);
                item.piecesave.isNew = false;
                item.SetControllerState("new",0);
            };

            equipItemList.Add(item);
            btns.Add(item.tvbtnG);
        }
    }

    /// <summary>
    /// With dispose true, each wrapper's Dispose runs before the lists are emptied. With false,
    /// only the references are dropped and the list children stay for reuse.
    /// </summary>
    void DisposeList(bool dispose)
    {
        if (dispose)
        {
            for (int i = 0; i < equipItemList.Count; i++)
            {
                equipItemList[i].Dispose();
            }
            for (int i = 0; i < heroItemList.Count; i++)
            {
                heroItemList[i].Dispose();
            }
            for (int i = 0; i < materialItemList.Count; i++)
            {
                materialItemList[i].Dispose();
            }
            for (int i = 0; i < chestItemList.Count; i++)
            {
                chestItemList[i].Dispose();
            }
        }
       
        equipItemList.Clear();
        heroItemList.Clear();
        materialItemList.Clear();
        chestItemList.Clear();
    }
   /// <summary>
   /// Rebuilds the current page's cells and registers them with the list controller. With
   /// selectold, it reuses the previously chosen cell's grid position. PagIndex 0 builds nothing,
   /// which gives the empty state.
   /// </summary>
   void updataList(bool selectold=false)
    {

        DisposeList(false);
        List<TVBtnG> cardtvbtn = new List<TVBtnG>();
        if (PagIndex == 1)
        {
            GenerateEquipList(cardtvbtn);
        }
        else if(PagIndex == 2)
        {
            GenerateChestList(cardtvbtn);
        }
        else if (PagIndex == 3)
        {
            GetMaterialList(cardtvbtn);
        }
        else if (PagIndex == 4)
        {
            GenerateHeroPieceList(cardtvbtn);
        }
        else if (PagIndex == 5)
        {
            GenerateEquipPieceList(cardtvbtn);
        }
        int tempx = 0;
        int tempy = 0;
        // The position is read before refreshButtonsTable replaces the buttons, because nowBtn
        // still points at the old cell here.
        if (selectold && listcontrol.nowBtn != null)
        {
            tempx = listcontrol.nowBtn.IndexX;
            tempy = listcontrol.nowBtn.IndexY;
        }
        listcontrol.refreshButtonsTable(cardtvbtn, cardtvbtn.Count, 2,0, tempx, tempy);
        // An empty page switches controller "c1" to 1 and detaches the list from the tabs' right
        // side, so focus cannot enter it.
        if (cardtvbtn.Count == 0)
        {
            control.rightControl = null;
            gcom.GetChild("scaler").asCom.GetController("c1").selectedIndex = 1;
        }
        else
        {
            gcom.GetChild("scaler").asCom.GetController("c1").selectedIndex = 0;
            control.rightControl = listcontrol;
        }
       
        // Controller "c2" changes at 9 or more cells: 9 gives state 0, 8 gives state 1.
        if (cardtvbtn.Count > 8)
        {
            SetControllerState("c2", 0);
        }
        else
        {
            SetControllerState("c2", 1);
        }
    }
    /// <summary>
    /// Recomputes the chest and piece red points on the tabs, then asks the main menu to refresh
    /// its own.
    /// </summary>
    void RefreshRedPoint()
    {
        RefreshChestRedPoint();
        CheckNewPieceRedPoint();
        MainMenu.GetInstance().RefreshRedPoint();
    }
    /// <summary>
    /// The chest tab's red point follows hasChest: state 1 when it returns true, state 0 otherwise.
    /// </summary>
    void RefreshChestRedPoint()
    {
        if (GameManager.savedata.hasChest())
        {
            chestBtn.asCom.GetController("redpoint").selectedIndex = 1;
        }
        else
        {
            chestBtn.asCom.GetController("redpoint").selectedIndex = 0;
        }
    }
    /// <summary>
    /// Rolls chestNum rewards from one chest's settings. Each roll draws an amount between count[0]
    /// and count[1] inclusive, then picks an item by chest type. Types with no case here add
    /// nothing.
    /// </summary>
    List<Reward> GetChestReward(ChestInfo info,int chestNum)
    {
        List<Reward> list = new List<Reward>();
        // The saved count of equipment piece 39 is the starting point. Blue equipment piece chests
        // force piece 39 until this running total reaches GetComposeAllCount(Blue), as long as
        // equipment 39 is not owned.
        int nowComposeExp = 0;
        if (GameManager.savedata.GetEquipPieceSave(39) != null)
        {
            nowComposeExp = GameManager.savedata.GetEquipPieceSave(39).count;
        }
        for (int i = 0; i < chestNum; i++)
        {
            // The integer Random.Range excludes its upper bound, hence the + 1. For example, count
            // = [5, 8] yields 5, 6, 7 or 8.
            int count = UnityEngine.Random.Range(info.count[0], info.count[1] + 1);
            switch (info.chestType)
            {
                case ChestType.Hero:

                    // If the GameManager query returns nothing, the hero is drawn from the
                    // localdata list for the same quality and country.
                    List<HeroInfo> heroqualist = GameManager.GetInstance().GetHeroByQuaAndCountry(info.quality, info.country);
                    if (heroqualist.Count > 0)
                    {
                        Reward rw = new Reward(RewardType.Hero, heroqualist[UnityEngine.Random.Range(0, heroqualist.Count)].id, 1);
                        list.Add(rw);
                    }
                    else
                    {
                        List<HeroInfo> herolocqualist = GameManager.localdata.GetHeroInfoByQuaAndCountry(info.quality, info.country);


                        list.Add(new Reward(RewardType.Hero, herolocqualist[UnityEngine.Random.Range(0, herolocqualist.Count)].id, 1));
                    }
                    break;
                case ChestType.HeroPiece:
                    List<HeroInfo> heroqualist2 = GameManager.GetInstance().GetHeroByQuaAndCountry(info.quality, info.country);
                    if (heroqualist2.Count > 0)
                    {
                        Reward rw = new Reward(RewardType.HeroPiece, heroqualist2[UnityEngine.Random.Range(0, heroqualist2.Count)].id, count);
                        list.Add(rw);
                    }
                    else
                    {
                        List<HeroInfo> herolocqualist = GameManager.localdata.GetHeroInfoByQuaAndCountry(info.quality, info.country);
                        list.Add(new Reward(RewardType.HeroPiece, herolocqualist[UnityEngine.Random.Range(0, herolocqualist.Count)].id, count));
                    }
                    break;
                case ChestType.Equip:
                    List<EquipInfo> heroqualist3 = GameManager.GetInstance().GetEquipByChestList(info.equip);
                    if (heroqualist3.Count > 0)
                    {
                        Reward rw = new Reward(RewardType.Equip, heroqualist3[UnityEngine.Random.Range(0, heroqualist3.Count)].id, 1);
                        list.Add(rw);
                    }
                    else
                    {
                        list.Add(new Reward(RewardType.Equip, info.equip[UnityEngine.Random.Range(0, info.equip.Count)], 1));
                    }
                    break;
                case ChestType.EquipPiece:
                    List<EquipInfo> heroqualist4 = GameManager.GetInstance().GetEquipByChestList(info.equip);
                    // When forced, the candidate list is replaced by piece 39 alone and the
                    // running total grows by this roll's count. With a start of 10, a limit of 30
                    // and rolls of 12, the first two rolls give piece 39 and the third rolls
                    // normally.
                    if(info.quality == Quality.Blue && GameManager.savedata.GetEquipSave(39) == null && nowComposeExp< GameManager.localdata.GetComposeAllCount(Quality.Blue))
                    {
                        heroqualist4.Clear();
                        heroqualist4.Add(GameManager.localdata.GetEquipInfo(39));
                        nowComposeExp +=  count;
                    }
                    if (heroqualist4.Count > 0)
                    {
                        Reward rw = new Reward(RewardType.EquipPiece, heroqualist4[UnityEngine.Random.Range(0, heroqualist4.Count)].id, count);
                        list.Add(rw);
                    }
                    else
                    {
                        list.Add(new Reward(RewardType.EquipPiece, info.equip[UnityEngine.Random.Range(0, info.equip.Count)], count));
                    }
                    break;
                case ChestType.Material:
                    List<MaterialInfo> materialsave = GameManager.localdata.GetMaterialByQuality(info.quality);
                    // Random.Range(0, 11) yields 0 to 10, and six of those eleven values are even.
                    // So an orange material chest draws from purple materials six times in eleven.
                    if (info.quality == Quality.Orange && UnityEngine.Random.Range(0, 11) % 2 == 0)
                    {
                        materialsave = GameManager.localdata.GetMaterialByQuality(Quality.Purple);
                    }
                    Reward rw2 = new Reward(RewardType.Material, materialsave[UnityEngine.Random.Range(0, materialsave.Count)].id, count);
                    list.Add(rw2);
                    break;
                case ChestType.Gold:
                    // Gold is rounded down to a multiple of 10: a roll of 137 gives 130.
                    count = (count / 10) * 10;
                    Reward rwg = new Reward(RewardType.Coin, 1, count);
                    list.Add(rwg);
                    break;
                case ChestType.Power:
                    // Power keeps only 0 or 5 as its last digit: 137 has remainder 7, which is 5
                    // or more, so it gives 135; 132 gives 130.
                    if ((count - (count / 10) * 10 )>= 5)
                    {
                        count = (count / 10) * 10 + 5;
                    }
                    else
                    {
                        count = (count / 10) * 10;
                    }
                    Reward rwp = new Reward(RewardType.Power, 1, count);
                    list.Add(rwp);
                    break;
            }
        }
        return list;
    }

    /// <summary>
    /// If the first reward is coin or power, all counts are summed into that first reward and it
    /// becomes the only entry. Only the first entry's type is checked, which works for lists from
    /// one GetChestReward call, where every roll uses the same chest type. Three gold rolls of 30,
    /// 50 and 20 become one reward of 100.
    /// </summary>
    void AddCoinOrPowerTogether(List<Reward> list)
    {
        if (list.Count > 1 && (list[0].type == RewardType.Coin || list[0].type == RewardType.Power))
        {
            
            Reward rw =  list[0];
            for (int i = 1; i < list.Count; i++)
            {
                rw.count += list[i].count;
            }
            list.Clear();
            list.Add(rw);
        }
    }
    /// <summary>
    /// A single reward goes to the reward popup and several go to the chest panel. The list is then
    /// rebuilt in place, keeping the selected cell, and the red points are recomputed.
    /// </summary>
    public void OpenChest(ChestInfo info,int chestNum)
    {
        AudioManager.GetInstance().PlaySound("ui/promotion4");
        List<Reward> reward = GetChestReward(info,chestNum);
        AddCoinOrPowerTogether(reward);
        if (reward.Count == 1)
        {
            ShowAllRewardManager.GetInstance().BeginShow(reward);
        }
        else
        {
            ShowChestPanel.GetInstance().Refresh(reward);
        }
        updataList(true);
        RefreshRedPoint();
    }

    /// <summary>
    /// Only ever raises the piece tab red points to state 2. Lowering them happens in the tabs'
    /// tvonchoose handlers.
    /// </summary>
    void CheckNewPieceRedPoint()
    {
        if (heroPieceRedPoint)
        {
            heroPieceBtn.asCom.GetController("redpoint").selectedIndex = 2;
        }
        if (equipPieceRedPoint)
        {
            pieceBtn.asCom.GetController("redpoint").selectedIndex = 2;
        }
    }

    /// <summary>
    /// pos is a 1-based cell Index. When it matches backID and the list is scrolled to the top, the
    /// scroll is forced without animation; otherwise anim decides.
    /// </summary>
    public void chooseItem(int pos,bool anim)
    {
        if (backID == pos -1 && itemlistObj.scrollPane.posY == 0)
        {
            itemlistObj.ScrollToView(pos-1, false, true);
        }
        else
        {
            itemlistObj.ScrollToView(pos - 1, anim, true);
        }
    }
    /// <summary>
    /// Builds the panel on first use. It loads the "bag" package if needed, creates the component
    /// on the root, runs Init, and sets DisposeAct as the close action. Each time the panel is
    /// shown, the previous cell wrappers are disposed and the panel is registered with UIControlG.
    /// It also sets the main menu's back type and refreshes red points.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("bag") == null)
            {
                UIPackage.AddPackage("ui/bag");
            }
            GComponent bagPanel = UIPackage.CreateObject("bag", "BagPanel").asCom;
            GRoot.inst.AddChild(bagPanel);
            Init(bagPanel);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            closeAct = DisposeAct;
        }
        base.Show(b);

        if (b)
        {
            
            DisposeList(true);
            MainMenu.GetInstance().backtype = BackMainType.BagEquip;
            UIControlG.GetInstance().addUI(this.transform.gameObject);
            RefreshRedPoint();
        }
        else
        {

        }
    }
    /// <summary>
    /// Close action: unregisters the panel from UIControlG, unloads the "bag" package if loaded,
    /// and disposes the panel.
    /// </summary>
    void DisposeAct()
    {
        UIControlG.GetInstance().closeUI(transform.gameObject);

        if (UIPackage.GetByName("bag") != null)
        {
            UIPackage.RemovePackage("ui/bag");
        }
        Dispose();
    }
}
