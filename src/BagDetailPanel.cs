/*
 * Shows one bag entry and acts on it. Show builds the FairyGUI component from the bagdetail
 * package on first use or after it was disposed, and registers it with UIControlG; hiding
 * unregisters and disposes it, so each Refresh starts from a fresh component. Refresh records the
 * reward and picks the page. The two use buttons both call Use, which opens chests, sends a
 * material to the where-to-get panel, or sends pieces to Compose. Opened chests are deducted and
 * saved before BagPanel opens them.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Detail of one bag item: open chests, compose hero or weapon pieces, or find where a material drops.
/// </summary>
public class BagDetailPanel : GPanelBase
{
    static BagDetailPanel _instance;
    public ControlUITVG control;
    Reward reward;
    ChestSave chestsave;

    public static BagDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BagDetailPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        // The close button also serves as the remote's back button, and the two use buttons are
        // registered for remote navigation.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject cb = c.GetChild("CloseBtn");
        cb.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(cb);
        GObject useBtn = c.GetChild("useBtn");
        GObject useAllBtn = c.GetChild("useAllBtn");
        useBtn.onClick.Add(() => Use(false));
        useAllBtn.onClick.Add(() => Use(true));
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(useBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(useAllBtn));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 0, 0);
    }

    public void Refresh(ChestSave save)
    {
        // Use reads chestsave for chests, so a chest has to come through this overload rather than
        // Refresh(Reward).
        chestsave = save;
        Refresh(new Reward(RewardType.Chest, save.id, save.count));
    }

    /// <summary>c1: 0 chest (open one / all), 1 pieces (compose), 2 material (where to get).</summary>
    public void Refresh(Reward r)
    {
        reward = r;
        // Show comes first because it rebuilds gcom when the panel was disposed, and the lines
        // below write into it.
        Show(true);
        gcom.GetChild("title").text = r.GetName();
        gcom.GetChild("icon").icon = "ui://Lib/" + RewardItem.GetIcon(r);
        SetControllerState("quality", (int)r.GetQuality());
        // For example, Chest gives page 0 and Material gives page 2; hero pieces, weapon pieces
        // and every other type fall to page 1.
        int page = r.type == RewardType.Chest ? 0 : r.type == RewardType.Material ? 2 : 1;
        SetControllerState("c1", page);
        if (page == 1)
        {
            // The count reads owned/needed, where needed comes from the quality; 12 pieces with a
            // need of 30 shows "12/30".
            gcom.GetChild("count").text = r.count + "/" + GameManager.localdata.GetComposeAllCount(r.GetQuality());
        }
        else
        {
            gcom.GetChild("count").text = "数量：" + r.count;
        }
    }

    void Use(bool all)
    {
        switch (reward.type)
        {
            case RewardType.Chest:
                // With all, the whole stack opens: 5 chests leave the count at 0 and OpenChest
                // receives 5. The count is saved before the chests open.
                int n = all ? chestsave.count : 1;
                chestsave.count -= n;
                GameManager.savedata.Save();
                Close();
                BagPanel.GetInstance().OpenChest(chestsave.GetInfo(), n);
                break;
            case RewardType.Material:
                Close();
                QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(reward.id));
                break;
            default:
                // Every other reward type is treated as pieces.
                Compose();
                break;
        }
    }

    /// <summary>A full set of pieces becomes the hero or weapon when it is not owned yet.</summary>
    void Compose()
    {
        bool hero = reward.type == RewardType.HeroPiece;
        int need = GameManager.localdata.GetComposeAllCount(reward.GetQuality());
        // The owned check comes before the count check, so an owned hero or weapon shows "已拥有"
        // even when there are enough pieces.
        if (hero ? GameManager.savedata.GetHeroSave(reward.id) != null : GameManager.savedata.GetEquipSave(reward.id) != null)
        {
            UIManager.GetInstance().Notice("已拥有");
            return;
        }
        if (reward.count < need)
        {
            UIManager.GetInstance().Notice("碎片不足！");
            return;
        }
        if (hero)
        {
            // Only the needed pieces are removed, so extras stay in the bag: 35 pieces with a need
            // of 30 leave 5.
            GameManager.savedata.heropiecesaves.Find(p => p.id == reward.id).count -= need;
        }
        else
        {
            GameManager.savedata.GetEquipPieceSave(reward.id).count -= need;
        }
        Close();
        // The new hero or weapon is granted through ToGetReward, and the result is shown by the
        // reward display.
        List<Reward> got = new List<Reward> { new Reward(hero ? RewardType.Hero : RewardType.Equip, reward.id, 1) };
        ShowAllRewardManager.GetInstance().BeginShow(GameManager.GetInstance().ToGetReward(got, true));
    }

    public override void Show(bool b)
    {
        // transform is null after Dispose, so a closed panel is built again here.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/bagdetail");
            GComponent c = UIPackage.CreateObject("bagdetail", "BagDetailPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            // Hiding unregisters the panel and disposes it, so the next Show rebuilds it.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
