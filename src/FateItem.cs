using FairyGUI;

/// <summary>
/// One bond of a hero: its name and bonus, lit while active (c1: 0 active, 1 inactive, 2 empty
/// slot). A click opens FatePanel on it.
/// </summary>
public class FateItem : GPanelBase {

    public FateInfo info;
    public bool isActive;

    public override void Init(GComponent c) {
        base.Init(c);
        c.onClick.Set(delegate {
            if (info != null) FatePanel.GetInstance().Refresh(info, isActive);
        });
    }

    public void Refresh(int heroid, int fateid) {
        if (fateid == 0) {
            info = null;
            SetControllerState("c1", 2);
            return;
        }
        info = GameManager.localdata.GetFateInfo(fateid);
        isActive = IsActive(heroid, info);
        gcom.GetChild("title").text = info.name;
        gcom.GetChild("des").text = info.GetAddText();
        SetControllerState("c1", isActive ? 0 : 1);
    }

    /// <summary>A weapon bond is active while the hero wears that weapon, a hero bond while every member is owned.</summary>
    public static bool IsActive(int heroid, FateInfo fate) {
        if (fate.equip != 0) {
            EquipSave worn = GameManager.savedata.GetEquipSaveByHero(heroid);
            return worn != null && worn.id == fate.equip;
        }
        return fate.herolist.TrueForAll(id => GameManager.savedata.GetHeroSave(id) != null);
    }
}
