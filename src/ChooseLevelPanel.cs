/*
 * Shows the campaign chapters one page at a time, with level buttons, the chapter's star total and
 * three star boxes. Clicks go to LevelDetailPanel and BoxPanel. Init builds a MapPage for each
 * chapter holding non-daily levels, in levellist order. ChangePage is the one place that shows a
 * page: it refreshes the page's stars, sets the box states and labels, and rebuilds the
 * remote-control table. It is therefore called again after a box is claimed and when the focus
 * comes back. Locks compare level ids against NewLevelID, both for a whole page and for each
 * level.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// The campaign map: one page per chapter with its levels and three star boxes. A level opens when
/// it is at or before NewLevelID; box i opens at needStar[i] stars once the box before it is claimed.
/// </summary>
public class ChooseLevelPanel : GPanelBase
{
    private static ChooseLevelPanel _instance;
    public ControlUITVG control;
    public List<MapPage> mapPageList = new List<MapPage>();
    /// <summary>
    /// Star thresholds for boxes 1 to 3; BoxState and OnBox index it with box - 1.
    /// </summary>
    public int[] needStar = { 3, 6, 9 };
    public int pageindex;

    public static ChooseLevelPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ChooseLevelPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        c.GetChild("PrevBtn").onClick.Add(() => ChangePage(pageindex - 1));
        c.GetChild("NextBtn").onClick.Add(() => ChangePage(pageindex + 1));
        for (int i = 1; i <= 3; i++)
        {
            // A for loop shares i across iterations, so the copy keeps each box's own number in
            // its lambda.
            int box = i;
            c.GetChild("box" + i).onClick.Add(() => OnBox(box));
        }
        AccountUI au = new AccountUI();
        au.Init(c.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(au);
        mapPageList.Clear();
        GList maplist = c.GetChild("maplist").asList;
        List<int> maps = new List<int>();
        foreach (LevelInfo l in GameManager.localdata.levellist)
        {
            if (!l.isDaily && !maps.Contains(l.mapID))
                maps.Add(l.mapID);
        }
        foreach (int id in maps)
        {
            MapPage page = new MapPage();
            page.Init(maplist.AddItemFromPool().asCom, id);
            mapPageList.Add(page);
        }
        // When a panel above closes, the current page is rebuilt so its stars and box states
        // reflect what changed there.
        control.onPanelBack = () => ChangePage(pageindex);
        // The first battle's guide goes on over the map.
        openAct = delegate { if (!Guide02.GetInstance().guideOver) GameManager.GetInstance().CheckGuide(); };
    }

    /// <summary>Opens the map at the chapter of the level, its button chosen.</summary>
    public void RefreshWithLevelID(int id)
    {
        Show(true);
        LevelInfo info = GameManager.localdata.GetLevelInfo(id);
        int index = mapPageList.FindIndex(p => p.mapID == info.mapID);
        // A level whose chapter is not found falls back to the first page. If ChangePage refuses a
        // locked page, pageindex stays where it was.
        ChangePage(index < 0 ? 0 : index);
        LevelItem item = mapPageList[pageindex].levelitemlist.Find(l => l.info.id == id);
        if (item != null)
            control.ChangeChooseBtn(UIManager.GetInstance().AddTvBtnG(item.gcom));
    }

    /// <summary>Shows one chapter; a chapter opens once its first level is open.</summary>
    public void ChangePage(int index)
    {
        if (index < 0 || index >= mapPageList.Count)
            return;
        // A refused page leaves pageindex and the visible page unchanged.
        if (mapPageList[index].levelitemlist[0].info.id > GameManager.savedata.NewLevelID)
        {
            UIManager.GetInstance().Notice("请先通关上一章！");
            return;
        }
        pageindex = index;
        List<TVBtnG> list = new List<TVBtnG>();
        for (int i = 0; i < mapPageList.Count; i++)
        {
            mapPageList[i].gcom.visible = i == index;
        }
        MapPage page = mapPageList[index];
        // Refresh must run before BoxState and the labels below, since they read page.stars.
        page.Refresh();
        foreach (LevelItem l in page.levelitemlist)
            list.Add(UIManager.GetInstance().AddTvBtnG(l.gcom));
        for (int i = 1; i <= 3; i++)
        {
            GComponent box = gcom.GetChild("box" + i).asCom;
            box.GetController("c1").selectedIndex = BoxState(i);
            box.text = page.stars + "/" + needStar[i - 1];
            list.Add(UIManager.GetInstance().AddTvBtnG(box));
        }
        list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("PrevBtn")));
        list.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("NextBtn")));
        gcom.GetChild("title").text = GameManager.localdata.GetMapSceneInfo(page.mapID).name;
        gcom.GetChild("star").text = page.stars + string.Empty;
        // The table holds the levels, then boxes 1 to 3, then Prev and Next, with as many columns
        // as levels. For 3 levels, row 0 holds the levels, row 1 the three boxes and row 2 Prev
        // and Next.
        control.refreshButtonsTable(list, list.Count, page.levelitemlist.Count);
        UIManager.GetInstance().RefreshAccount();
    }

    /// <summary>0 too few stars, 1 can be claimed, 2 claimed.</summary>
    private int BoxState(int box)
    {
        MapPage page = mapPageList[pageindex];
        int stat = GameManager.savedata.GetMapSceneSave(page.mapID).crewardstat.BoxRewardStat;
        // Example with stat 2 and 7 stars: box 1 gives 2 since 2 > 1. Box 2 gives 1 since 7 >= 6
        // and stat > 1. Box 3 gives 0 since 7 < 9.
        if (stat > box)
            return 2;
        return page.stars >= needStar[box - 1] && (box == 1 || stat > box - 1) ? 1 : 0;
    }

    private void OnBox(int box)
    {
        // The checks run in this order. A claimed box reports claimed even with enough stars, and
        // a box with too few stars reports the stars needed before the earlier-box check.
        int state = BoxState(box);
        if (state == 2)
        {
            UIManager.GetInstance().Notice("宝箱已领取！");
        }
        else if (mapPageList[pageindex].stars < needStar[box - 1])
        {
            UIManager.GetInstance().Notice("集齐" + needStar[box - 1] + "颗星可领取！");
        }
        else if (state == 0)
        {
            UIManager.GetInstance().Notice("请先领取上一个宝箱！");
        }
        else
        {
            // The callback rebuilds the page after the claim so the box's new state shows.
            BoxPanel.GetInstance().RefreshLevelBox(box, GameManager.savedata.GetMapSceneSave(mapPageList[pageindex].mapID), () => ChangePage(pageindex));
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/chooselevel");
            GComponent c = UIPackage.CreateObject("chooselevel", "ChooseLevelPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.MakeFullScreen();
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            };
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
    }
}

/// <summary>A chapter page: its level buttons and the stars won in it.</summary>
public class MapPage
{
    public GComponent gcom;
    public int mapID;
    public int stars;
    public List<LevelItem> levelitemlist = new List<LevelItem>();

    public void Init(GComponent c, int id)
    {
        gcom = c;
        gcom.name = "map" + id;
        mapID = id;
        GList list = c.GetChild("levels").asList;
        foreach (LevelInfo info in GameManager.localdata.GetLevelInfoListByMap(id))
        {
            LevelItem item = new LevelItem();
            item.Init(list.AddItemFromPool().asCom, info);
            levelitemlist.Add(item);
        }
    }

    public void Refresh()
    {
        // stars is reset and summed afresh from each level's save, so it is only current after
        // Refresh.
        stars = 0;
        foreach (LevelItem l in levelitemlist)
        {
            l.Refresh();
            stars += l.save.star;
        }
    }
}

/// <summary>A level button: name, stars, lock.</summary>
public class LevelItem
{
    public GComponent gcom;
    public LevelInfo info;
    public LevelSave save;

    public void Init(GComponent c, LevelInfo _info)
    {
        gcom = c;
        info = _info;
        gcom.name = "level" + info.id;
        gcom.text = info.name;
        gcom.onClick.Add(OnClick);
        Refresh();
    }

    public void Refresh()
    {
        save = GameManager.savedata.GetLevelSave(info.id);
        gcom.GetController("star").selectedIndex = save.star;
        // Controller index 1 shows the lock.
        gcom.GetController("lock").selectedIndex = info.id > GameManager.savedata.NewLevelID ? 1 : 0;
    }

    public void OnClick()
    {
        if (info.id > GameManager.savedata.NewLevelID)
        {
            UIManager.GetInstance().Notice("请先通关上一关！");
            return;
        }
        // The info and save are fetched again rather than taken from the cached fields.
        LevelDetailPanel.GetInstance().Refresh(GameManager.localdata.GetLevelInfo(info.id), GameManager.savedata.GetLevelSave(info.id), OpenType.Normal);
    }
}
