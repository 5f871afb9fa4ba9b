/*
 * Sells fixed goods at prices cut by the discount of the player's current rank. goods and prices
 * line up by index. The click closure passes that index to Buy, which uses it to read the price
 * and the goods entry. Init builds the items once per panel build, and every Show(true) calls
 * Refresh. Prices and the rank name therefore follow rank changes made while the panel exists.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// The rank shop: goods for diamonds at the discount of the player's arena rank (in tenths,
/// 85 = 85%). The first goods are the stamina buns (baozi).
/// </summary>
public class RankShopPanel : GPanelBase
{
    private static RankShopPanel _instance;
    public ControlUITVG control;
    private List<TVBtnG> btns = new List<TVBtnG>();
    /// <summary>
    /// Entry 0 must stay the Power goods, because ChooseBaoZi focuses btns[0].
    /// </summary>
    public List<Reward> goods = new List<Reward> {
        new Reward(RewardType.Power, 0, 60), new Reward(RewardType.Coin, 0, 10000) };
    public int[] prices = { 50, 100 };

    public static RankShopPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new RankShopPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        // The singleton outlives each disposed panel, so the old buttons are dropped first.
        // Without this, btns would keep growing and btns[0] would point at a disposed item.
        btns.Clear();
        GList list = c.GetChild("goodslist").asList;
        for (int i = 0; i < goods.Count; i++)
        {
            int index = i;
            GComponent item = list.AddItemFromPool().asCom;
            item.name = "goods" + (i + 1);
            item.text = goods[i].GetName() + "x" + goods[i].count;
            item.onClick.Add(() => Buy(index));
            btns.Add(UIManager.GetInstance().AddTvBtnG(item));
        }
        control.refreshButtonsTable(btns, btns.Count, btns.Count);
    }

    public int GetPrice(int index)
    {
        // The arithmetic is integer and truncates. With discount 85, a price of 50 gives 50*85/100
        // = 4250/100 = 42, and a price of 100 gives 85.
        return prices[index] * GameManager.localdata.GetRankInfo(GameManager.savedata.account.rank).discount / 100;
    }

    private void Refresh()
    {
        GList list = gcom.GetChild("goodslist").asList;
        for (int i = 0; i < goods.Count; i++)
            list.GetChildAt(i).asCom.GetChild("price").text = GetPrice(i) + string.Empty;
        gcom.GetChild("rank").text = GameManager.localdata.GetRankInfo(GameManager.savedata.account.rank).name;
    }

    private void Buy(int index)
    {
        // When IsMoneyEnough returns false, nothing is recorded or granted.
        if (!GameManager.GetInstance().IsMoneyEnough(2, GetPrice(index), true))
            return;
        GameManager.savedata.dailytaskprogress.rankshopbuytimes++;
        GameManager.savedata.SaveDailyTaskProgress();
        // A new Reward is granted, so the stored goods entry itself is never the object handed
        // over.
        GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(goods[index].type, goods[index].id, goods[index].count) }, true);
        UIManager.GetInstance().RefreshAccount();
        UIManager.GetInstance().Notice("购买成功！");
    }

    /// <summary>Puts the focus on the stamina buns.</summary>
    public void ChooseBaoZi()
    {
        // This uses control, so the panel must have been shown once, which runs Init, before this
        // is called.
        control.ChangeChooseBtn(btns[0]);
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/arena");
            GComponent c = UIPackage.CreateObject("arena", "RankShopPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.MakeFullScreen();
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            };
        }
        base.Show(b);
        if (b)
        {
            Refresh();
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
    }
}
