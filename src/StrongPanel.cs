/*
 * Confirmation for a quick level-up. Open stores the stage-up info and the price, shows the panel
 * and fills in the icon, the name, the old and new levels and the price. Sure checks money kind 2
 * against the price and raises the saved hero to the new level through UpToLvHeroSave. It then
 * closes and redraws the account bar, and also the team list and the hero's detail when the team
 * panel exists.
 */
using FairyGUI;

/// <summary>
/// The quick-level offer on the team screen: raise a hero by upLevel levels at once for diamonds.
/// </summary>
public class StrongPanel : GPanelBase
{
    private static StrongPanel _instance;
    public ControlUITVG control;
    public int upLevel = 5;
    private HeroStageUpInfo info;
    private int price;

    public static StrongPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new StrongPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        GObject sure = c.GetChild("SureBtn");
        sure.onClick.Add(Sure);
        control.refreshButtonsTable(new System.Collections.Generic.List<TVBtnG> { UIManager.GetInstance().AddTvBtnG(sure), control.backBtn }, 2, 2);
    }

    public void Open(HeroStageUpInfo _info, int _price)
    {
        info = _info;
        // Kept for Sure, which reads both after the panel is shown.
        price = _price;
        Show(true);
        HeroInfo hero = info.newHero.GetInfo();
        gcom.GetChild("icon").icon = "ui://Lib/" + hero.icon;
        gcom.GetChild("name").text = hero.name;
        gcom.GetChild("oldlv").text = "Lv" + info.oldHero.lv;
        gcom.GetChild("newlv").text = "Lv" + info.newHero.lv;
        // Adding string.Empty turns the number into text.
        gcom.GetChild("price").text = price + string.Empty;
    }

    private void Sure()
    {
        if (!GameManager.GetInstance().IsMoneyEnough(2, price, true))
            return;
        GameManager.savedata.UpToLvHeroSave(info.newHero.id, info.newHero.lv);
        Close();
        UIManager.GetInstance().RefreshAccount();
        // A null transform means the team panel is not built, so nothing there is redrawn.
        if (TeamPanel.GetInstance().transform != null)
        {
            TeamPanel.GetInstance().RefreshAll();
            TeamPanel.GetInstance().heropaneldetail.Refresh(info.newHero.id, false);
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/team");
            GComponent c = UIPackage.CreateObject("team", "StrongPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.MakeFullScreen();
            // The teardown sits in closeAct rather than in a Show(false) branch; it removes the
            // panel from UIControlG and disposes it.
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            };
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
    }
}
