using System;
using FairyGUI;

/// <summary>
/// A bag cell of materials of one kind: icon, quality frame, name and count.
/// </summary>
public class MaterialItem : GPanelBase {

    public int Index;
    public MaterialSave materialsave;
    public TVBtnG tvbtnG;
    public Action onchoose;
    public Action onclick;

    public override void Init(GComponent c) {
        base.Init(c);
        tvbtnG = UIManager.GetInstance().AddTvBtnG(c);
        tvbtnG.tvonchoose = delegate { if (onchoose != null) onchoose(); };
        c.onClick.Set(delegate { if (onclick != null) onclick(); });
    }

    public void Refresh(MaterialSave save) {
        materialsave = save;
        BagCell.Show(this, new Reward(RewardType.Material, save.id, save.count), false);
    }
}
