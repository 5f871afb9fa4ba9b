/*
 * Lists, for one hero, every saved weapon not already on that hero, and lets a click put the
 * chosen one on. open stores the hero id and builds the panel through Show when needed. It then
 * fills the grid with one EquipItem per weapon, four columns to a row of the remote-control table.
 * Clicking an item runs Wear, which rewrites the weapon's host, saves, closes the panel and, when
 * HeroPanel is built, shows the attribute change. Show(false) unregisters the panel and disposes
 * the items, so each open starts from an empty equipitemlist.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// The weapons a hero can put on: every weapon but its own; a weapon worn by another hero moves over.
/// </summary>
public class ChangeEquipPanel : GPanelBase
{
    static ChangeEquipPanel _instance;
    public ControlUITVG control;
    public List<EquipItem> equipitemlist = new List<EquipItem>();
    int heroid;

    public static ChangeEquipPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ChangeEquipPanel();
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
    }

    /// <summary>replace: the hero already wears one (c1 page 1 says "replace").</summary>
    public void open(int heroid, bool replace)
    {
        this.heroid = heroid;
        Show(true);
        SetControllerState("c1", replace ? 1 : 0);
        GList list = gcom.GetChild("itemList").asList;
        List<EquipSave> equiplist = GameManager.savedata.GetEquipSaveList().FindAll(e => e.host != heroid);
        // Unworn weapons first, then by quality.
        equiplist.Sort((a, b) => (a.host == 0) != (b.host == 0) ? (a.host == 0 ? -1 : 1) : b.GetInfo().quality.CompareTo(a.GetInfo().quality));
        List<TVBtnG> btns = new List<TVBtnG>();
        for (int i = 0; i < equiplist.Count; i++)
        {
            EquipItem item = new EquipItem();
            item.Index = i + 1;
            item.Init(list.AddChild(UIPackage.CreateObject("main", "EquipItem")).asCom);
            item.Refresh(equiplist[i]);
            // item is declared inside the loop, so each lambda holds its own item and reads its
            // equipsave only when clicked.
            item.onclick = () => Wear(item.equipsave);
            equipitemlist.Add(item);
            btns.Add(item.tvbtnG);
        }
        control.refreshButtonsTable(btns, btns.Count, 4);
    }

    void Wear(EquipSave equip)
    {
        // The attributes are read before anything changes, so ShowAttributeChange can compare
        // before and after.
        AttributeInfo old = GameManager.GetInstance().GetHeroAttribute(GameManager.savedata.GetHeroSave(heroid));
        GameManager.savedata.UnWearEquipHeroPos(heroid);
        // Overwriting host takes the weapon from whichever hero wore it.
        equip.host = heroid;
        GameManager.savedata.Save();
        Close();
        if (HeroPanel.GetInstance().transform != null)
        {
            HeroPanel.GetInstance().EquipChangedRefresh();
            HeroPanel.GetInstance().ShowAttributeChange(old, GameManager.GetInstance().GetHeroAttribute(GameManager.savedata.GetHeroSave(heroid)));
        }
    }

    public override void Dispose()
    {
        for (int i = 0; i < equipitemlist.Count; i++)
        {
            equipitemlist[i].Dispose();
        }
        equipitemlist.Clear();
        base.Dispose();
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/equip");
            GComponent c = UIPackage.CreateObject("equip", "ChangeEquipPanel").asCom;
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
