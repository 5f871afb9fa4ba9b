/*
 * Step-up dialog for one special hero. Refresh must come first: it loads the hero's save into the
 * shared save field by id, shows the panel, and draws the hero icons for the current and next step
 * together with the material line. The material and its count come from the hero's table entry at
 * the current step, so step s reads materialID[s - 1] and materialNum[s - 1]. StepUp spends them
 * through UseMaterial. Only when that succeeds does it raise the step, save, close and redraw the
 * special hero list.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// A special hero's step up: spends the material of its current step and raises the step.
/// </summary>
public class SpecialHeroStepPanel : GPanelBase
{
    static SpecialHeroStepPanel _instance;
    public ControlUITVG control;
    /// <summary>
    /// Set by Refresh and read by Info, GetMaterial, RefreshMaterial and StepUp.
    /// </summary>
    SpecialHeroSave save;

    public static SpecialHeroStepPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new SpecialHeroStepPanel();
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
        GObject material = c.GetChild("material");
        GObject stepBtn = c.GetChild("stepBtn");
        material.onClick.Add(GetMaterial);
        stepBtn.onClick.Add(StepUp);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(material));
        btns.Add(UIManager.GetInstance().AddTvBtnG(stepBtn));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 1, 0);
    }

    /// <summary>To the stages that drop the material; after such a battle the menu comes back here.</summary>
    void GetMaterial()
    {
        MainMenu.GetInstance().backtype = BackMainType.SpecialHero;
        QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(Info().GetMaterialID(save.step)));
    }

    SpecialHeroInfo Info()
    {
        // Hero ids are 1-based, so id 1 reads entry 0.
        return GameManager.localdata.specialherolist[save.id - 1];
    }

    public void Refresh(int id)
    {
        save = GameManager.savedata.GetSpecialHeroSave(id);
        Show(true);
        gcom.GetChild("name").text = Info().name;
        gcom.GetChild("old").icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(GameManager.GetInstance().GetSpecialHeroID(save.step)).icon;
        // The next step's look comes from GetSpecialHeroID(step + 1).
        gcom.GetChild("new").icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(GameManager.GetInstance().GetSpecialHeroID(save.step + 1)).icon;
        RefreshMaterial();
    }

    /// <summary>Redraws the material count, e.g. after materials were won.</summary>
    public void RefreshMaterial()
    {
        MaterialInfo m = GameManager.localdata.GetMaterialById(Info().GetMaterialID(save.step));
        MaterialSave have = GameManager.savedata.GetMaterialSave(m.id);
        GObject material = gcom.GetChild("material");
        material.icon = "ui://Lib/" + m.icon;
        // A missing material save counts as 0; for example, 3 held of 5 needed shows "3/5".
        material.text = (have == null ? 0 : have.count) + "/" + Info().GetMaterialNum(save.step);
    }

    void StepUp()
    {
        if (GameManager.savedata.UseMaterial(Info().GetMaterialID(save.step), Info().GetMaterialNum(save.step), true))
        {
            save.step++;
            GameManager.savedata.Save();
            // Close disposes the dialog before the list is redrawn with the new step.
            Close();
            SpecialHeroPanel.GetInstance().RefreshAll(true);
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/specialhero");
            GComponent c = UIPackage.CreateObject("specialhero", "SpecialHeroStepPanel").asCom;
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
        }
    }
}
