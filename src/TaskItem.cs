using FairyGUI;

/// <summary>
/// One row of the daily task list: the task's text, progress, activity and first reward, and
/// whether it can be claimed (c1: 0 in progress, 1 claimable, 2 claimed).
/// </summary>
public class TaskItem : GPanelBase
{
    public int tvIndex;
    public TVBtnG tvbtn;
    public System.Action onchoose;
    public System.Action onclick;
    public DailyTaskSave tasksave;
    private RewardItem reward;

    public override void Init(GComponent c)
    {
        base.Init(c);
        tvbtn = UIManager.GetInstance().AddTvBtnG(c);
        tvbtn.tvonchoose = () => { if (onchoose != null) onchoose(); };
        c.onClick.Add(() => { if (onclick != null) onclick(); });
        reward = new RewardItem();
        reward.Init(c.GetChild("reward").asCom);
    }

    public void Refresh(DailyTaskSave save)
    {
        tasksave = save;
        DailyTaskInfo info = save.GetInfo();
        int progress = save.GetProgress();
        if (progress > info.GetCondition())
        {
            progress = info.GetCondition();
        }
        gcom.GetChild("des").text = info.des;
        gcom.GetChild("progress").text = progress + "/" + info.GetCondition();
        gcom.GetChild("activity").text = "活跃度+" + info.activity;
        reward.gcom.visible = info.rewardList.Count > 0;
        if (info.rewardList.Count > 0)
        {
            reward.Refresh(info.rewardList[0], 2);
        }
        SetControllerState("c1", save.state == 1 ? 2 : (progress >= info.GetCondition() ? 1 : 0));
    }
}
