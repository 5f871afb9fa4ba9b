/*
 * Lists the heroes from GetSendHero that the player does not own yet, and choosing one opens
 * MysteryDetailPanel for it. The list and its focus table are built only in Init. Show runs Init
 * when the panel has no component, and Show(false) disposes the panel. Changes in which heroes are
 * owned therefore appear the next time the panel is opened.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// The mystery shop: the orange heroes not yet owned, each opened in MysteryDetailPanel to buy.
/// </summary>
public class MysteryPanel : GPanelBase {
    private static MysteryPanel _instance;

    public static MysteryPanel GetInstance() {
        if (_instance == null) {
            _instance = new MysteryPanel();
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
        foreach (HeroInfo h in GameManager.GetInstance().GetSendHero()) {
            // Heroes already in the save are left out, so a hero bought here drops out of the list
            // on the next opening.
            if (GameManager.savedata.GetHeroSave(h.id) != null) {
                continue;
            }
            // Each click closure gets its own copy of the hero, so every item opens its own hero.
            HeroInfo hero = h;
            GObject item = list.AddItemFromPool();
            item.text = hero.name;
            item.onClick.Add(delegate {
                MysteryDetailPanel.GetInstance().Show(hero);
            });
            btns.Add(UIManager.GetInstance().AddTvBtnG(item));
        }
        control.refreshButtonsTable(btns, btns.Count, 4);
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            UIPackage.AddPackage("ui/shop");
            GComponent _main = UIPackage.CreateObject("shop", "MysteryPanel").asCom;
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
