/*
 * Shows one special weapon and raises its level, as a single panel built on first use.
 * Refresh(EquipSave) keeps the save, opens the panel and redraws it; OnClick spends the material,
 * saves, redraws and, when the weapon has an owned wearer and the hero panel is built, updates
 * that panel. Refresh(bool) sets material, which GetMaterial later passes to QuickGetPanel, so a
 * redraw must come before the material button is used. Show(false) disposes the view, so the next
 * Show builds and initialises a fresh one.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// One special weapon: its level, stars and the material its next level needs; levelling spends
/// meterialNum[lv % 10] of material meterialID[lv / 10], up to level 50.
/// </summary>
public class EquipPanel : GPanelBase
{
    static EquipPanel _instance;
    public const int MaxLv = 50;
    public ControlUITVG control;
    public GObject button;
    public EquipSave equipsave;
    MaterialInfo material;

    public static EquipPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new EquipPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject cb = c.GetChild("CloseBtn");
        cb.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(cb);
        button = c.GetChild("upBtn");
        button.onClick.Add(OnClick);
        GObject materialBtn = c.GetChild("n40");
        materialBtn.onClick.Add(GetMaterial);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(materialBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(button));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 1, 0);
    }

    public void Refresh(EquipSave save)
    {
        equipsave = save;
        Show(true);
        Refresh(true);
    }

    /// <summary>Redraws the weapon, e.g. after materials were won.</summary>
    public void Refresh(bool b)
    {
        EquipInfo info = equipsave.GetInfo();
        gcom.GetChild("title").text = info.name;
        gcom.GetChild("des").text = info.des;
        gcom.GetChild("LvText").text = "等级：" + equipsave.lv;
        gcom.GetChild("equip").icon = "ui://Lib/" + info.icon;
        SetControllerState("quality", (int)info.quality);
        // At the cap the material lookup is skipped and material keeps the value from the last
        // redraw; GetMaterial and OnClick check the level again themselves.
        bool max = equipsave.lv >= MaxLv;
        SetControllerState("max", max ? 1 : 0);
        if (max)
        {
            return;
        }
        material = GameManager.localdata.GetMaterialById(info.meterialID[equipsave.lv / 10]);
        MaterialSave have = GameManager.savedata.GetMaterialSave(material.id);
        GComponent m = gcom.GetChild("n40").asCom;
        m.icon = "ui://Lib/" + material.icon;
        // A material never held has no save and shows as 0 held.
        m.text = (have == null ? 0 : have.count) + "/" + info.meterialNum[equipsave.lv % 10];
    }

    /// <summary>Raises the weapon one level when the material is there.</summary>
    public void OnClick()
    {
        if (equipsave.lv >= MaxLv)
        {
            UIManager.GetInstance().Notice("已达最高等级");
            return;
        }
        EquipInfo info = equipsave.GetInfo();
        HeroSave host = GameManager.savedata.GetHeroSave(equipsave.host);
        // The stats are taken before the level changes, so ShowAttributeChange can compare them
        // with the stats after it.
        AttributeInfo old = host == null ? null : GameManager.GetInstance().GetHeroAttribute(host);
        // The level, the daily count and the save change only when UseMaterial returns true.
        if (GameManager.savedata.UseMaterial(info.meterialID[equipsave.lv / 10], info.meterialNum[equipsave.lv % 10], true))
        {
            equipsave.lv++;
            GameManager.savedata.dailytaskprogress.godequipuplvtimes++;
            GameManager.savedata.Save();
            Refresh(true);
            // A non-null transform means the hero panel's view exists and has not been disposed.
            if (host != null && HeroPanel.GetInstance().transform != null)
            {
                HeroPanel.GetInstance().EquipChangedRefresh();
                HeroPanel.GetInstance().ShowAttributeChange(old, GameManager.GetInstance().GetHeroAttribute(host));
            }
            // The treasure guide's last page follows its level-up step (which hides the guide after this click).
            if (!GuideTreasure.GetInstance().guideOver)
            {
                GTween.DelayedCall(0).OnComplete(() => GuideTreasure.GetInstance().Show(true));
            }
        }
    }

    void GetMaterial()
    {
        if (equipsave.lv < MaxLv)
        {
            QuickGetPanel.GetInstance().Refresh(material);
        }
    }

    /// <summary>Back from a level reached through the material list: that list opens again.</summary>
    public void OpenByBackType()
    {
        Show(true);
        GetMaterial();
        QuickGetPanel.GetInstance().OpenByBackType();
    }

    public override void Show(bool b)
    {
        // Builds the view when it was never built or was disposed on the last close, whose
        // transform then compares equal to null.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/equip");
            GComponent c = UIPackage.CreateObject("equip", "EquipPanel").asCom;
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
            // Closing disposes the view, so every open runs Init again on a new component.
            Dispose();
        }
    }
}
