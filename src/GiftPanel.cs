/*
 * Shows a purchase popup for one pay prop, built from the "shop" UI package the first time Show
 * runs. Init fills the name and price from the prop, wires the close and buy buttons, and
 * registers both for remote-style focus navigation. Showing registers the view with UIControlG.
 * Hiding unregisters and disposes it, so the next Show rebuilds it.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// The gift pack: GSDKpay's prop 3 (250 diamonds), bought through ShopPanel.Pay.
/// </summary>
public class GiftPanel : GPanelBase {
    private static GiftPanel _instance;
    private const int propID = 3;

    public static GiftPanel GetInstance() {
        if (_instance == null) {
            _instance = new GiftPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        GObject buyBtn = c.GetChild("BuyBtn");
        // The price text joins ExchangePrice and ExchangeName with no separator between them.
        PayProp prop = GSDKpay.GetInstance().getProp(propID);
        c.GetChild("name").text = prop.Name;
        c.GetChild("price").text = prop.ExchangePrice + prop.ExchangeName;
        closeBtn.onClick.Add(Close);
        buyBtn.onClick.Add(delegate {
            // Close is passed to ShopPanel.Pay as its callback rather than called here, so the
            // panel closes only when Pay invokes it.
            ShopPanel.Pay(propID, Close);
        });
        // The close button doubles as the focus controller's back button, while only the buy
        // button goes into the navigable table.
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(buyBtn));
        control.refreshButtonsTable(btns, btns.Count, 1);
    }

    public override void Show(bool b) {
        // Both are null before the first Show and after Dispose, so every Show following a hide
        // recreates the component.
        if (gcom == null || transform == null) {
            UIPackage.AddPackage("ui/shop");
            GComponent _main = UIPackage.CreateObject("shop", "GiftPanel").asCom;
            GRoot.inst.AddChild(_main);
            Init(_main);
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b) {
            UIControlG.GetInstance().addUI(transform.gameObject);
        } else {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // Disposing after closeUI means the panel leaves nothing behind between uses.
            Dispose();
        }
    }
}
