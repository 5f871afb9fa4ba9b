/*
 * Lists the three special heroes as cards, each a SpecialHeroItem bound to children special1 to
 * special3 with ids 1 to 3. A click on a card picks one action from the saved state: an unlock
 * when no save exists, a notice at MaxLv, the step panel when NeedStep holds, and otherwise a
 * level for LvPrice. Each unlock, level and step saves the data and calls RefreshAll on the
 * singleton panel, which redraws all cards and the account bar. Show disposes the component on
 * close, so Init runs again on each rebuild.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// The three special heroes: unlock for diamonds (free during the special-hero guide), level up
/// for coin up to MaxLv, and every tenth level a step up with materials (SpecialHeroStepPanel).
/// </summary>
public class SpecialHeroPanel : GPanelBase
{
    static SpecialHeroPanel _instance;
    public const int MaxLv = 30;
    public const int UnlockPrice = 200;
    public ControlUITVG control;
    public List<SpecialHeroItem> specialHeroList = new List<SpecialHeroItem>();

    public static SpecialHeroPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new SpecialHeroPanel();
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
        AccountUI account = new AccountUI();
        account.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);
        // Init runs again after each dispose, and clearing keeps the list at three cards instead
        // of adding a new set on each rebuild.
        specialHeroList.Clear();
        List<TVBtnG> btns = new List<TVBtnG>();
        // Card i gets id i + 1, which the cards use as a 1-based index into specialherolist.
        for (int i = 0; i < 3; i++)
        {
            SpecialHeroItem item = new SpecialHeroItem();
            item.Init(c.GetChild("special" + (i + 1)).asCom, i + 1);
            specialHeroList.Add(item);
            btns.Add(UIManager.GetInstance().AddTvBtnG(item.gcom));
        }
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 0, 0);
        openAct = delegate { if (!GuideSpecial.GetInstance().guideOver) GameManager.GetInstance().CheckGuide(); };
    }

    public void Open()
    {
        OpenImme();
        // OpenImme builds and fills the panel first, so the transition exists when it is played.
        gcom.GetTransition("openAct").Play();
    }

    public void OpenImme()
    {
        Show(true);
        RefreshAll(true);
    }

    /// <summary>Back from a level reached through the material list.</summary>
    public void OpenByBackType()
    {
        OpenImme();
    }

    /// <summary>Opened from a team slot: that special hero gets the focus.</summary>
    public void RefreshFromTeam(int id)
    {
        // Only redraws, without showing the panel, and passes the id to ChangeChooseBtn to move
        // the focus.
        RefreshAll(true);
        control.ChangeChooseBtn(id);
    }

    public void RefreshAll(bool b)
    {
        for (int i = 0; i < specialHeroList.Count; i++)
        {
            specialHeroList[i].Refresh();
        }
        UIManager.GetInstance().RefreshAccount();
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/specialhero");
            GComponent c = UIPackage.CreateObject("specialhero", "SpecialHeroPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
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

/// <summary>One special hero's card; c1 page 0 locked, 1 owned.</summary>
public class SpecialHeroItem
{
    public GComponent gcom;
    public GObject priceText;
    public int id;

    public void Init(GComponent c, int id)
    {
        gcom = c;
        this.id = id;
        priceText = c.GetChild("price");
        c.onClick.Add(OnClick);
    }

    public void Refresh()
    {
        SpecialHeroSave save = GameManager.savedata.GetSpecialHeroSave(id);
        // A locked card, which has no save, shows the step-1 hero's icon.
        HeroInfo info = GameManager.localdata.GetHeroInfo(GameManager.GetInstance().GetSpecialHeroID(save == null ? 1 : save.step));
        gcom.GetController("c1").selectedIndex = save == null ? 0 : 1;
        gcom.GetChild("name").text = GameManager.localdata.specialherolist[id - 1].name;
        gcom.icon = "ui://Lib/" + info.icon;
        priceText.text = SpecialHeroPanel.UnlockPrice.ToString();
        if (save != null)
        {
            gcom.GetChild("lv").text = "Lv." + save.lv;
            gcom.GetChild("step").text = save.step + "阶";
            // Full level is checked first, then a pending step, and otherwise the price is shown;
            // for example, lv 10 at step 1 shows the step text and lv 7 shows 7000.
            gcom.GetChild("cost").text = save.lv >= SpecialHeroPanel.MaxLv ? "已满级" : NeedStep(save) ? "可进阶" : LvPrice(save).ToString();
        }
    }

    /// <summary>At every tenth level the step must catch up before the next level.</summary>
    public static bool NeedStep(SpecialHeroSave save)
    {
        // Example: at lv 10 and step 1, 10 % 10 == 0 and 2 > 1, so a step is needed. After the
        // step, 2 > 2 fails and levelling goes on. Step 3 is the last, so no step is asked for
        // after it.
        return save.lv % 10 == 0 && save.lv / 10 + 1 > save.step && save.step < 3;
    }

    static int LvPrice(SpecialHeroSave save)
    {
        // The price grows with the level: lv 7 costs 7000.
        return save.lv * 1000;
    }

    /// <summary>
    /// Checks run in the same order as the cost text in Refresh, so a click does what the card
    /// shows.
    /// </summary>
    void OnClick()
    {
        SpecialHeroSave save = GameManager.savedata.GetSpecialHeroSave(id);
        if (save == null)
        {
            Unlock();
        }
        else if (save.lv >= SpecialHeroPanel.MaxLv)
        {
            UIManager.GetInstance().Notice("已达最高等级");
        }
        else if (NeedStep(save))
        {
            SpecialHeroStepPanel.GetInstance().Refresh(id);
        }
        else if (GameManager.GetInstance().IsMoneyEnough(1, LvPrice(save), true))
        {
            // This runs only when IsMoneyEnough(1, price, true) passes; the level and the
            // daily-task counter rise, then the save is written.
            save.lv++;
            GameManager.savedata.dailytaskprogress.specialherouplvtimes++;
            GameManager.savedata.Save();
            SpecialHeroPanel.GetInstance().RefreshAll(true);
        }
    }

    public void Unlock()
    {
        // Keeps a second save from being created for the same id.
        if (GameManager.savedata.GetSpecialHeroSave(id) != null)
        {
            return;
        }
        // While the special-hero guide runs, the price check is skipped, so the unlock costs
        // nothing.
        if (GuideSpecial.GetInstance().guideOver && !GameManager.GetInstance().IsMoneyEnough(2, SpecialHeroPanel.UnlockPrice, true))
        {
            return;
        }
        SpecialHeroSave save = new SpecialHeroSave();
        save.id = id;
        GameManager.savedata.specialherolist.Add(save);
        // The data is saved before the redraw, so the card already shows the hero as owned.
        GameManager.savedata.Save();
        SpecialHeroPanel.GetInstance().RefreshAll(true);
        // The special hero guide goes on once the hero is won, a frame later, when the guide has saved its step.
        if (!GuideSpecial.GetInstance().guideOver)
        {
            GTween.DelayedCall(0).OnComplete(() => GameManager.GetInstance().CheckGuide());
        }
    }
}
