using System;
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Shows the player what was granted: all rewards in one popup, or with oneByOne one popup each in
/// turn. OK (or back) closes a popup; after the last the over callback runs once. A hero or weapon
/// already owned shows as the pieces it turned into.
/// </summary>
public class ShowAllRewardManager : GPanelBase {

    private static ShowAllRewardManager _instance;
    List<List<RewardProcess>> pages = new List<List<RewardProcess>>();
    Action overAct;
    bool sound = true;

    public static ShowAllRewardManager GetInstance() {
        if (_instance == null) {
            _instance = new ShowAllRewardManager();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);
        var control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject sure = c.GetChild("sureBtn");
        sure.onClick.Add(ShowNext);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(sure);
        control.refreshButtonsTable(new List<TVBtnG> { control.backBtn }, 1, 1, 1);
    }

    /// <summary>Runs once after the popups now queued are closed.</summary>
    public void SetOverCallBack(Action act) {
        overAct = act;
    }

    /// <summary>Grants the rewards, then shows them.</summary>
    public void BeginShow(List<Reward> rewards) {
        BeginShow(GameManager.GetInstance().ToGetReward(rewards, true));
    }

    public void BeginShow(List<RewardProcess> list, bool oneByOne = false, Action over = null, bool playSound = true) {
        if (over != null) overAct = over;
        sound = playSound;
        bool showing = gcom != null && transform != null && gcom.visible;
        if (oneByOne) {
            for (int i = 0; i < list.Count; i++) pages.Add(new List<RewardProcess> { list[i] });
        } else if (list.Count > 0) {
            pages.Add(new List<RewardProcess>(list));
        }
        UIManager.GetInstance().RefreshAccount();
        if (!showing) ShowNext();
    }

    void ShowNext() {
        if (pages.Count == 0) {
            Show(false);
            Action act = overAct;
            overAct = null;
            if (act != null) act();
            return;
        }
        List<RewardProcess> page = pages[0];
        pages.RemoveAt(0);
        Show(true);
        GList list = gcom.GetChild("rewardlist").asList;
        list.numItems = page.Count;
        for (int i = 0; i < page.Count; i++) {
            RewardItem item = new RewardItem();
            item.Init(list.GetChildAt(i).asCom);
            item.Refresh(GetShown(page[i]), 2);
        }
        if (sound) AudioManager.GetInstance().PlaySound("ui/promotion4");
    }

    /// <summary>What a process gave: an owned hero or weapon turned into UpCount pieces.</summary>
    public static Reward GetShown(RewardProcess p) {
        Reward r = p.rewarddata;
        if (r.type == RewardType.Hero && p.herosave == null) return new Reward(RewardType.HeroPiece, r.id, p.UpCount);
        if (r.type == RewardType.Equip && p.equipsave == null) return new Reward(RewardType.EquipPiece, r.id, p.UpCount);
        return r;
    }

    public override void Show(bool b) {
        bool was = gcom != null && transform != null && gcom.visible;
        if (gcom == null || transform == null) {
            if (!b) return;
            GComponent c = UIPackage.CreateObject("Lib", "ShowReward").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            c.sortingOrder = 900;
            c.MakeFullScreen();
        }
        base.Show(b);
        if (b && !was) {
            UIControlG.GetInstance().addUI(transform.gameObject);
        } else if (!b) {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
