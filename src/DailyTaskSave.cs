using System;

/// <summary>
/// One of today's tasks (id = task info id); state 0 open, 1 claimed.
/// </summary>
public class DailyTaskSave
{
    public int id;
    public int state;
    public DateTime begintime;

    public DailyTaskInfo GetInfo()
    {
        return GameManager.localdata.GetDailyTaskInfo(id);
    }

    /// <summary>Today's count of the task's kind of play.</summary>
    public int GetProgress()
    {
        return GameManager.savedata.dailytaskprogress.GetCount(GetInfo().type);
    }
}
