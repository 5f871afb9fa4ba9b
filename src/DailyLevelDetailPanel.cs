/*
 * Open shows the panel and rebuilds the level buttons only when the map changes or the level list
 * is empty, then sets the title and calls Refresh. Each button passes its own LevelInfo to
 * OnLevel. OnLevel refuses a level whose predecessor has no stars and otherwise hands it to
 * LevelDetailPanel. Refresh redraws the tries left, stars and locks from the save data and can be
 * called from outside; while the panel is closed it does nothing.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// The levels of a daily chapter and its tries left today; a level opens once the one before it
/// is won and leads to the level detail.
/// </summary>
public class DailyLevelDetailPanel : GPanelBase
{
    private static DailyLevelDetailPanel _instance;
    public ControlUITVG control;
    /// <summary>
    /// Kept across closes; reopening the same map reuses the built buttons unless levels was
    /// cleared.
    /// </summary>
    public int mapID;
    /// <summary>
    /// Show empties this when it rebuilds the component, which makes Open rebuild the buttons for
    /// the new list even for the same map.
    /// </summary>
    public List<LevelInfo> levels = new List<LevelInfo>();

    public static DailyLevelDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new DailyLevelDetailPanel();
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
    }

    public void Open(int _mapID)
    {
        Show(true);
        if (mapID != _mapID || levels.Count == 0)
        {
            mapID = _mapID;
            levels = GameManager.localdata.GetLevelInfoListByMap(mapID);
            GList list = gcom.GetChild("levellist").asList;
            list.RemoveChildrenToPool();
            List<TVBtnG> btns = new List<TVBtnG>();
            foreach (LevelInfo l in levels)
            {
                LevelInfo info = l;
                GObject btn = list.AddItemFromPool();
                btn.name = "level" + info.id;
                btn.text = info.name;
                // Set replaces any earlier handler on a pooled item, so a reused button does not
                // keep the handler of a previous map's level.
                btn.onClick.Set(() => OnLevel(info));
                btns.Add(UIManager.GetInstance().AddTvBtnG(btn));
            }
            control.refreshButtonsTable(btns, btns.Count, btns.Count);
        }
        gcom.GetChild("title").text = GameManager.localdata.GetMapSceneInfo(mapID).name;
        Refresh();
    }

    private void OnLevel(LevelInfo info)
    {
        // The first level (i = 0) is never locked; any later one needs at least one star on the
        // level before it.
        int i = levels.IndexOf(info);
        if (i > 0 && GameManager.savedata.GetLevelSave(levels[i - 1].id).star == 0)
        {
            UIManager.GetInstance().Notice("请先通关上一难度！");
            return;
        }
        LevelDetailPanel.GetInstance().Refresh(GameManager.localdata.GetLevelInfo(info.id), GameManager.savedata.GetLevelSave(info.id), OpenType.Normal);
    }

    /// <summary>Tries left and each level's stars and lock; nothing while closed.</summary>
    public void Refresh()
    {
        if (gcom == null || transform == null)
            return;
        // The count can exceed the maximum; e.g. a maximum of 3 and 5 recorded tries gives -2,
        // shown as 0/3.
        int left = GameManager.GetInstance().MaxLevelChallengeTimes - GameManager.savedata.GetMapSceneSave(mapID).challengeTimes;
        gcom.GetChild("challengeTimes").text = Mathf.Max(0, left) + "/" + GameManager.GetInstance().MaxLevelChallengeTimes;
        GList list = gcom.GetChild("levellist").asList;
        for (int i = 0; i < levels.Count; i++)
        {
            // List children are taken by position, which relies on Open having built them from
            // this same levels list.
            GComponent btn = list.GetChildAt(i).asCom;
            btn.GetController("star").selectedIndex = GameManager.savedata.GetLevelSave(levels[i].id).star;
            // Lock page 1 follows the same rule OnLevel enforces: the previous level still has 0
            // stars.
            btn.GetController("lock").selectedIndex = i > 0 && GameManager.savedata.GetLevelSave(levels[i - 1].id).star == 0 ? 1 : 0;
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            // The chooselevel package is added on each rebuild, before its object is created.
            UIPackage.AddPackage("ui/chooselevel");
            GComponent c = UIPackage.CreateObject("chooselevel", "DailyLevelDetailPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.MakeFullScreen();
            levels.Clear();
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
