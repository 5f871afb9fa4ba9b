/*
 * Runs the tavern panel where hero pieces and heroes are bought with coins or diamonds. Init wires
 * three purchase buttons and the account display into a ControlUITVG table; refreshBtn marks a
 * button's pool as complete once every usable hero of its quality has five stars and moves the
 * selection. Coin draws give four blue or mixed pieces, diamond draws give one whole hero plus
 * pieces; both count toward the daily tavern task and hand the list to ShowPubPanel. Showing hides
 * the main menu and blocks key control until the open callback restores it.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 酒馆界面
/// </summary>
public class PubPanel : GPanelBase
{
    public GObject coinBtn;
    public GObject diamondBtn;
    public GObject diamondBigBtn;
    List<TVBtnG> btns;
    static PubPanel _instance;

    public ControlUITVG control;
    int coinPrice = 5000;
    int diamondPrice = 100;
    int diamondBigPrice = 200;
    /// <summary>
    /// Out of 10: a roll of 1 to orangeRate picks orange, so 2 gives 20 percent.
    /// </summary>
    int orangeRate = 2;

    public PubPanel()
    {

    }
    new public static PubPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PubPanel();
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
        // Prices are shown as the button texts; the same fields are charged on purchase.
        coinBtn.text = coinPrice.ToString();
        diamondBtn.text = diamondPrice.ToString();
        diamondBigBtn.text = diamondBigPrice.ToString();

        coinBtn.onClick.Add(coinBuyAction);
        diamondBtn.onClick.Add(DiamondBuyBtn);
        diamondBigBtn.onClick.Add(diamondBigBuy);

        AccountUI account = new AccountUI();
        account.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);

        btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(coinBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(diamondBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(diamondBigBtn));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 0, 0);
    }

    /// <summary>
    /// 刷新按钮状态
    /// </summary>
    public void refreshBtn()
    {
        //蓝将激活了五星
        bool blueget = true;
        //紫将激活了五星
        bool purpleget = true;
        //橙将激活了五星
        bool orangeget = true;
        // Each flag starts true and drops once a usable hero of that quality has no save or fewer
        // than five stars; a quality with no usable heroes stays true.
        for (int i = 0; i < GameManager.localdata.herolist.Count; i++)
        {
            if (blueget && GameManager.localdata.herolist[i].canuse && GameManager.localdata.herolist[i].quality == Quality.Blue)
            {
                HeroSave hs = GameManager.savedata.GetHeroSave(GameManager.localdata.herolist[i].id);
                if (hs == null || hs.star < 5)
                {
                    blueget = false;
                }
            }
            else if (purpleget && GameManager.localdata.herolist[i].canuse && GameManager.localdata.herolist[i].quality == Quality.Purple)
            {
                HeroSave hs = GameManager.savedata.GetHeroSave(GameManager.localdata.herolist[i].id);
                if (hs == null || hs.star < 5)
                {
                    purpleget = false;
                }
            }
            else if (orangeget && GameManager.localdata.herolist[i].canuse && GameManager.localdata.herolist[i].quality == Quality.Orange)
            {
                HeroSave hs = GameManager.savedata.GetHeroSave(GameManager.localdata.herolist[i].id);
                if (hs == null || hs.star < 5)
                {
                    orangeget = false;
                }
            }
        }

        //提示蓝色酒馆已集齐
        if (blueget)
        {
            // c2 index 1 marks the coin button; if the selection sits at index 1 it moves to 2.
            gcom.GetChild("coinBtn").asCom.GetController("c2").selectedIndex = 1;
            
            if(control.nowBtn.btnIndex == 1){
                control.ChangeChooseBtn(2);
            }
        }

        //提示大钻石酒馆已集齐
        if (purpleget && orangeget)
        {
            gcom.GetChild("diamondBtn").asCom.GetController("c2").selectedIndex = 1;
            gcom.GetChild("diamondBigBtn").asCom.GetController("c2").selectedIndex = 1;
            control.ChangeChooseBtn(1);
        }
        else if (orangeget)
        {
            gcom.GetChild("diamondBigBtn").asCom.GetController("c2").selectedIndex = 1;
            if (control.nowBtn.btnIndex == 3)
            {
                control.ChangeChooseBtn(2);
            }
        }
    }

    public void coinBuyAction()
    {
        // A null from PubHeroByQuality stops the purchase with a notice before any money is
        // checked.
        if (GameManager.savedata.PubHeroByQuality(Quality.Blue, SoldierType.All) == null)
        {
            NoticePanel.GetInstance().Refresh("已集齐所有蓝将", false, null);
            return;
        }
        if (GameManager.GetInstance().IsMoneyEnough(1, coinPrice, true))
        {
            // Tavern count and daily task progress are saved before the draw is built.
            GameManager.savedata.dailytaskprogress.pubtimes++;
            GameManager.savedata.SaveDailyTaskProgress();
            //提取可以酒馆得到的英雄，下面开始随机
            List<Reward> rewardlist = new List<Reward>();
            //紫色和蓝色碎片
            List<HeroInfo> bluelist = new List<HeroInfo>(GameManager.GetInstance().GetHeroByQuality(Quality.Blue));
            List<HeroInfo> purplelist = new List<HeroInfo>(GameManager.GetInstance().GetHeroByQuality(Quality.Purple));
            bool nopurple = purplelist.Count == 0;
            bool noblue = bluelist.Count == 0;
            // Range(0, 2) yields 0 or 1, so without purple heroes all four pieces are blue
            // (4+4+2+2); otherwise there is an even chance of that or blue 4+2+2 plus a purple 2.
            if (nopurple || UnityEngine.Random.Range(0, 2) == 0)
            {
                rewardlist.Add(new Reward(RewardType.HeroPiece, bluelist[UnityEngine.Random.Range(0, bluelist.Count)].id, 4));//蓝将数值为4点
                rewardlist.Add(new Reward(RewardType.HeroPiece, bluelist[UnityEngine.Random.Range(0, bluelist.Count)].id, 4));//蓝将数值为4点
                rewardlist.Add(new Reward(RewardType.HeroPiece, bluelist[UnityEngine.Random.Range(0, bluelist.Count)].id, 2));//蓝将数值为2点
                rewardlist.Add(new Reward(RewardType.HeroPiece, bluelist[UnityEngine.Random.Range(0, bluelist.Count)].id, 2));//蓝将数值为2点
            }
            else
            {
                rewardlist.Add(new Reward(RewardType.HeroPiece, bluelist[UnityEngine.Random.Range(0, bluelist.Count)].id, 4));//蓝将数值为4点
                rewardlist.Add(new Reward(RewardType.HeroPiece, bluelist[UnityEngine.Random.Range(0, bluelist.Count)].id, 2));//蓝将数值为2点
                rewardlist.Add(new Reward(RewardType.HeroPiece, bluelist[UnityEngine.Random.Range(0, bluelist.Count)].id, 2));//蓝将数值为2点
                rewardlist.Add(new Reward(RewardType.HeroPiece, purplelist[UnityEngine.Random.Range(0, purplelist.Count)].id, 2));//紫将数值为2点
            }
            //重新打乱
            for (int i = 0; i < rewardlist.Count; i++)
            {
                Reward r = rewardlist[i];
                int j = UnityEngine.Random.Range(0, rewardlist.Count);
                rewardlist[i] = rewardlist[j];
                rewardlist[j] = r;
            }

            //显示界面
            ShowPubPanel.GetInstance().Refresh(rewardlist, ShowRewardType.Pub);

            RefreshRedPoint();
            refreshBtn();
        }
    }

    /// <summary>
    /// 钻石购买按钮开始
    /// </summary>
    void DiamondBuyBtn()
    {//钻石酒馆
        diamondBuy(false);
    }

    /// <summary>
    /// 大钻石酒馆点击事件
    /// </summary>
    void diamondBigBuy()
    {
        if (GameManager.savedata.PubHeroByQuality(Quality.Orange, SoldierType.All) == null)
        {
            NoticePanel.GetInstance().Refresh("已集齐所有橙将", false, null);
            return;
        }
        // The big draw forces orange and gives 7 pieces beside the hero.
        diamondBuyAction(true, 7, diamondBigPrice);
    }
    /// <summary>
    /// 钻石酒馆处理
    /// </summary>
    public void diamondBuy(bool freeGuide = false)
    {
        // Refused only when neither purple nor orange heroes remain.
        if (GameManager.savedata.PubHeroByQuality(Quality.Purple, SoldierType.All) == null && GameManager.savedata.PubHeroByQuality(Quality.Orange, SoldierType.All) == null)
        {
            NoticePanel.GetInstance().Refresh("已集齐所有橙将和紫将", false, null);
            return;
        }

        // Regular draw: 3 pieces beside the hero at the diamond price, or free for the guide.
        diamondBuyAction(false, 3, diamondPrice, freeGuide);
        diamondBtn.text = diamondPrice.ToString();
    }
    void diamondBuyAction(bool mustS, int pieceNum, int price, bool freeGuide = false)
    {

        // freeGuide skips the money check entirely.
        if (freeGuide || GameManager.GetInstance().IsMoneyEnough(2, price, true))
        {
            GameManager.savedata.dailytaskprogress.pubtimes++;
            GameManager.savedata.SaveDailyTaskProgress();
            List<Reward> rewardlist = new List<Reward>();
            //橙色和紫色碎片
            List<HeroInfo> orangelist = new List<HeroInfo>(GameManager.GetInstance().GetHeroByQuality(Quality.Orange));
            List<HeroInfo> purplelist = new List<HeroInfo>(GameManager.GetInstance().GetHeroByQuality(Quality.Purple));
            bool nopurple = purplelist.Count == 0;
            bool noorange = orangelist.Count == 0;
            Reward hinfo = null;
            if (freeGuide)
            {
                // The guide draw always grants hero 108.
                hinfo = new Reward(RewardType.Hero, 108, 1);//孙坚
            }
            else
            {
                int r = UnityEngine.Random.Range(1, 11);//1-10
                // Orange is chosen when forced, on a roll of 1 or 2 out of 10, or when no purple
                // heroes exist.
                if (mustS || r <= orangeRate || nopurple)
                {
                    hinfo = GameManager.savedata.PubHeroByQuality(Quality.Orange, SoldierType.All);
                }
                else
                {//十之八的概率出紫将 都是固定的
                    hinfo = GameManager.savedata.PubHeroByQuality(Quality.Purple, SoldierType.All);
                }
            }
            // One of the two qualities may be all collected: the other one is drawn.
            hinfo = hinfo ?? GameManager.savedata.PubHeroByQuality(Quality.Orange, SoldierType.All) ?? GameManager.savedata.PubHeroByQuality(Quality.Purple, SoldierType.All);
            #region 把随机出来的除外 各取碎片保底
            int herocode = hinfo.id;
            // Walks indices downward so a removal does not shift entries not yet checked; dropping
            // the drawn hero keeps its pieces out of the filler rewards.
            for (int i = GameManager.localdata.herolist.Count - 1; i >= 0; i--)
            {
                if (i < orangelist.Count && orangelist[i].id == hinfo.id)
                {
                    orangelist.RemoveAt(i);
                }
                if (i < purplelist.Count && purplelist[i].id == hinfo.id)
                {
                    purplelist.RemoveAt(i);
                }
            }
            // Recomputed after removal so the branch below never indexes an empty purple list.
            noorange = orangelist.Count == 0;
            nopurple = purplelist.Count == 0;
            #endregion
            // The hero lands at a random slot among pieceNum + 1; e.g. pieceNum 3 gives four
            // slots, num 2 puts the hero third and three pieces around it.
            int num = UnityEngine.Random.Range(0, pieceNum + 1);
            for (int i = 0; i < pieceNum + 1; i++)
            {
                if (hinfo != null && i == num)
                {
                    rewardlist.Add(hinfo);
                    // Cleared so the hero is added at most once.
                    hinfo = null;
                }
                else
                {
                    int j = UnityEngine.Random.Range(1, 11);//1-10
                    Reward ri = null;
                    // Pieces are worth 5 each; orange is tried first, then purple, and if both
                    // pools are empty the drawn hero's own id is used.
                    if (j <= orangeRate || nopurple)
                    {
                        if (!orangelist.Count.Equals(0))
                        {
                            int r = UnityEngine.Random.Range(1, orangelist.Count + 1);
                            ri = new Reward(RewardType.HeroPiece, orangelist[r - 1].id, 5);
                        }
                        else if (!purplelist.Count.Equals(0))
                        {
                            int r = UnityEngine.Random.Range(1, purplelist.Count + 1);
                            ri = new Reward(RewardType.HeroPiece, purplelist[r - 1].id, 5);
                        }
                        else
                        {
                            ri = new Reward(RewardType.HeroPiece, herocode, 5);
                        }
                    }
                    else
                    {
                        int r = UnityEngine.Random.Range(1, purplelist.Count + 1);
                        ri = new Reward(RewardType.HeroPiece, purplelist[r - 1].id, 5);
                    }
                    if (ri != null)
                    {
                        rewardlist.Add(ri);
                    }
                }

            }
            //显示界面
            ShowPubPanel.GetInstance().Refresh(rewardlist, ShowRewardType.Pub);
            refreshBtn();
        }
    }

    public override void Dispose()
    {
        // Refreshes the shared account display before the base teardown.
        UIManager.GetInstance().RefreshAccount();
        base.Dispose();
    }

    void CheckGuide()
    {
        // Runs as openAct: key control, turned off in Show, is restored and the panel registered;
        // the guide is rechecked while Guide02 has not reported guideOver.
        UIControlG.CanResponseKeyControlUITV = true;
        UIControlG.GetInstance().addUI(transform.gameObject);
        if (!Guide02.GetInstance().guideOver)
        {
            GameManager.GetInstance().CheckGuide();
        }
    }

    public override void Show(bool b)
    {

        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/pub");
            GComponent c = UIPackage.CreateObject("pub", "PubPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            RefreshRedPoint();
            openAct = CheckGuide;
        }

        base.Show(b);
        if (b)
        {
            MainMenu.GetInstance().gcom.visible = false;
            // Blocks key input until CheckGuide, the open callback, turns it back on.
            UIControlG.CanResponseKeyControlUITV = false;
            refreshBtn();
            // Re-evaluates the red point whenever the controller reports a back step.
            control.onPanelBack = () =>
            {
                RefreshRedPoint();
            };
            UIManager.GetInstance().RefreshAccount();
            AudioManager.GetInstance().PlaySound("z_jz_jiuguan");
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // Hiding unloads the pub package and disposes the panel, which also refreshes the
            // account display.
            UIPackage.RemovePackage("ui/pub");
            Dispose();
        }
    }

    public bool RefreshRedPoint()
    {
        return false;
    }
}
