/*
 * Sells one hero for prop 2. Show builds the panel on first use. Init reads the hero id from the
 * save and the price from the prop, and the buy button passes the purchase to ShopPanel.Pay. Only
 * after a successful payment does the grant run: the hero reward, a save, closing the panel, and
 * ending the main menu's flash sale.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// The flash sale: the hero of today's offer (the save's "sendherocount") for GSDKpay's prop 2; a paid
/// offer grants the hero and ends the sale on the main menu.
/// </summary>
public class SendHeroPanel : GPanelBase {
    private static SendHeroPanel _instance;
    private const int propID = 2;

    public static SendHeroPanel GetInstance() {
        if (_instance == null) {
            _instance = new SendHeroPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        // This throws if the stored action is not an integer. It is read again on each Init, and
        // hiding disposes the panel, so every reopening picks up the current value.
        int heroid = int.Parse(GameManager.savedata.GetAction("sendherocount"));
        HeroInfo hero = GameManager.localdata.GetHeroInfo(heroid);
        PayProp prop = GSDKpay.GetInstance().getProp(propID);
        // A missing hero leaves the name blank, but the sale is still offered.
        c.GetChild("name").text = hero != null ? hero.name : string.Empty;
        c.GetChild("price").text = prop.ExchangePrice + prop.ExchangeName;
        GObject closeBtn = c.GetChild("CloseBtn");
        GObject buyBtn = c.GetChild("BuyBtn");
        closeBtn.onClick.Add(Close);
        buyBtn.onClick.Add(delegate {
            // Pay runs this delegate only after a successful payment, so a failed or cancelled
            // payment grants nothing.
            ShopPanel.Pay(propID, delegate {
                GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.Hero, heroid, 1) }, true);
                GameManager.savedata.Save();
                Close();
                MainMenu.GetInstance().BuyFlashSale();
            });
        });
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(buyBtn));
        control.refreshButtonsTable(btns, btns.Count, 1);
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            UIPackage.AddPackage("ui/shop");
            GComponent _main = UIPackage.CreateObject("shop", "SendHeroPanel").asCom;
            GRoot.inst.AddChild(_main);
            Init(_main);
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b) {
            UIControlG.GetInstance().addUI(transform.gameObject);
        } else {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // After disposing, the next Show rebuilds and reinitialises everything.
            Dispose();
        }
    }
}
