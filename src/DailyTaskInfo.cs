using System.Collections.Generic;

/// <summary>
/// A daily task of band lv (1-3): reach condition of its type to earn activity and rewards.
/// </summary>
public class DailyTaskInfo {
    public int id;
    public int lv;
    public DailyTaskType type;
    public string des;
    public int condition;
    public int activity;
    public List<Reward> rewardList = new List<Reward>();

    public int GetCondition() {
        return condition;
    }
}
