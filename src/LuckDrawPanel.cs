/*
 * Runs a six-card luck draw whose progress lives in a LuckDrawSave. Its stat holds one entry per
 * card: -1 unopened, 0 a bomb, and 1 to 3 a reward at that position minus one in the draw info's
 * rewardlist. Open loads or creates the save, redraws the cards and picks DrawStat from the saved
 * stat. Clicking a card makes onClickBox roll between a reward and a bomb, save the result and
 * flip the card; a bomb ends the round and showall reveals the rest. Key navigation moves between
 * control, for the card grid, and btncontrol, for the rule, begin and finish buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using System;
public class LuckDrawPanel : GPanelBase {

	int LuckDrawId;//抽卡组的ID
	LuckDrawSave thisluckdrawsave;//当前卡的信息
	int DrawStat = -1;//抽卡的状态 -1 还未开启 0 介绍 1 进行中 2 剩余组合

	public GObject RuleBtn;//规则
	public GObject BeginBtn;//开始抽卡
	public GObject SureBtn;//完成

	List<LuckBox> boxlist=new List<LuckBox>();//界面盒子的集合
	public GObject TipsText;//提示文字

	public GObject btnui;//引导抽卡的控制器

	public GObject bg;//非抽卡状态下的遮罩

    /// <summary>
    /// Count of unopened cards, set only by getnowstat and read by Open and RefreshStat.
    /// </summary>
    int nogetcount;

    public ControlUITVG control;
    public ControlUITVG btncontrol;
    #region 构造函数
    private static LuckDrawPanel _instance;
	public static LuckDrawPanel GetInstance()
	{
		if( _instance == null)
			_instance = new LuckDrawPanel();
		
		return _instance;
	}
    #endregion
    /// <summary>
    /// Builds six LuckBox cards from box1..box6 with tvIndex 1 to 6, so card i matches stat[i - 1].
    /// DrawStat goes back to -1 so the first RefreshStat after a rebuild always applies.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
		btnui = c.GetChild ("btnui");
		control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        var closeBtn = c.GetChild("CloseBtn");
		closeBtn.onClick.Add (onback);
		control.backBtn = UIManager.GetInstance ().AddTvBtnG (closeBtn);
		DrawStat = -1;
		RuleBtn = c.GetChild ("RuleBtn");
		RuleBtn.onClick.Add (onRuleBtn);
        BeginBtn = c.GetChild("BeginBtn");
		BeginBtn.onClick.Add (onBeginBtn);
		SureBtn = c.GetChild ("SureBtn");
		SureBtn.onClick.Add (onback);
		TipsText = c.GetChild ("TipsText");
		bg = c.GetChild ("bg");

		btncontrol = btnui.displayObject.gameObject.AddComponent<ControlUITVG>();
        btncontrol.backAction = this.Close;
		List<TVBtnG> btns = new List<TVBtnG> ();
		boxlist.Clear ();
		for (int i = 0; i < 6; i++) {
			LuckBox box = new LuckBox ();
			box.tvIndex = i + 1;
			box.Init (c.GetChild ("box" + (i + 1)).asCom);
			btns.Add (box.tvbtn);
			// box is declared inside the loop, so each lambda passes its own card.
			box.onclick = () => {
                onClickBox (box);
			};
			boxlist.Add (box);
		}
		control.refreshButtonsTable (btns, btns.Count,3,0,0,0);
	}

	void onRuleBtn(){//打开规则
		LuckNotePanel.GetInstance ().Show (true);
	}
	void onBeginBtn(){//开始抽卡
		if (DrawStat == 0) {
			RefreshStat (1,true);
		}
	}
	/// <summary>
	/// The round counts as finished once any card is a bomb or three rewards are out, and only then
	/// does the panel close without asking. Example: stat {2, -1, 1, -1, -1, -1} has two rewards
	/// and no bomb, so a confirmation notice appears first.
	/// </summary>
	void onback(){
		bool isover = false;
		int rewardcount = 0;
		for (int i = 0; i < thisluckdrawsave.stat.Count; i++) {
			if (thisluckdrawsave.stat [i] == 0) {
				isover = true;
				break;
			} else if (thisluckdrawsave.stat [i] > 0) {
				rewardcount = rewardcount + 1;
			}
		}
		if (rewardcount >= 3) {
			isover = true;
		}
		if (isover) {
			Close ();
		} else {
			NoticePanel.GetInstance ().Refresh ("正在游戏中，是否退出？", true, () => {
				Close ();
			});
		}
	}

	/// <summary>
	/// initData must run before Show and RefreshUi, and Show must build gcom before the cards
	/// refresh. A save whose infoid is 0 gets a fresh draw info. getnowstat sets nogetcount, so the
	/// check that shows the rules (draw 1, no card opened) must come after it.
	/// </summary>
	public void Open(int boxid=0){//打开 初始化一些控制器
		initData (boxid);
		Show (true);
		if (thisluckdrawsave.infoid == 0) {
			ResetSave ();
		}
		RefreshUi (thisluckdrawsave, true,false);
		RefreshStat (getnowstat (),false);
		if (boxid == 1 && nogetcount == 6) {
			LuckNotePanel.GetInstance ().Show (true);
		}
	}

    /// <summary>
    /// Drops all draw saves; the panel is closed only if it has been built.
    /// </summary>
    public void onNextDay(){
        GameManager.savedata.ClearAllLuckDrawSave();
        if (transform != null) Close();

    }

	/// <summary>
	/// Reuses the stored save for this id; otherwise creates one with a random info and six
	/// unopened cards and saves it at once.
	/// </summary>
	void initData(int boxid){
		LuckDrawId = boxid;
		thisluckdrawsave = GameManager.savedata.GetLuckDrawSave (LuckDrawId);
		if (thisluckdrawsave == null) {
			thisluckdrawsave = new LuckDrawSave ();
			thisluckdrawsave.id = LuckDrawId;
            LuckDrawInfo drawInfo = this.ranmodLuckDrawInfo(this.LuckDrawId);

            thisluckdrawsave.infoid = drawInfo.id;
			thisluckdrawsave.stat = new List<int>{ -1,-1,-1,-1,-1,-1 };
			GameManager.savedata.SaveLuckDraw (thisluckdrawsave);
            
        }
	}

    /// <summary>
    /// Candidates are infos whose lv equals level and whose id no saved draw uses yet, and one is
    /// picked uniformly. With none left, any info from the whole list is picked, regardless of
    /// level or use.
    /// </summary>
    LuckDrawInfo ranmodLuckDrawInfo(int level){
        
        LuckDrawInfo drawInfo = null;
        List<LuckDrawInfo> waitList = new List<LuckDrawInfo>();
		for (int i = 0; i < GameManager.localdata.luckdrawlist.Count; i++)
        {
			bool has = false;
			for (int j = 0; j < GameManager.savedata.luckdrawsaves.Count; j++)
            {
				if (GameManager.savedata.luckdrawsaves [j].infoid == GameManager.localdata.luckdrawlist[i].id) {
					has = true;
					break;
				}
            }
            if (has == false && GameManager.localdata.luckdrawlist[i].lv == level)
            {
                waitList.Add(GameManager.localdata.luckdrawlist[i]);
            }
        }
        if (waitList.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, waitList.Count);
            drawInfo = waitList[index];
        }
        else {//这边不该出现   如果没有可用信息  还有的选
            Debug.LogWarning("没有空的抽奖信息了");
            int index = UnityEngine.Random.Range(0, GameManager.localdata.luckdrawlist.Count);
            drawInfo = GameManager.localdata.luckdrawlist[index];
        }
        return drawInfo;
    }

	/// <summary>
	/// Replaces the info and resets all six cards to unopened, saving immediately.
	/// </summary>
	void ResetSave(){
        LuckDrawInfo drawInfo = this.ranmodLuckDrawInfo(this.LuckDrawId);

        thisluckdrawsave.infoid = drawInfo.id;
		thisluckdrawsave.stat = new List<int>{ -1,-1,-1,-1,-1,-1 };
		GameManager.savedata.SaveLuckDraw (thisluckdrawsave);
	}

	/// <summary>
	/// 刷新外框界面（盒子形态）
	/// </summary>
	void RefreshUi(LuckDrawSave drawsave,bool get,bool ani){
		LuckDrawInfo drawInfo =drawsave.GetInfo();
		for (int i = 0; i < boxlist.Count; i++)
        {
			Reward reward=null;
			if (drawsave.stat [i] > 0)
				reward = drawInfo.rewardlist [drawsave.stat [i] - 1];
			boxlist [i].Refresh (drawsave.stat[i], reward);
			boxlist [i].SetTurn (drawsave.stat [i],null, get,ani);
        }
	}

	/// <summary>
	/// Acts only when the state changes. State 0 puts Rule and Begin on btncontrol and focuses it.
	/// State 1 moves focus back to the card grid if btncontrol had it and sets the tip from
	/// nogetcount. State 2 leaves only SureBtn. With ani false, the focused button is highlighted
	/// at once.
	/// </summary>
	void RefreshStat(int drawstat,bool ani){
		if (DrawStat != drawstat) {
			DrawStat = drawstat;
			SetControllerState ("c1", DrawStat);
			if (DrawStat == 0) {
				List<TVBtnG> btns = new List<TVBtnG> ();
				btns.Add (UIManager.GetInstance ().AddTvBtnG (RuleBtn));
				btns.Add (UIManager.GetInstance ().AddTvBtnG (BeginBtn));
                btncontrol.refreshButtonsTable(btns, btns.Count,btns.Count,0,1,0);
                btncontrol.fromUI = control;
                
                UIControlG.GetInstance ().changeUIInPanel (btncontrol.gameObject);
				if (!ani)
					btncontrol.nowBtn.ChooseNow(true,false);
				bg.visible = false;

            } else if (DrawStat == 1) {
                if(UIControlG.NowShowControlUITV == btncontrol){//当前按钮控制界面是 开始页面
                    UIControlG.GetInstance ().changeUIInPanel (control.gameObject);
                    control.ChangeChooseBtn (5);
                }
                bg.visible = true;
                if(nogetcount==6){
                    TipsText.text = "请选择一张卡片";
                }else{
                    TipsText.text = "请继续选择卡片";
                }
			} else if (DrawStat == 2) {
				List<TVBtnG> btns = new List<TVBtnG> ();
				btns.Add (UIManager.GetInstance ().AddTvBtnG (SureBtn));
                btncontrol.refreshButtonsTable(btns, btns.Count,btns.Count,0,0,0);
                btncontrol.fromUI = control;
                UIControlG.GetInstance ().changeUIInPanel (btncontrol.gameObject);
				if (!ani)
					btncontrol.nowBtn.ChooseNow(true,false);
			}
		}
	}

	/// <summary>
	/// Example: stat {-1, 3, -1, 0, -1, -1} gives nogetcount 4 and one bomb, so state 2. All six
	/// unopened gives 0, and opened cards with no bomb give 1.
	/// </summary>
	int getnowstat(){//得到当前应该处于哪个状态
        nogetcount = 0;
		int can=0;
		for (int i = 0; i < thisluckdrawsave.stat.Count; i++) {
			if (thisluckdrawsave.stat [i] == -1)
				nogetcount++;
			else if (thisluckdrawsave.stat [i] == 0)
				can++;
		}
		if (nogetcount == 6)
			return 0;
		else if (can > 0)
			return 2;
		else
			return 1;
	}

	void onClickBox(LuckBox box){
		//抽卡
		//1 判断当前是已经都抽了，都抽了提示一下
		int getCount = 0;
		for (int i = 0; i < thisluckdrawsave.stat.Count; i++) {
			if (thisluckdrawsave.stat [i] != -1)
				getCount++;
		}
		if (getCount == thisluckdrawsave.stat.Count) {
			NoticePanel.GetInstance ().Refresh ("本次抽奖已完成，请刷新抽奖", false, null);
			return;
		}
		//2 判断当前抽的位置
		int nowstat = thisluckdrawsave.stat [box.tvIndex - 1];
		if (nowstat == -1) {//还不是概念上的开红包 只有开了才刷新界面
			int nooppencount = 0;//还没开过的数量
			int bad = 0;//坏的数量
			List<int> hasReward = new List<int> (0);
			// haslist starts as the three reward slots and loses each one already drawn, leaving
			// the rewards still available.
			List<int> haslist = new List<int> { 1, 2, 3 };
			for (int i = 0; i < thisluckdrawsave.stat.Count; i++) {
				if (thisluckdrawsave.stat [i] == -1)
					nooppencount++;
				else if (thisluckdrawsave.stat [i] == 0)
					bad++;
                else {
                    hasReward.Add(thisluckdrawsave.stat[i]);
                    for (int j = 0; j < haslist.Count; j++) {
                        if (haslist[j] == thisluckdrawsave.stat[i]) {
                            haslist.RemoveAt(j);
                            break;
                        }
                    }
                }
			}
            // Reward chance in percent by unopened cards: 80 with six, 50 with five, 20 with four,
            // 0 otherwise.
            int baseper = 0;
			if (nooppencount == 6) {
				baseper = 80;
			} else if (nooppencount == 5) {
				baseper = 50;
			} else if (nooppencount == 4) {
				baseper = 20;
			}
			// ran is 1 to 100. A reward is given when ran is at most baseper, or when the saved
			// "drawLuck" action parses to 0, and a reward slot remains; otherwise the card is a
			// bomb. Example: a second pick with five unopened and ran 42 gives a reward, while a
			// third pick with ran 42 against 20 gives a bomb unless drawLuck is 0. The action
			// string must parse as an integer.
			int ran= UnityEngine.Random.Range(1,101);
			if ((ran <= baseper||int.Parse(GameManager.savedata.GetAction("drawLuck")) == 0) && haslist.Count>0) {
                int index = UnityEngine.Random.Range(0, haslist.Count);
                GameManager.savedata.LuckDrawBox(thisluckdrawsave.id, haslist[index], box.tvIndex);
                //判断是否结束
                if(haslist.Count==1){
                    DrawOver();
                }
                List<Reward> rewardlist = new List<Reward>();

                // If the chest is an equip piece and all equipment of its quality is owned, its id
                // is replaced by 1, 2 or 3 according to quality. This writes into the Reward
                // object held in the info's rewardlist.
                var reward = thisluckdrawsave.GetInfo().rewardlist[haslist[index] - 1];

                if (reward.type == RewardType.Chest) {
                    var chestinfo = GameManager.localdata.GetChestById(reward.id);
                    if (chestinfo.chestType == ChestType.EquipPiece && GameManager.savedata.HasAllEquipByQuality(chestinfo.quality)) {
                        Debug.Log("全满了 换成铜钱宝箱");
                        switch (chestinfo.quality) {
                            case Quality.Blue:
                                reward.id = 1;
                                break;
                            case Quality.Purple:
                                reward.id = 2;
                                break;
                            case Quality.Orange:
                                reward.id = 3;
                                break;
                            default:
                                reward.id = 1;
                                break;
                        }

                    }
                }

                // Refreshed before SetTurn so the card's isOpen and isBad are set.
                box.Refresh(haslist[index], reward);
                

                if (haslist.Count == 1) {
                    AudioManager.GetInstance().PlaySound("ui/z_ui_chouka");
                }
                // The flip callback grants the reward and starts the reward display. haslist is
                // captured and shrinks at the RemoveAt below, so when the display ends, a Count of
                // 0 means all three rewards are drawn and the round finishes with showall.
                box.SetTurn(haslist[index],delegate (bool b) {
                    rewardlist.Add(reward);
                    List<RewardProcess> having = GameManager.GetInstance().ToGetReward(rewardlist, true);
                    ShowAllRewardManager.GetInstance().SetOverCallBack(delegate
                    {
                        TipsText.text = "请继续选择卡片";
						if (haslist.Count == 0) {
							GameManager.savedata.DrawLuckUse ();
							bg.visible = true;
							TipsText.text = "太棒了！获得了全部奖励！";
							showall ();
						}
                    });
                    ShowAllRewardManager.GetInstance().BeginShow(having,true); 
                },true,true);
                haslist.RemoveAt(index);
                
            }else{//抽到坏的了
                Debug.Log("抽到坏的 :index:" + box.tvIndex);
				// A bomb saves 0 for this card and marks the daily task at once; the flip then
				// runs LeiAni, which calls showall.
				GameManager.savedata.LuckDrawBox (thisluckdrawsave.id, 0, box.tvIndex);
				DrawOver ();
				box.Refresh (0,null);
				box.SetTurn (0,delegate (bool b) {
					box.LeiAni();
				},true,true);
			}

		}
	}

	/// <summary>
	/// Marks daily task progress as 2 for draws 1 to 3; other ids change nothing.
	/// </summary>
	void DrawOver(){//抽奖结束
		Debug.Log("DrawOver LuckDrawId:"+LuckDrawId);
		if (LuckDrawId == 1) {
			GameManager.savedata.dailytaskprogress.drawboxstat1 = 2;
			GameManager.savedata.SaveDailyTaskProgress ();
		} else if (LuckDrawId == 2) {
            GameManager.savedata.dailytaskprogress.drawboxstat2 = 2;
			GameManager.savedata.SaveDailyTaskProgress ();
		} else if (LuckDrawId == 3) {
			GameManager.savedata.dailytaskprogress.drawboxstat3 = 2;
			GameManager.savedata.SaveDailyTaskProgress ();
		}
	}

	/// <summary>
	/// Fills every unopened card at random with the values not yet used from {1, 2, 3, 0, 0, 0}.
	/// Example: stat {2, 0, -1, -1, -1, -1} removes one 2 and one 0, leaving {1, 3, 0, 0} for the
	/// four unopened cards. The cards are then redrawn with get false, and the state moves to 2.
	/// </summary>
	public void showall(){
		List<int> waitlist = new List<int> { 1, 2, 3, 0,0,0 };
		for (int i = 0; i < thisluckdrawsave.stat.Count; i++) {
			if (thisluckdrawsave.stat [i] >= 0) {
				for (int j = waitlist.Count - 1; j >= 0; j--) {
					if (waitlist [j] == thisluckdrawsave.stat [i]) {
						waitlist.RemoveAt (j);
						break;
					}
				}
			}
		}
		for (int i = 0; i < thisluckdrawsave.stat.Count; i++) {
			if (thisluckdrawsave.stat [i] == -1) {
				int randex = UnityEngine.Random.Range (0, waitlist.Count);
				thisluckdrawsave.stat [i] = waitlist [randex];
				waitlist.RemoveAt (randex);
			}
		}
		GameManager.savedata.SaveLuckDraw (thisluckdrawsave);
		RefreshUi (thisluckdrawsave,false,true);
		RefreshStat (2, false);
	}

    /// <summary>
    /// Loads the "ui/luckdraw" package only when building the panel and removes it on close;
    /// Dispose then means the next Show builds the panel again.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/luckdraw");
            GComponent tempg = UIPackage.CreateObject("luckdraw", "LuckDrawPanel").asCom;
            GRoot.inst.AddChild(tempg);
            Init(tempg);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
            UIControlG.GetInstance().addUI(transform.gameObject);
        else {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/luckdraw");
            Dispose();
        }
    }

}
