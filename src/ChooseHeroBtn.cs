using FairyGUI;

/// <summary>
/// A hero slot of the hero picker: name, level, quality and whether it is on the team, training
/// or on a mission. Focus shows the hero's details; a click picks it. Hidden slots hold no hero.
/// </summary>
public class ChooseHeroBtn : GPanelBase
{
    public HeroSave herosave;

    public override void Init(GComponent c)
    {
        base.Init(c);
        UIManager.GetInstance().AddTvBtnG(c).tvonchoose = OnChoose;
        c.onClick.Add(OnClick);
    }

    public void Refresh(HeroSave save, ChooseHeroType type)
    {
        herosave = save;
        Show(true);
        HeroInfo info = save.GetInfo();
        gcom.name = "hero" + save.id;
        gcom.GetChild("title").text = info.name;
        gcom.GetChild("lv").text = "Lv" + save.lv;
        gcom.icon = "ui://Lib/" + info.icon;
        SetControllerState("quality", (int)info.quality);
        int state = 0;
        if (GameManager.savedata.IsOnBattle(save.id) > 0)
            state = 1;
        else if (GameManager.savedata.IsOnTrain(save.id))
            state = 2;
        else if (GameManager.savedata.IsOnCountryMission(save.id))
            state = 3;
        SetControllerState("state", state);
    }

    public override void Show(bool b)
    {
        gcom.visible = b;
        if (!b)
            herosave = null;
        transform.GetComponent<TVBtnG>().canchoose = b;
    }

    public void OnChoose()
    {
        if (herosave != null)
            ChooseHeroPanel.GetInstance().ChooseHero(transform.GetComponent<TVBtnG>().btnIndex, true, herosave.id);
    }

    public void OnClick()
    {
        if (herosave != null)
            ChooseHeroPanel.GetInstance().ClickHero(herosave);
    }
}
