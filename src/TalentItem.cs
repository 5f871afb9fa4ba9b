using FairyGUI;

/// <summary>
/// One talent slot of a hero: icon, name and text of the talent, or, while locked, the level it
/// opens at (c1: 0 open, 1 locked, 2 empty slot).
/// </summary>
public class TalentItem : GPanelBase {

    public int talentindex;

    public void Refresh(Quality quality, int talentid, bool unlock) {
        if (talentid == 0) {
            SetControllerState("c1", 2);
            return;
        }
        TalentInfo info = GameManager.localdata.GetTalentInfo(talentid);
        gcom.GetChild("icon").icon = "ui://Lib/" + info.icon;
        gcom.GetChild("title").text = info.name;
        gcom.GetChild("des").text = unlock ? info.GetDes() : GameManager.GetInstance().GetUnlockLv(talentindex) + "级解锁";
        SetControllerState("c1", unlock ? 0 : 1);
    }
}
