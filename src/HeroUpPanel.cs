/*
 * Shows a popup from the "showreward" package with a hero's name, icon, old and new level or star,
 * and four stats as before → after. Refresh calls Show first and then fills the children, so the
 * component exists before it is written to. Closing unregisters and disposes the view. It then
 * runs the stored callback once, or, with no callback, asks GameManager to check guides while
 * Guide03 is unfinished.
 */
using System;
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Shows a hero's level (or star) rise with its stats before and after; act runs when it closes.
/// </summary>
public class HeroUpPanel : GPanelBase
{
    static HeroUpPanel _instance;
    public ControlUITVG control;
    /// <summary>
    /// Set by each Refresh and consumed at most once when the panel hides.
    /// </summary>
    Action overAct;

    public static HeroUpPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new HeroUpPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject ok = c.GetChild("okBtn");
        ok.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(ok);
        // The ok button is the only focus target and also acts as the back button.
        control.refreshButtonsTable(new List<TVBtnG> { control.backBtn }, 1, 1);
    }

    /// <summary>isLv: a level rise (c1 page 0); otherwise a star rise (page 1).</summary>
    public void Refresh(HeroStageUpInfo info, Action act, bool isLv)
    {
        // This must come first because it builds gcom when the panel is new or was disposed on its
        // last close.
        Show(true);
        overAct = act;
        HeroInfo heroinfo = info.newHero.GetInfo();
        // Both stat sets use the equipment currently on the new hero, so the arrows differ only by
        // the level or star change.
        EquipSave equip = GameManager.savedata.GetEquipSaveByHero(info.newHero.id);
        AttributeInfo before = GameManager.GetInstance().GetHeroAttribute(info.oldHero.id, info.oldHero.lv, info.oldHero.star, true, equip, 0);
        AttributeInfo after = GameManager.GetInstance().GetHeroAttribute(info.newHero.id, info.newHero.lv, info.newHero.star, true, equip, 0);
        SetControllerState("c1", isLv ? 0 : 1);
        gcom.GetChild("name").text = heroinfo.name;
        gcom.GetChild("icon").icon = "ui://Lib/" + heroinfo.icon;
        // For example, a star rise from 2 to 3 (isLv false) shows "2星" and "3星"; a level rise from
        // 5 to 6 shows "Lv.5" and "Lv.6".
        gcom.GetChild("old").text = isLv ? "Lv." + info.oldHero.lv : info.oldHero.star + "星";
        gcom.GetChild("new").text = isLv ? "Lv." + info.newHero.lv : info.newHero.star + "星";
        gcom.GetChild("hp").text = before.maxhp + " → " + after.maxhp;
        gcom.GetChild("att").text = before.att + " → " + after.att;
        gcom.GetChild("def").text = before.def + " → " + after.def;
        gcom.GetChild("def2").text = before.def2 + " → " + after.def2;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/showreward");
            GComponent c = UIPackage.CreateObject("showreward", "HeroUpPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
            if (overAct != null)
            {
                // The field is cleared before the call, so a callback that calls Refresh again
                // keeps its new action instead of losing it.
                Action a = overAct;
                overAct = null;
                a();
            }
            // The training guide goes on once the quick finish's rise is seen.
            else if (!Guide03.GetInstance().guideOver)
            {
                GameManager.GetInstance().CheckGuide();
            }
        }
    }
}
