using FairyGUI;

/// <summary>
/// One hero of ChooseHeroPanel's grid: portrait, quality, name, level and stars, with a mark of what
/// the hero is busy with (state: 0 free, 1 in the team, 2 training, 3 on a mission). The focus shows
/// the hero in the panel; a click picks it. Show(false) empties the button.
/// </summary>
public class ChooseHeroBtn : GPanelBase {

    public HeroSave herosave;
    public ChooseHeroType type;

    public override void Init(GComponent c) {
        base.Init(c);
        UIManager.GetInstance().AddTvBtnG(c).tvonchoose = OnChoose;
        c.onClick.Set(OnClick);
    }

    public void Refresh(HeroSave save, ChooseHeroType _type) {
        herosave = save;
        type = _type;
        Show(true);
        HeroInfo info = save.GetInfo();
        gcom.GetChild("icon").icon = "ui://Lib/" + info.icon;
        gcom.GetChild("name").text = info.name;
        gcom.GetChild("lv").text = "LV." + save.lv;
        SetControllerState("c1", 0);
        SetControllerState("quality", (int)info.quality);
        SetControllerState("star", save.star);
        int state = 0;
        if (GameManager.savedata.IsOnCountryMission(save.id)) state = 3;
        else if (GameManager.savedata.IsOnTrain(save.id)) state = 2;
        else if (GameManager.savedata.IsOnBattle(save.id) > 0) state = 1;
        SetControllerState("state", state);
    }

    public override void Show(bool b) {
        if (!b) herosave = null;
        base.Show(b);
    }

    public void OnChoose() {
        if (herosave != null)
            ChooseHeroPanel.GetInstance().ChooseHero(UIManager.GetInstance().AddTvBtnG(gcom).btnIndex, true, herosave.id);
    }

    public void OnClick() {
        if (herosave != null) ChooseHeroPanel.GetInstance().ClickHero(herosave);
    }
}
