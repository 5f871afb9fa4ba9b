/*
 * Shows one button per chapter that holds daily levels, each with the tries left today, and opens
 * that chapter in DailyLevelDetailPanel when pressed. Init runs when Show builds the component; it
 * collects the chapter ids and makes the buttons in one row. Refresh writes the tries into the
 * buttons in the same index order. currentMapID remembers the last chapter opened, so
 * OpenByBackType can return to it after a battle.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// The daily challenges: one button per daily chapter with the tries left today (shared by its
/// levels); a button opens the chapter's levels.
/// </summary>
public class ChooseDailyPanel : GPanelBase
{
    private static ChooseDailyPanel _instance;
    public ControlUITVG control;
    public List<int> mapIDs = new List<int>();
    public int currentMapID;

    public static ChooseDailyPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ChooseDailyPanel();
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
        AccountUI au = new AccountUI();
        au.Init(c.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(au);
        // Cleared first so a later Init does not double the ids; the ids keep levellist order with
        // duplicates dropped.
        mapIDs.Clear();
        foreach (LevelInfo l in GameManager.localdata.levellist)
        {
            if (l.isDaily && !mapIDs.Contains(l.mapID))
                mapIDs.Add(l.mapID);
        }
        GList list = c.GetChild("dailylist").asList;
        List<TVBtnG> btns = new List<TVBtnG>();
        foreach (int id in mapIDs)
        {
            // The copy gives each click lambda its own chapter id.
            int mapID = id;
            GObject btn = list.AddItemFromPool();
            btn.name = "daily" + id;
            btn.text = GameManager.localdata.GetMapSceneInfo(id).name;
            btn.onClick.Add(() => OpenMap(mapID));
            btns.Add(UIManager.GetInstance().AddTvBtnG(btn));
        }
        // Columns equal to the count put every button in one row, so only left and right move
        // between them.
        control.refreshButtonsTable(btns, btns.Count, btns.Count);
    }

    public void Open()
    {
        Show(true);
        Refresh();
    }

    /// <summary>Back from a daily battle: the list and the chapter played.</summary>
    public void OpenByBackType()
    {
        Open();
        // 0 means no chapter has been opened; only OpenMap sets the field.
        if (currentMapID > 0)
            OpenMap(currentMapID);
    }

    private void OpenMap(int mapID)
    {
        currentMapID = mapID;
        DailyLevelDetailPanel.GetInstance().Open(mapID);
    }

    /// <summary>Tries left on each chapter button; nothing while closed.</summary>
    public void Refresh()
    {
        if (gcom == null || transform == null)
            return;
        GList list = gcom.GetChild("dailylist").asList;
        for (int i = 0; i < mapIDs.Count; i++)
        {
            // Example: with MaxLevelChallengeTimes 3 and 5 tries recorded, left is -2 and the
            // label reads 0/3. Row i of the list matches mapIDs[i] because Init added them in that
            // order.
            int left = GameManager.GetInstance().MaxLevelChallengeTimes - GameManager.savedata.GetMapSceneSave(mapIDs[i]).challengeTimes;
            list.GetChildAt(i).asCom.GetChild("times").text = Mathf.Max(0, left) + "/" + GameManager.GetInstance().MaxLevelChallengeTimes;
        }
        UIManager.GetInstance().RefreshAccount();
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/chooselevel");
            GComponent c = UIPackage.CreateObject("chooselevel", "ChooseDailyPanel").asCom;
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
            if (GameManager.savedata.account.guide[7] == 0) GuideDaily.GetInstance().Show(true);
        }
    }
}
