/*
 * Builds the reward result screen. Refresh turns the given rewards into reward processes through
 * GameManager.ToGetReward, then lays out one preview per process in itemList and redraws the
 * account bar. Show builds the component from the showreward package on first use or after a
 * dispose, and picks it by compName, so a subclass that sets another compName gets another layout
 * with the same logic. Closing disposes the component, so the next Show(true) rebuilds it and runs
 * Init again.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Shows what a pub or treasure draw gave; the rewards are granted when shown.
/// </summary>
public class ShowPubPanel : GPanelBase
{
    static ShowPubPanel _instance;
    /// <summary>
    /// Read by Show when it builds the component; a subclass constructor replaces it to pick its
    /// own layout.
    /// </summary>
    protected string compName = "ShowPubPanel";
    public ControlUITVG control;
    public List<RewardProcess> processlist;

    public static ShowPubPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ShowPubPanel();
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
        control.refreshButtonsTable(new List<TVBtnG> { control.backBtn }, 1, 1);
        // The pub and treasure guides go on over their free draw's result.
        openAct = delegate { if (!Guide02.GetInstance().guideOver || !GuideTreasure.GetInstance().guideOver) GameManager.GetInstance().CheckGuide(); };
    }

    public void Refresh(List<Reward> rewards, ShowRewardType type = ShowRewardType.Normal)
    {
        // Show must come first, because gcom may be null until Show has built the component.
        Show(true);
        processlist = GameManager.GetInstance().ToGetReward(rewards, true);
        GList list = gcom.GetChild("itemList").asList;
        list.RemoveChildren();
        for (int i = 0; i < processlist.Count; i++)
        {
            Reward r = processlist[i].rewarddata;
            GComponent obj = list.AddChild(UIPackage.CreateObject("Lib", "RewardPreview")).asCom;
            obj.GetController("quality").selectedIndex = (int)r.GetQuality();
            obj.icon = "ui://Lib/" + RewardItem.GetIcon(r);
            // In the pub a hero already owned turns into pieces, which the title says.
            if (type == ShowRewardType.Pub && r.type == RewardType.Hero && processlist[i].herosave == null)
            {
                // The pieces text uses the process's UpCount, not the reward's count.
                obj.text = r.GetName() + "碎片x" + processlist[i].UpCount;
            }
            else
            {
                obj.text = r.GetName() + "x" + r.count;
            }
        }
        // ToGetReward has already granted the rewards, so the currency display is redrawn here.
        UIManager.GetInstance().RefreshAccount();
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/showreward");
            GComponent c = UIPackage.CreateObject("showreward", compName).asCom;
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
