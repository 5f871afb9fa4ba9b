using FairyGUI;

/// <summary>
/// One fixed-equipment slot of a hero: the step's icon and name, the level, and a red point (with
/// fixedRedPoint) while the next level or star can be paid for. A click opens FixedEquipPanel on it.
/// </summary>
public class FixedEquipItem : GPanelBase {

    public int fixedEquipIndex;
    public HeroSave herosave;

    public override void Init(GComponent c) {
        base.Init(c);
        c.onClick.Set(OnClick);
    }

    public void Refresh(HeroSave save, int index, bool fixedRedPoint) {
        herosave = save;
        fixedEquipIndex = index;
        FixedEquip info = GameManager.localdata.fixedequiplist[index];
        int step = save.fixedequipsteplist[index];
        gcom.GetChild("icon").icon = "ui://Lib/" + info.icon[step - 1];
        gcom.GetChild("title").text = info.name[step - 1];
        gcom.GetChild("lv").text = "LV." + save.fixedequiplvlist[index];
        SetControllerState("star", step);
        SetControllerState("redpoint", fixedRedPoint && CanUp(save, index) ? 1 : 0);
    }

    /// <summary>
    /// Below level 50: at a tenth level not yet advanced, the star's materials are held; otherwise
    /// the coin for the next level is.
    /// </summary>
    public static bool CanUp(HeroSave save, int index) {
        int lv = save.fixedequiplvlist[index];
        int step = save.fixedequipsteplist[index];
        if (lv >= 50) return false;
        if (lv % 10 == 0 && lv / 10 + 1 > step) {
            FixedEquip info = GameManager.localdata.fixedequiplist[index];
            MaterialSave m = GameManager.savedata.GetMaterialSave(info.materialID[step - 1]);
            return m != null && m.count >= info.materialCount[step - 1];
        }
        return GameManager.savedata.account.coin >= GameManager.localdata.GetFixedEquipPrice(lv, save.GetInfo().quality);
    }

    public void OnClick() {
        HeroPanel.GetInstance().backEquipIndex = fixedEquipIndex + 1;
        FixedEquipPanel.GetInstance().Refresh(GameManager.localdata.fixedequiplist[fixedEquipIndex], herosave, fixedEquipIndex);
    }
}
