/*
 * Builds the weapon treasury panel on its first Show and turns its three buttons into draws. Each
 * click checks that unowned weapons of the needed quality remain, passes the price through
 * GameManager's money check, picks rewards from the unowned lists and hands them to Over. Over
 * counts the daily task, shows the rewards and redraws the buttons. Show(true) hides the main menu
 * and pushes the panel's ControlUITVG on UIControlG's stack; Show(false) pops it and disposes the
 * panel, so the next Show rebuilds it through Init.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// 神兵宝库: weapon draws for coin (blue pieces), diamonds (a purple or orange weapon with pieces)
/// and many diamonds (an orange weapon with more pieces).
/// </summary>
public class TreasurePanel : GPanelBase
{
    static TreasurePanel _instance;
    public GObject coinBtn;
    public GObject diamondBtn;
    public GObject diamondBigBtn;
    public ControlUITVG control;
    /// <summary>
    /// IsMoneyEnough is asked with money kind 1 for the coin price and 2 for both diamond prices.
    /// </summary>
    int coinPrice = 5000;
    int diamondPrice = 100;
    int diamondBigPrice = 200;
    /// <summary>
    /// Chance out of 10 that a plain diamond draw gives orange: Random.Range(1, 11) yields 1 to 10,
    /// so a value of 2 means 2 in 10.
    /// </summary>
    int orangeRate = 2;

    public static TreasurePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TreasurePanel();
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
        coinBtn = c.GetChild("coinBtn");
        diamondBtn = c.GetChild("diamondBtn");
        diamondBigBtn = c.GetChild("diamondBigBtn");
        coinBtn.onClick.Add(coinBuy);
        diamondBtn.onClick.Add(() => diamondBuy(false));
        diamondBigBtn.onClick.Add(diamondBigBuy);
        AccountUI account = new AccountUI();
        account.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(coinBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(diamondBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(diamondBigBtn));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 0, 0);
        // openAct only starts the guide check until GuideTreasure reports guideOver.
        openAct = delegate { if (!GuideTreasure.GetInstance().guideOver) GameManager.GetInstance().CheckGuide(); };
    }

    /// <summary>Prices on the buttons; c2 page 1 marks a draw whose weapons are all owned.</summary>
    public void refreshBtn()
    {
        coinBtn.text = coinPrice.ToString();
        diamondBtn.text = diamondPrice.ToString();
        diamondBigBtn.text = diamondBigPrice.ToString();
        // The diamond button gets page 1 only when orange and purple are both all owned, which
        // matches diamondBuy's refusal; the big button depends on orange alone, which matches
        // diamondBigBuy.
        bool orange = GameManager.savedata.HasAllEquipByQuality(Quality.Orange);
        coinBtn.asCom.GetController("c2").selectedIndex = GameManager.savedata.HasAllEquipByQuality(Quality.Blue) ? 1 : 0;
        diamondBtn.asCom.GetController("c2").selectedIndex = orange && GameManager.savedata.HasAllEquipByQuality(Quality.Purple) ? 1 : 0;
        diamondBigBtn.asCom.GetController("c2").selectedIndex = orange ? 1 : 0;
    }

    List<EquipInfo> GetUnowned(Quality quality)
    {
        // Takes the catalogue weapons of that quality that have no save entry. An empty list means
        // that quality is complete.
        return GameManager.localdata.equiplist.FindAll(e => e.quality == quality && GameManager.savedata.GetEquipSave(e.id) == null);
    }

    EquipInfo RandomOf(List<EquipInfo> list)
    {
        // The integer Random.Range excludes its maximum, so the index is 0 to Count-1. An empty
        // list would throw, and every caller rules that out before calling.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    void coinBuy()
    {
        List<EquipInfo> blue = GetUnowned(Quality.Blue);
        if (blue.Count == 0)
        {
            NoticePanel.GetInstance().Refresh("已集齐所有蓝色神兵", false, null);
            return;
        }
        if (GameManager.GetInstance().IsMoneyEnough(1, coinPrice, true))
        {
            List<Reward> rewards = new List<Reward>();
            // Four piece rewards, each for a random unowned blue weapon, so repeats can occur. The
            // first two give 4 pieces and the last two give 2, for 12 in all.
            for (int i = 0; i < 4; i++)
            {
                rewards.Add(new Reward(RewardType.EquipPiece, RandomOf(blue).id, i < 2 ? 4 : 2));
            }
            Over(rewards);
        }
    }

    void diamondBigBuy()
    {
        if (GetUnowned(Quality.Orange).Count == 0)
        {
            NoticePanel.GetInstance().Refresh("已集齐所有橙色神兵", false, null);
            return;
        }
        // mustOrange with 7 pieces, which makes 8 rewards.
        diamondBuyAction(true, 7, diamondBigPrice, false);
    }

    /// <summary>The diamond draw; freeGuide is the treasure guide's free draw, which gives weapon 8.</summary>
    public void diamondBuy(bool freeGuide)
    {
        if (!freeGuide && GetUnowned(Quality.Orange).Count == 0 && GetUnowned(Quality.Purple).Count == 0)
        {
            NoticePanel.GetInstance().Refresh("已集齐所有橙色和紫色神兵", false, null);
            return;
        }
        // 3 pieces make 4 rewards. freeGuide skips the collected check above, so the guide's draw
        // goes ahead even when everything is owned.
        diamondBuyAction(false, 3, diamondPrice, freeGuide);
    }

    void diamondBuyAction(bool mustOrange, int pieceNum, int price, bool freeGuide)
    {
        // The guide's free draw skips the money check.
        if (!freeGuide && !GameManager.GetInstance().IsMoneyEnough(2, price, true))
        {
            return;
        }
        List<EquipInfo> orange = GetUnowned(Quality.Orange);
        List<EquipInfo> purple = GetUnowned(Quality.Purple);
        Reward weapon;
        if (freeGuide)
        {
            weapon = new Reward(RewardType.Equip, 8, 1);
        }
        else if (orange.Count > 0 && (mustOrange || purple.Count == 0 || UnityEngine.Random.Range(1, 11) <= orangeRate))
        {
            weapon = new Reward(RewardType.Equip, RandomOf(orange).id, 1);
        }
        else
        {
            weapon = new Reward(RewardType.Equip, RandomOf(purple).id, 1);
        }
        // Pieces can come from any weapon whose quality compares at or above Purple, owned or not,
        // except the weapon just drawn.
        List<EquipInfo> pool = GameManager.localdata.equiplist.FindAll(e => e.quality >= Quality.Purple && e.id != weapon.id);
        List<Reward> rewards = new List<Reward>();
        // pos in 0..pieceNum is the weapon's slot among pieceNum+1 rewards. For example, pieceNum
        // 3 and pos 2 give piece, piece, weapon, piece, and each piece is 5. With an empty pool
        // every slot is the weapon.
        int pos = UnityEngine.Random.Range(0, pieceNum + 1);
        for (int i = 0; i <= pieceNum; i++)
        {
            rewards.Add(i == pos || pool.Count == 0 ? weapon : new Reward(RewardType.EquipPiece, RandomOf(pool).id, 5));
        }
        Over(rewards);
    }

    void Over(List<Reward> rewards)
    {
        GameManager.savedata.dailytaskprogress.treasuretimes++;
        GameManager.savedata.SaveDailyTaskProgress();
        ShowPubPanel.GetInstance().Refresh(rewards, ShowRewardType.Pub);
        // The buttons are redrawn after the rewards are handed on, since ownership may have
        // changed.
        refreshBtn();
    }

    public override void Show(bool b)
    {
        // After Dispose in Show(false) the component is gone, so the panel is rebuilt from the
        // ui/treasure package.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/treasure");
            GComponent c = UIPackage.CreateObject("treasure", "TreasurePanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            MainMenu.GetInstance().gcom.visible = false;
            refreshBtn();
            // The control is pushed after refreshBtn, so the focused button is chosen on the
            // current pages.
            UIControlG.GetInstance().addUI(transform.gameObject);
            UIManager.GetInstance().RefreshAccount();
        }
        else
        {
            // The control is popped before Dispose, so the focus returns to the panel below.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
