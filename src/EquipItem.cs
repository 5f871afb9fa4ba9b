using System;
using FairyGUI;

/// <summary>
/// A bag cell of a special weapon (equipsave: level and stars) or of its pieces (piecesave: the
/// count against the pieces a whole weapon takes, and the new mark until the cell is chosen).
/// BagCell, below, fills the cells every bag item shares.
/// </summary>
public class EquipItem : GPanelBase {

    public int Index;
    public EquipSave equipsave;
    public EquipPieceSave piecesave;
    public TVBtnG tvbtnG;
    public Action onchoose;
    public Action onclick;

    public override void Init(GComponent c) {
        base.Init(c);
        tvbtnG = UIManager.GetInstance().AddTvBtnG(c);
        tvbtnG.tvonchoose = delegate { if (onchoose != null) onchoose(); };
        c.onClick.Set(onClick);
    }

    public void onClick() {
        if (onclick != null) onclick();
    }

    public void Refresh(EquipSave save) {
        equipsave = save;
        BagCell.Show(this, new Reward(RewardType.Equip, save.id, 1), false);
        gcom.GetChild("count").text = "LV." + save.lv;
        SetControllerState("star", save.star);
    }

    public void Refresh(EquipPieceSave save) {
        piecesave = save;
        BagCell.Show(this, new Reward(RewardType.EquipPiece, save.id, save.count), save.isNew);
        gcom.GetChild("count").text = save.count + "/" + GameManager.localdata.GetComposeAllCount(save.GetInfo().quality);
    }
}

/// <summary>
/// What every bag cell shows: the reward's icon, quality and name, its count, whether it is a
/// piece (c1 page 1), no stars but a weapon's, and the new mark.
/// </summary>
public static class BagCell {
    public static void Show(GPanelBase cell, Reward r, bool isNew) {
        cell.gcom.GetChild("icon").icon = "ui://Lib/" + RewardItem.GetIcon(r);
        cell.gcom.GetChild("title").text = r.GetName();
        cell.gcom.GetChild("count").text = r.count.ToString();
        cell.SetControllerState("quality", (int)r.GetQuality());
        cell.SetControllerState("c1", r.type == RewardType.HeroPiece || r.type == RewardType.EquipPiece ? 1 : 0);
        cell.SetControllerState("star", 0);
        cell.SetControllerState("new", isNew ? 1 : 0);
    }
}
