/*
 * Runs the singleton fight-history panel and the logic that simulates AI raids on the player's
 * country. Show builds the UI from the country package on first use, and Open refreshes the list
 * newest first and reselects the row that started a revenge battle. RefreshAiFight decides from
 * elapsed times, pay, rank and no-pay days whether a raid happens. BeRobSlightly or BeRobNormally
 * then picks AI opponents by fight power, StartRob creates the records through the save data, and
 * FinishRob stamps the raid time and redraws the country panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using LitJson;

public class CountryHistoryPanel : GPanelBase {

    /// <summary>
    /// Created lazily by GetInstance and shared by FightRecordItem, which reads listui, btns and
    /// backID through it.
    /// </summary>
    private static CountryHistoryPanel _instance;
    public FairyGUI.GList listui;    
    public List<FightRecordItem> recorditems = new List<FightRecordItem>();
    private ControlUITVG control;
    public List<TVBtnG> btns;
    /// <summary>
    /// Holds the tvIndex of the row whose revenge battle was started, or -1 when there is none.
    /// Open reselects that row once and then resets it to -1.
    /// </summary>
    public int backID = -1;


    public static CountryHistoryPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryHistoryPanel();
        }
        return _instance;
    }

    public CountryHistoryPanel()
    {
        
    }

    // Use this for initialization
    public override void Init(FairyGUI.GComponent c)
    {
        base.Init(c);
        // Adds the TV navigation controller to the panel's game object; the close button becomes
        // its back target and also closes the panel on click.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        FairyGUI.GObject back = c.GetChild("CloseBtn");
        back.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(back);
        listui = c.GetChild("scaler").asCom.GetChild("list").asList;
    }

    /// <summary>
    /// Show must run before RefreshUi, because on first open Show creates gcom and Init sets listui
    /// and control.
    /// </summary>
    public void Open(bool getold=false)
    {
        Show(true);
        RefreshUi();
        if (backID!=-1)
        {
            // backID is reset inside the match, and tvIndex values start at 1, so no later row can
            // match -1 again.
            for (int i = 0; i < recorditems.Count; i++)
            {
                if(recorditems[i].tvIndex==backID)
                {
                    control.ChangeChooseBtn(backID);
                    backID = -1;
                }
            }
        }
    }

    void RefreshUi()
    {
        this.recorditems.Clear();
        // Sorts the stored list in place with later fightTime first: a positive a minus b means a
        // is newer and returns -1. The row loop below reads records by index from this sorted
        // order.
        GameManager.savedata.countryfightrecordsaves.Sort(delegate (CountryFightRecordSave a, CountryFightRecordSave b)
        {
            TimeSpan t = a.fightTime - b.fightTime;
            if (t.TotalSeconds > 0)
            {
                return -1;
            }
            else if (t.TotalSeconds < 0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        });

        // Setting numItems creates that many list rows. Each row gets a new FightRecordItem with
        // tvIndex equal to its row index plus one, which chooseItem turns back into a row index.
        listui.numItems = GameManager.savedata.countryfightrecordsaves.Count;
        this.btns = new List<TVBtnG>();
        for (int i = 0; i < listui.numItems; i++)
        {
            FightRecordItem ins = new FightRecordItem();
            ins.tvIndex = i + 1;
            ins.Init(listui.GetChildAt(i).asCom);
            // ins is declared inside the loop, so each lambda captures its own item and not the
            // last one created.
            ins.onchoose = () => { chooseItem(ins, true); };
            ins.onclick = () => { OnClickItem(ins); };
            recorditems.Add(ins);
            ins.Refresh(GameManager.savedata.countryfightrecordsaves[i]);
            btns.Add(ins.tvbtn);
        }

        // Fewer than five rows select state 1 of c1, and an empty list shows the note child.
        if (this.btns.Count < 5)
        {
            this.SetControllerState("c1", 1);
        }
        else
        {
            this.SetControllerState("c1", 0);
        }
        if (this.btns.Count == 0)
        {
            this.gcom.GetChild("scaler").asCom.GetChild("note").visible = true;
        }
        else
        {
            this.gcom.GetChild("scaler").asCom.GetChild("note").visible = false;
        }
        control.refreshButtonsTable(btns, this.btns.Count, 1, 0, 0, 0);
    }

    /// <summary>
    /// Only recordType 1 acts: it needs GetTeamCount to be nonzero, stores the row in backID for
    /// Open, hides this panel and the country panel, sets the return route and starts the battle
    /// against the record's AI. Types 0 and 2 do nothing.
    /// </summary>
    void OnClickItem(FightRecordItem icon)
    {
        if(icon.save.recordType==0)
        {
            
        }
        else if (icon.save.recordType == 1)
        {
            if(GameManager.savedata.GetTeamCount()==0)
            {
                NoticePanel.GetInstance().Refresh("至少上阵1个武将才能\n反击！",false);
                return;
            }
            backID = icon.tvIndex;
            
            UnityEngine.Debug.Log("复仇~~~" + icon.save.GetAiInfo().name+icon.save.id);
            this.Show(false);
            CountryPanel.GetInstance().Show(false);
            MainMenu.GetInstance().backtype = BackMainType.AiCountryBackWin;
            BattleManager.GetInstance().StartBattle(icon.save.GetAiInfo(),icon.save.id,true);
            
        }
        else if (icon.save.recordType == 2)
        {
            
        }
    }
    public void chooseItem(FightRecordItem icon,bool anim)
    {
        chooseItem(icon.tvIndex, anim);
    }
    /// <summary>
    /// pos is a 1-based tvIndex, so the third item scrolls row 2 into view.
    /// </summary>
    public void chooseItem(int pos,bool anim)
    {
        listui.ScrollToView(pos-1, anim, true);
    }

    /// <summary>
    /// insafe turns true, and no raid happens, when dataInitTime is unset, when under 48 hours have
    /// passed since it, when fewer hours than the pay cooldown have passed since lastAiFightTime,
    /// or when highestRank is 16 or more. Otherwise a raid runs only when nopayday is at least 1.
    /// The method returns at once without a country save.
    /// </summary>
    public void RefreshAiFight()
    {
        if(GameManager.savedata.countrysave==null)
        {
            return;
        }
        // cashlimit stays 0 when the pay action does not parse, which ranks the player with those
        // who never paid.
        int cashlimit = 0;
		int.TryParse(GameManager.savedata.GetAction("pay"), out cashlimit);

        bool insafe = false;

		bool fiveDayOver = false;
		bool tenDayOver = false;
        if(GameManager.savedata.countrysave.dataInitTime==DateTime.MinValue)
        {
            insafe = true;
            Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~dataInitTime   初始化时间为最小值");
        }
        else
        {
            TimeSpan t2 = DateTime.Now - GameManager.savedata.countrysave.dataInitTime;
			// Hours are compared as absolute values, so a clock set backwards counts like elapsed
			// time. fiveDayOver means over 120 hours and tenDayOver over 240.
			fiveDayOver = (Math.Abs(t2.TotalHours) > 24 * 5);
			tenDayOver = (Math.Abs(t2.TotalHours) > 24 * 10);


            if (Math.Abs(t2.TotalHours) <24*2)
            {
                insafe = true;
                Debug.Log("主公府初始化的后两天");
                Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~dataInitTime   主公府初始化的后两天");
            }
        }
        
		if (!insafe)
        {
            TimeSpan t4 = DateTime.Now - GameManager.savedata.countrysave.lastAiFightTime;
            // The cooldown in hours follows pay: 0 or less gives 5, 1 to 99 gives 8, 100 to 499
            // gives 12, and 500 or more gives 24. For example, pay 150 with the last raid 10 hours
            // ago gives 10 < 12, so no raid.
            int tiemlimit = 5;
			if (cashlimit > 0 && cashlimit < 100)
			{
				tiemlimit = 8;
			}
			else if (cashlimit >= 100 && cashlimit < 500)
			{
				tiemlimit = 12;
			}
			else if (cashlimit >= 500)
			{
				tiemlimit = 24;
			}
			if (Math.Abs(t4.TotalHours) < tiemlimit)
			{
                insafe = true;
                Debug.Log("现在的充值等级每次被抢完后至少隔" + tiemlimit + "小时才能再次被抢");
            }
        }


        if (!insafe)
		{
            if (GameManager.savedata.account.highestRank >= 16)
			{
				insafe = true;
				Debug.Log("highestRank >= 16");
			}
		}
		Debug.Log("insafe :" + insafe);
        if (!insafe)
        {
            CountryMineInfo mineinfo = GameManager.localdata.GetCountryMineInfo(GameManager.savedata.countrysave.lv);
            bool canrob = false;
            if (GameManager.savedata.countrysave.coinMemory > mineinfo.coinMaxMemory/2 ||
                GameManager.savedata.countrysave.powerMemory > mineinfo.powerMaxMemory / 2)
            {
                canrob = true;
            }
			canrob = true;
			if (canrob)
            {
                Debug.Log("未充值天数：" + GameManager.savedata.GetAction("nopayday"));
                Debug.Log("累计充值金额：" + GameManager.savedata.GetAction("pay"));

				int nopayday = 0;
				int.TryParse(GameManager.savedata.GetAction("nopayday"), out nopayday);
				Debug.Log("nopayday :" + nopayday);
				// A nopayday of 0, or a value that fails to parse, skips raiding.
				if (nopayday >= 1)
				{
					int fightpower = GameManager.GetInstance().GetFightPower();
					int maxhistorypower = GameManager.savedata.account.MaxHistoryFightPower;

					// Paying players for whom IsRobEnemySlightly holds get the light raid.
					// Everyone else, including non-payers, gets the normal raid, which also draws
					// stronger opponents.
					if (cashlimit > 0 && GameManager.savedata.IsRobEnemySlightly())
					{
						BeRobSlightly(maxhistorypower);
					}
					else
					{
						BeRobNormally(maxhistorypower, fiveDayOver, tenDayOver);
					}


				}
				else
				{
					Debug.Log("充值后当天不被抢");
				}
            }
        }
        
    }


	/// <summary>
	/// Picks opponents only from AIs at 80 to 120 percent of the best historical fight power, at
	/// rob rate 0.1. The count follows pay: 1 to 99 gives 2 or 3, 100 to 499 gives 1 or 2, and 500
	/// or more gives 1. It is then capped by the pool size and by GetRobNum.
	/// </summary>
	void BeRobSlightly(int maxhistorypower)
	{
		List<AiInfo> robAiList = new List<AiInfo>();
		float robRate = 0.1f;
		int pay = 0;
		int.TryParse(GameManager.savedata.GetAction("pay"), out pay);
		List<AiInfo> normallist = GetNormalList(maxhistorypower, 80, 120);
		if (normallist.Count > 0)
		{
			int robnum = normallist.Count;
			if (pay <= 0)
			{
				Debug.Log("未充值不会走这里，这处为充值玩家正常被打体验");
			}
			else if (pay > 0 && pay < 100)
			{
				robnum = UnityEngine.Random.Range(2, 4);
				
			}
			else if (pay >= 100 && pay < 500)
			{
				robnum = UnityEngine.Random.Range(1, 3);
			}
			else if (pay >= 500)
			{
				robnum = 1;
			}
			if (robnum > normallist.Count)
			{
				robnum = normallist.Count;
			}
			if (robnum > this.GetRobNum(robRate))
			{
				robnum = this.GetRobNum(robRate);
			}

			int robsize = robnum;
			List<CountryFightRecordSave> robrecordlist = new List<CountryFightRecordSave>();
			// Draws robsize distinct AIs by removing each pick from the pool; the cap above keeps
			// robsize within the pool size.
			for (int i = robsize - 1; i >= 0; i--)
			{
				int randomindex = UnityEngine.Random.Range(0, normallist.Count);
				AiInfo ai = normallist[randomindex];
				robAiList.Add(ai);
				normallist.RemoveAt(randomindex);
			}

			int r = this.StartRob(robAiList, robrecordlist, robRate);
			FinishRob();
			Debug.Log("这次被抢是充值玩家普通被抢体验，80~110，抢人数为" + r);
		}
		else
		{
			Debug.Log("没有找到与自己战力匹配的AI");
		}
	}

	/// <summary>
	/// Keeps the AIs whose fight power lies between least and 300 percent of maxhistorypower, where
	/// least is 150 after five days and 200 before. For example, power 10000 before day five gives
	/// the range 20000 to 30000. With fewer than four matches, the list becomes every AI of
	/// countryLv 10.
	/// </summary>
	List<AiInfo> GetStrongerList(int maxhistorypower, bool fiveDayOver)
	{
		int least = 150;
		int max = 300;

		if (!fiveDayOver)
		{
			least = 200;
		}
		int minfightpower = maxhistorypower * least / 100;
		int maxfightpower = maxhistorypower * max / 100;
		List<AiInfo> strongList = new List<AiInfo>();
		for (int i = 0; i < GameManager.localdata.ais.Count; i++)
		{
			int fightpower = GameManager.localdata.ais[i].GetFightPower();
			if (fightpower >= minfightpower && fightpower <= maxfightpower)
			{
				strongList.Add(GameManager.localdata.ais[i]);
			}
		}
		if (strongList.Count < 4)
		{
			strongList.Clear();
			for (int i = 0; i < GameManager.localdata.ais.Count; i++)
			{
				if (GameManager.localdata.ais[i].countryLv == 10)
				{
					strongList.Add(GameManager.localdata.ais[i]);
				}
			}
		}
		return strongList;
	}

	/// <summary>
	/// Applies the same band filter with percentages from the caller. With fewer than seven
	/// matches, the list becomes every countryLv 2 AI when maxhistorypower is under 5000, and every
	/// countryLv 10 AI otherwise. The result can still be empty, which callers treat as no match.
	/// </summary>
	List<AiInfo> GetNormalList(int maxhistorypower, int least, int max)
	{
		int minfightpower = maxhistorypower * least / 100;
		int maxfightpower = maxhistorypower * max / 100;
		List<AiInfo> normalList = new List<AiInfo>();
		for (int i = 0; i < GameManager.localdata.ais.Count; i++)
		{
			int fightpower = GameManager.localdata.ais[i].GetFightPower();
			if (fightpower >= minfightpower && fightpower <= maxfightpower)
			{
				normalList.Add(GameManager.localdata.ais[i]);
			}
		}
		if (normalList.Count < 7)
		{
			normalList.Clear();
			if (maxhistorypower < 5000)
			{
				for (int i = 0; i < GameManager.localdata.ais.Count; i++)
				{
					if (GameManager.localdata.ais[i].countryLv == 2)
					{
						normalList.Add(GameManager.localdata.ais[i]);
					}
				}
			}
			else
			{
				for (int i = 0; i < GameManager.localdata.ais.Count; i++)
				{
					if (GameManager.localdata.ais[i].countryLv == 10)
					{
						normalList.Add(GameManager.localdata.ais[i]);
					}
				}
			}
		}
		return normalList;
	}

	/// <summary>
	/// Counts how many successive takes powerMemory can bear. Each step removes the truncated
	/// robRate share of what remains, and counting stops once that share drops below 3. For
	/// example, 50 at 0.1 goes 50, 45, 41, 37, 34, 31, 28 and returns 6; anything under 30 returns
	/// 0.
	/// </summary>
	int GetRobNum(float robRate)
	{
		int i = 0;
		for (int j = (int)GameManager.savedata.countrysave.powerMemory; j * robRate >= 3; j -= (int)(j * robRate))
		{
			i++;
		}
		return i;
	}

	/// <summary>
	/// Sets the count from pay. Non-payers get 5 to 7 at rate 0.2 after ten days, or 4 to 6 at 0.15
	/// before. Pay 1 to 99 gives 3 to 5, 100 to 499 gives 2 to 4, and 500 or more gives 1 to 3, all
	/// at 0.1. The count is then capped like the light raid. Stronger AIs are picked first, then
	/// with a 30 percent chance one AI three country levels up, then the normal pool fills the
	/// rest.
	/// </summary>
	void BeRobNormally(int maxhistorypower, bool fiveDayOver, bool tenDayOver)
	{
		List<AiInfo> robAiList = new List<AiInfo>();
		float robRate = 0.1f;
		int pay = 0;
		int.TryParse(GameManager.savedata.GetAction("pay"), out pay);
		List<AiInfo> normallist = GetNormalList(maxhistorypower, 80, 120);
		List<AiInfo> strongerlist = GetStrongerList(maxhistorypower, fiveDayOver);
		if (normallist.Count > 0)
		{
			int robnum = normallist.Count;
			if (pay <= 0)
			{
				if (tenDayOver)
				{
					robRate = 0.2f;
					robnum = UnityEngine.Random.Range(5, 8);
				}
				else
				{
					robRate = 0.15f;
					robnum = UnityEngine.Random.Range(4, 7);
				}

			}
			else if (pay > 0 && pay < 100)
			{
				robnum = UnityEngine.Random.Range(3, 6);
			}
			else if (pay >= 100 && pay < 500)
			{
				robnum = UnityEngine.Random.Range(2, 5);
			}
			else if (pay >= 500)
			{
				robnum = UnityEngine.Random.Range(1, 4);
			}
			if (robnum > normallist.Count)
			{
				robnum = normallist.Count;
			}
			if (robnum > this.GetRobNum(robRate))
			{
				robnum = this.GetRobNum(robRate);
			}

			int robsize = robnum;
			List<CountryFightRecordSave> robrecordlist = new List<CountryFightRecordSave>();
			// robsize shrinks inside this loop, so it runs about robsize/3 + 1 times. For robsize
			// 6 it runs 3 times and leaves 3, for 0 not at all; it stops early when the stronger
			// list runs out, and the normal list makes up the rest.
			for (int i = 0; robsize > 0 && i <= robsize / 2 && strongerlist.Count > 0; i++)
			{
				int randomindex = UnityEngine.Random.Range(0, strongerlist.Count);
				AiInfo ai = strongerlist[randomindex];
				robAiList.Add(ai);
				robsize--;
				strongerlist.RemoveAt(randomindex);
				// Both fallback lists can hold countryLv 10 AIs, so removing the pick from the
				// normal pool keeps it from being drawn twice.
				normallist.Remove(ai);
			}
			if (robsize > 0)
			{
				// Range(1, 101) yields 1 to 100, so pro <= 30 is a 30 percent chance.
				int pro = UnityEngine.Random.Range(1, 101);
				if (pro <= 30)
				{
					// Three levels above the player's, clamped to the level table size; for
					// example, level 9 with a 10-entry table gives 10. AIs already picked are
					// excluded.
					int abovelv = GameManager.savedata.countrysave.lv + 3;
					if (abovelv > GameManager.localdata.countryminelist.Count)
					{
						abovelv = GameManager.localdata.countryminelist.Count;
					}
					List<AiInfo> normallist2 = new List<AiInfo>();
					for (int i2 = 0; i2 < GameManager.localdata.ais.Count; i2++)
					{
						if (GameManager.localdata.ais[i2].countryLv == abovelv && !robAiList.Contains(GameManager.localdata.ais[i2]))
						{
							normallist2.Add(GameManager.localdata.ais[i2]);
						}
					}
					if (normallist2.Count > 0)
					{
						int randomindex2 = UnityEngine.Random.Range(0, normallist2.Count);
						AiInfo ai2 = normallist2[randomindex2];
						robAiList.Add(ai2);
						robsize--;

						// Removes the extra pick from the normal pool by id, so the fill loop
						// below cannot draw it again.
						for (int j = 0; j < normallist.Count; j++)
						{
							if (normallist[j].id == ai2.id)
							{
								normallist.RemoveAt(j);
								break;
							}
						}
					}
				}
			}

			// Fills the remaining count from the normal pool by random draws without replacement.
			for (int i = robsize - 1; i >= 0; i--)
			{
				int randomindex = UnityEngine.Random.Range(0, normallist.Count);
				AiInfo ai = normallist[randomindex];
				robAiList.Add(ai);
				normallist.RemoveAt(randomindex);
			}

			int r = this.StartRob(robAiList, robrecordlist, robRate);
			FinishRob();
		}
		else
		{
			Debug.Log("没有找到与自己战力匹配的AI");
		}
	}

    /// <summary>
    /// Stamps lastAiFightTime, which starts the pay cooldown checked in RefreshAiFight, saves the
    /// country state and redraws the country panel. Both raid paths call it even when StartRob
    /// created no record.
    /// </summary>
    void FinishRob()
    {
        GameManager.savedata.countrysave.lastAiFightTime = DateTime.Now;
        GameManager.savedata.UpdateCountrySave(GameManager.savedata.countrysave);
        CountryPanel.GetInstance().RefreshUi();
        
    }

    /// <summary>
    /// Shuffles the picks and, when there is at least one, clears isNew on every existing record.
    /// It then asks the save data for one robbery record per AI in order. The first null result
    /// turns recordtime off, and the next pass breaks, so later AIs are skipped. New records are
    /// flagged isNew, queued on CountryNoticePanel.waitShow and counted in the return value.
    /// </summary>
    int StartRob(List<AiInfo> robAiList, List<CountryFightRecordSave> recordlist, float robRate)
    {
        bool recordtime = true;
        int i = 0;
        robAiList = GameManager.GetInstance().Shuffle(robAiList);
        if (robAiList.Count > 0)
        {
            for (int j = 0; j < GameManager.savedata.countryfightrecordsaves.Count; j++)
            {
                GameManager.savedata.countryfightrecordsaves[j].isNew = false;
            }
        }
        for (int j = 0; j < robAiList.Count; j++)
        {
            if (recordtime)
            {
                CountryFightRecordSave tempsave = GameManager.savedata.CountryBeRobbedByAI(robAiList[j], robRate);
                if (tempsave != null)
                {
                    tempsave.isNew = true;
                    i++;
                    recordlist.Add(tempsave);
                }
                else
                {
                    recordtime = false;
                }
            }
            else
            {
                break;
            }
        }
        CountryNoticePanel.GetInstance().waitShow = recordlist;
        return i;
    }

    void OpenNotice()
    {

    }

    /// <summary>
    /// Builds the UI on first use, or again after closeAct has disposed it and left no transform.
    /// closeAct unregisters the panel from UIControlG and disposes it, and every Show(true)
    /// registers it again.
    /// </summary>
    public override void Show(bool b)
    {
        if (this.gcom == null||transform==null)
        {
            GComponent g = UIPackage.CreateObject("country", "CountryHistoryPanel").asCom;
            GRoot.inst.AddChild(g);
            Init(g);
            gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
            this.closeAct = delegate
            {
                UIControlG.GetInstance().closeUI(this.transform.gameObject);
                Dispose();
            };          
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this.transform.gameObject);
        }
        else
        {

        }
    }
}
