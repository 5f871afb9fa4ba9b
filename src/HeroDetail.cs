using FairyGUI;
using UnityEngine;

/// <summary>
/// A hero's details beside the team, hero and choose screens: name, quality, level, stars, soldiers,
/// stats and fight power, and (with refreshIcon) the hero's figure in the graph "hero".
/// </summary>
public class HeroDetail : GPanelBase {

    public void Refresh(int heroid, bool refreshIcon) {
        HeroSave save = GameManager.savedata.GetHeroSave(heroid);
        HeroInfo info = GameManager.localdata.GetHeroInfo(heroid);
        if (save == null) save = new HeroSave(heroid, 1, 1);
        AttributeInfo a = GameManager.GetInstance().GetHeroAttribute(save);
        gcom.GetChild("name").text = info.name;
        gcom.GetChild("lv").text = "LV." + save.lv;
        gcom.GetChild("soldier").text = GameManager.localdata.GetSoldierInfo(info.soldierid).name + " x" + info.soldiercount;
        gcom.GetChild("hp").text = a.maxhp.ToString();
        gcom.GetChild("att").text = a.att.ToString();
        gcom.GetChild("def").text = a.def.ToString();
        gcom.GetChild("fightpower").text = a.fightpower.ToString();
        SetControllerState("quality", (int)info.quality);
        SetControllerState("star", save.star);
        if (refreshIcon) {
            GameObject herogo = (GameObject)Object.Instantiate(Resources.Load("sgry/hero0" + heroid));
            GameObject anim = herogo.transform.FindChild("skeleton").gameObject;
            anim.transform.localScale = new Vector3(100, 100, 100);
            GGraph hero = gcom.GetChild("hero").asGraph;
            if (hero.displayObject != null) hero.displayObject.Dispose();
            hero.SetNativeObject(new GoWrapper(anim));
            Object.Destroy(herogo);
        }
    }
}
