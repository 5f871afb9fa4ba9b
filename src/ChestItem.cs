using System;
using FairyGUI;

/// <summary>
/// A bag cell of unopened chests of one kind: icon, quality frame, name and count.
/// </summary>
public class ChestItem : GPanelBase {

    public int Index;
    public ChestSave chestsave;
    public TVBtnG tvbtnG;
    public Action onchoose;
    public Action onclick;

    public override void Init(GComponent c) {
        base.Init(c);
        tvbtnG = UIManager.GetInstance().AddTvBtnG(c);
        tvbtnG.tvonchoose = delegate { if (onchoose != null) onchoose(); };
        c.onClick.Set(delegate { if (onclick != null) onclick(); });
    }

    public void Refresh(ChestSave save) {
        chestsave = save;
        BagCell.Show(this, new Reward(RewardType.Chest, save.id, save.count), false);
    }
}
