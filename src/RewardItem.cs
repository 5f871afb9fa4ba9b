using FairyGUI;

/// <summary>
/// One reward's icon: quality frame, icon, name and amount. The mode is page of c1: 0 the icon
/// alone, 1 with the amount, 2 with the name and the amount.
/// </summary>
public class RewardItem : GPanelBase {

    public Reward reward;

    public void Refresh(Reward r, int mode) {
        reward = r;
        gcom.GetChild("icon").icon = "ui://Lib/" + GetIcon(r);
        gcom.GetChild("title").text = r.GetName();
        gcom.GetChild("count").text = "x" + r.count;
        SetControllerState("quality", (int)r.GetQuality());
        SetControllerState("c1", mode);
    }

    /// <summary>The Lib icon of a reward: the item's own, pieces that of the whole.</summary>
    public static string GetIcon(Reward r) {
        switch (r.type) {
        case RewardType.Coin: return "UI_zjm_tqb";
        case RewardType.Diamond: return "UI_zjm_ybb";
        case RewardType.Power: return "UI_zjm_tlb";
        case RewardType.Hero:
        case RewardType.HeroPiece: return GameManager.localdata.GetHeroInfo(r.id).icon;
        case RewardType.Equip:
        case RewardType.EquipPiece: return GameManager.localdata.GetEquipInfo(r.id).icon;
        case RewardType.Material: return GameManager.localdata.GetMaterialById(r.id).icon;
        case RewardType.Chest: return GameManager.localdata.GetChestById(r.id).icon;
        }
        return "UI_exp";
    }
}
