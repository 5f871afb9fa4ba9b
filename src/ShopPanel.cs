using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Shop of diamonds and coin for money (GSDKpay's props). Every purchase of the game goes through Pay:
/// the payment SDK answers, and only a paid answer grants anything and opens the cloud save; any
/// other answer tells the player that nothing was bought.
/// </summary>
public class ShopPanel : GPanelBase {
    private static ShopPanel _instance;

    public static ShopPanel GetInstance() {
        if (_instance == null) {
            _instance = new ShopPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        GList list = c.GetChild("list").asList;
        List<TVBtnG> btns = new List<TVBtnG>();
        foreach (PayProp p in GSDKpay.GetInstance().myPayPropList) {
            PayProp prop = p;
            GObject item = list.AddItemFromPool();
            item.text = prop.Name;
            item.asCom.GetChild("price").text = prop.ExchangePrice + prop.ExchangeName;
            item.onClick.Add(delegate {
                NoticePanel.GetInstance().Refresh("是否花费" + prop.ExchangePrice + prop.ExchangeName + "购买" + prop.Name + "？", true, delegate {
                    Pay(prop.id, null);
                }, false, true);
            });
            btns.Add(UIManager.GetInstance().AddTvBtnG(item));
        }
        control.refreshButtonsTable(btns, btns.Count, 3);
    }

    /// <summary>Buys prop propID (GSDKpay's 1-based prop); paid runs only when the payment went through.</summary>
    public static void Pay(int propID, Action paid) {
        bool ok = false;
        GSDKpay.GetInstance().CallPay(propID, delegate {
            ok = true;
            if (GameManager.savedata.account.saveUnlock == 0) {
                GameManager.savedata.UpdateSaveUnlock(1);
            }
            if (paid != null) {
                paid();
            }
        });
        UIManager.GetInstance().StartCoroutine(WaitPay(() => ok));
    }

    // GSDKpay drops its callback once the SDK has answered.
    private static IEnumerator WaitPay(Func<bool> ok) {
        do {
            yield return null;
        } while (GSDKpay.GetInstance().payCallback != null);
        if (!ok()) {
            NoticePanel.GetInstance().Refresh("支付未成功，未获得任何物品。");
        }
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            UIPackage.AddPackage("ui/shop");
            GComponent _main = UIPackage.CreateObject("shop", "ShopPanel").asCom;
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
