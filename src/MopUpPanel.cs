/*
 * Shows the result of a mop-up in one singleton panel that is built only when needed. Show builds
 * it from the leveldetail package the first time, or again after closeAct has disposed it, and
 * registers it with UIControlG. Refresh then fills in the title, the free-count line and the
 * reward list, and updates the account display.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// The result of a mop-up: how many clears, whether a free mop-up was used, and the rewards won.
/// </summary>
public class MopUpPanel : GPanelBase
{
    private static MopUpPanel _instance;
    public ControlUITVG control;

    public static MopUpPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MopUpPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        // The sure button closes the panel and is the only entry in the focus table, so it is also
        // the back button.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject sure = c.GetChild("SureBtn");
        sure.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(sure);
        control.refreshButtonsTable(new List<TVBtnG> { control.backBtn }, 1, 1);
    }

    public void Refresh(List<Reward> rewards, List<RewardProcess> rp, int time, bool isuserfree)
    {
        Show(true);
        gcom.GetChild("title").text = "扫荡" + time + "次";
        // The line stays blank unless a free mop-up was used, and the count is read from the
        // account when the panel is shown.
        gcom.GetChild("free").text = isuserfree ? "今日免费扫荡剩余：" + GameManager.savedata.account.freemopupcount : string.Empty;
        GList list = gcom.GetChild("rewardList").asList;
        // Old items go back to the pool first, so rewards from an earlier mop-up do not pile up in
        // the list.
        list.RemoveChildrenToPool();
        for (int i = 0; i < rewards.Count; i++)
        {
            RewardItem item = new RewardItem();
            item.Init(list.AddItemFromPool().asCom);
            // Mode 2 shows each reward with its name and amount.
            item.Refresh(rewards[i], 2);
        }
        UIManager.GetInstance().RefreshAccount();
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/leveldetail");
            GComponent c = UIPackage.CreateObject("leveldetail", "MopUpPanel").asCom;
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
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
    }
}
