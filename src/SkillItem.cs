using FairyGUI;

/// <summary>
/// One skill slot of a hero: icon, name and text of the skill, or, while locked, the star it opens
/// at (c1: 0 open, 1 locked, 2 empty slot).
/// </summary>
public class SkillItem : GPanelBase {

    public int skillindex;

    public void Refresh(Quality quality, int skillid, bool unlock) {
        if (skillid == 0) {
            SetControllerState("c1", 2);
            return;
        }
        SkillInfo info = GameManager.localdata.GetSkillInfo(skillid);
        gcom.GetChild("icon").icon = "ui://Lib/" + info.icon;
        gcom.GetChild("title").text = info.name;
        gcom.GetChild("des").text = unlock ? info.des : GameManager.GetInstance().GetUnlockStar(skillindex, quality) + "星解锁";
        SetControllerState("c1", unlock ? 0 : 1);
    }
}
