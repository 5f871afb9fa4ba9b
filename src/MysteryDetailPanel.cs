/*
 * Sells one hero for the fixed pay prop 1. Show(hero) calls Show(true) first so the panel exists,
 * then fills in the hero's name and the prop's exchange price. It binds the buy button to a
 * payment whose success callback records the daily task, grants the hero, saves and closes.
 * Show(false) unregisters and disposes the panel, so each opening builds it again from the shop
 * package.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// One hero of the mystery shop for GSDKpay's prop 1; a paid purchase grants the hero.
/// </summary>
public class MysteryDetailPanel : GPanelBase {
    private static MysteryDetailPanel _instance;
    private const int propID = 1;

    public static MysteryDetailPanel GetInstance() {
        if (_instance == null) {
            _instance = new MysteryDetailPanel();
        }
        return _instance;
    }

    public void Show(HeroInfo hero) {
        Show(true);
        PayProp prop = GSDKpay.GetInstance().getProp(propID);
        gcom.GetChild("name").text = hero.name;
        gcom.GetChild("price").text = prop.ExchangePrice + prop.ExchangeName;
        GObject buyBtn = gcom.GetChild("BuyBtn");
        // Set replaces the earlier handler, so showing the panel for another hero does not also
        // buy the hero shown before.
        buyBtn.onClick.Set(delegate {
            ShopPanel.Pay(propID, delegate {
                // The purchase counts toward the daily tasks only once the payment callback runs.
                GameManager.savedata.dailytaskprogress.mysterybuytimes++;
                GameManager.savedata.SaveDailyTaskProgress();
                GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.Hero, hero.id, 1) }, true);
                // A full save comes after the grant, so the new hero is written before the panel
                // closes.
                GameManager.savedata.Save();
                Close();
            });
        });
    }

    public override void Init(GComponent c) {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("BuyBtn")));
        control.refreshButtonsTable(btns, btns.Count, 1);
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            UIPackage.AddPackage("ui/shop");
            GComponent _main = UIPackage.CreateObject("shop", "MysteryDetailPanel").asCom;
            GRoot.inst.AddChild(_main);
            Init(_main);
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b) {
            UIControlG.GetInstance().addUI(transform.gameObject);
        } else {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
