using System;
using FairyGUI;

/// <summary>
/// A bag cell of one hero's pieces: portrait, quality frame, name, the count against the pieces a
/// whole hero takes, and the new mark until the cell is chosen.
/// </summary>
public class HeroItem : GPanelBase {

    public int Index;
    public HeroPieceSave piecesave;
    public TVBtnG tvbtnG;
    public Action onchoose;
    public Action onclick;

    public override void Init(GComponent c) {
        base.Init(c);
        tvbtnG = UIManager.GetInstance().AddTvBtnG(c);
        tvbtnG.tvonchoose = delegate { if (onchoose != null) onchoose(); };
        c.onClick.Set(delegate { if (onclick != null) onclick(); });
    }

    public void Refresh(HeroPieceSave save) {
        piecesave = save;
        BagCell.Show(this, new Reward(RewardType.HeroPiece, save.id, save.count), save.isNew);
        gcom.GetChild("count").text = save.count + "/" + GameManager.localdata.GetComposeAllCount(save.GetInfo().quality);
    }
}
