using System;
using FairyGUI;

/// <summary>
/// One daily task: its text, progress against the condition, activity points and rewards. c1 is
/// its state: 0 under way (go), 1 done and ready to claim, 2 claimed.
/// </summary>
public class TaskItem : GPanelBase {

    public int tvIndex;
    public DailyTaskSave tasksave;
    public TVBtnG tvbtn;
    public Action onchoose;
    public Action onclick;

    public override void Init(GComponent c) {
        base.Init(c);
        tvbtn = UIManager.GetInstance().AddTvBtnG(c);
        tvbtn.tvonchoose = delegate { if (onchoose != null) onchoose(); };
        c.onClick.Set(delegate { if (onclick != null) onclick(); });
    }

    public void Refresh(DailyTaskSave save) {
        tasksave = save;
        DailyTaskInfo info = save.GetInfo();
        int progress = Math.Min(save.GetProgress(), info.GetCondition());
        gcom.GetChild("title").text = info.des;
        gcom.GetChild("progress").text = progress + "/" + info.GetCondition();
        gcom.GetChild("activity").text = "+" + info.activity;
        SetControllerState("c1", GetState(save));
        GList list = gcom.GetChild("rewardlist").asList;
        list.numItems = info.rewardList.Count;
        for (int i = 0; i < info.rewardList.Count; i++) {
            RewardItem item = new RewardItem();
            item.Init(list.GetChildAt(i).asCom);
            item.Refresh(info.rewardList[i], 1);
        }
    }

    /// <summary>0 under way, 1 ready to claim, 2 claimed.</summary>
    public static int GetState(DailyTaskSave save) {
        if (save.state == 1) return 2;
        return save.GetProgress() >= save.GetInfo().GetCondition() ? 1 : 0;
    }
}
