using System;
using System.Collections.Generic;

/// <summary>
/// The player's account: guide stages and steps, the team (hero ids by position 1..6), arena rank,
/// money, names and ids, and the action JSON of counters kept by key (pay, nopayday, drawLuck, ...).
/// </summary>
public class AccountSave
{
    public int[] guide = new int[10];
    public int[] guidestep = new int[10];
    public List<int> teamlist = new List<int> { 402, 0, 0, 0, 0, 0 };
    public int rank = 1;
    public int rankstar;
    public int highestRank = 1;
    public bool aibattling;
    public int coin = 5000;
    public int diamond;
    public int power = 60;
    public string nickname = string.Empty;
    public string AccountID = "0";
    public string cdk_uid = "0";
    public string saveaccount = "0";
    public int saveid;
    public DateTime autoSaveTime = DateTime.MinValue;
    public int saveUnlock;
    public string logindate = string.Empty;
    public int MaxHistoryFightPower;
    public int freemopupcount;
    public string action = "{\"pay\":0,\"nopayday\":0,\"drawLuck\":0,\"sendherotoday\":0,\"sendherocount\":0,\"sendherodate\":\"0\",\"canshow\":\"1\"}";
}
