/*
 * Shows the daily task list and three activity reward boxes, and generates each day's task set
 * into GameManager.savedata. Show builds the FairyGUI panel on first use, and Init wires two
 * ControlUITVG focus controllers: one for the task grid and one for the three box buttons, with up
 * and down moving focus between them. RefreshUi sorts the saved tasks, rebuilds one TaskItem per
 * save, then calls refreshActive to draw the activity bar, the hint text and the box states.
 * Clicking a met task claims it and rebuilds the list. Clicking an unmet task closes other open
 * panels and jumps to the feature that advances it.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using DG.Tweening;
using UnityEngine;
public class DailyTaskPanel : GPanelBase
{	
	/// <summary>
	/// Lazily created by GetInstance and shared by every caller; the panel UI itself is built
	/// separately in Show.
	/// </summary>
	private static DailyTaskPanel _instance;

	/// <summary>
	/// Cleared when Show builds the UI; not read anywhere in this class.
	/// </summary>
	public bool needFirstOpen;

	private GList list;
	/// <summary>
	/// TaskItem wrappers for the current list children, owned by this panel and disposed at the
	/// start of every RefreshUi rebuild.
	/// </summary>
	private List<TaskItem> tasklist = new List<TaskItem>();

	private GObject activetext;
	private GObject nextdes;

	private GProgressBar starSlider;

	/// <summary>
	/// Used as the progress bar maximum; refreshActive scales the bar value to 0..100, not to the
	/// raw activity count.
	/// </summary>
	public static int maxactiv = 100;
	/// <summary>
	/// Activity thresholds for boxes 1, 2 and 3, read by index 0 to 2, so the list must hold at
	/// least three ascending values.
	/// </summary>
	public List<int> rewardActivCount = new List<int>(){30,60,100};

	/// <summary>
	/// Save id of the task last clicked, so RefreshUi can put focus back on it after a rebuild;
	/// Show resets it to -1 on each open.
	/// </summary>
	private int oldSaveID = 0;

	/// <summary>
	/// Focus controller for the task grid; it also owns the panel's back button.
	/// </summary>
	private ControlUITVG control;
	/// <summary>
	/// Focus controller for the three box buttons; fromUI links it back to the task grid
	/// controller.
	/// </summary>
	private ControlUITVG btncontrol;

	private GObject ActivBtn1;
	private GObject ActivBtn2;
	private GObject ActivBtn3;

	public static DailyTaskPanel GetInstance()
	{
		if (_instance == null) {
			_instance = new DailyTaskPanel();
		}
		return _instance;
	}

	public override void Init(GComponent c)
	{
		base.Init(c);

		// The controller lives on the panel's root GameObject, so it is created once per UI build
		// in Show.
		control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

		var closeBtnG = c.GetChild("CloseBtn");
		closeBtnG.onClick.Add(Close);

        // Registering the close button as backBtn gives the controller a button to fire when it is
        // asked to go back.
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtnG);

		// Init can run again after the panel is disposed and rebuilt, so stale items from an
		// earlier build are dropped here.
		tasklist.Clear();
		nextdes = c.GetChild("des");
		starSlider = c.GetChild("starSlider").asProgress;

		// The threshold labels are written once here, so changing rewardActivCount at runtime will
		// not update them until the UI is rebuilt.
		c.GetChild("level1").text = rewardActivCount[0] + "";
		c.GetChild("level2").text = rewardActivCount[1] + "";
		c.GetChild("level3").text = rewardActivCount[2] + "";

		btncontrol = c.GetChild("actui").displayObject.gameObject.AddComponent<ControlUITVG>();
		btncontrol.fromUI = control;

		ActivBtn1 = c.GetChild("ActivBtn1");
		ActivBtn2 = c.GetChild("ActivBtn2");
		ActivBtn3 = c.GetChild("ActivBtn3");
		ActivBtn1.onClick.Add(onActivBtn1);
		ActivBtn2.onClick.Add(onActivBtn2);
		ActivBtn3.onClick.Add(onActivBtn3);

		var tvbtnActiv1 = UIManager.GetInstance().AddTvBtnG(ActivBtn1);
		var tvbtnActiv2 = UIManager.GetInstance().AddTvBtnG(ActivBtn2);
		var tvbtnActiv3 = UIManager.GetInstance().AddTvBtnG(ActivBtn3);

		List<TVBtnG> activBtns = new List<TVBtnG>();
		activBtns.Add(tvbtnActiv1);
        activBtns.Add(tvbtnActiv2);
        activBtns.Add(tvbtnActiv3);

        // Lays the three box buttons out in btncontrol's own table; that table is separate from
        // the task grid's.
        btncontrol.refreshButtonsTable(activBtns, activBtns.Count, activBtns.Count, 1, 0, 0);

		//快捷键
		btncontrol.backAction = Close;
		// Moving down from the boxes lands on grid button 1 under box 1 and on button 2 under
		// boxes 2 and 3. Focus then passes to the task grid controller.
		btncontrol.downAction = delegate {
			int tmpi = btncontrol.nowBtn.btnIndex == 1 ? 1 : 2;
			control.ChangeChooseBtn(tmpi);
			UIControlG.GetInstance().changeUIInPanel(control.gameObject);
		};

		//upAction
		control.upAction = delegate {
			// Only the top row (IndexY 0) hands focus up to the boxes. Grid button 1 maps to box 1
			// and any other top-row button maps to box 3. Lower rows replay an up-arrow inside the
			// grid instead.
			if(control.nowBtn.IndexY == 0){
				int tmpi = control.nowBtn.btnIndex;
				if(tmpi == 1){
					btncontrol.ChangeChooseBtn(tmpi);
				}else{
					btncontrol.ChangeChooseBtn(3);
				}
				UIControlG.GetInstance().changeUIInPanel(btncontrol.gameObject);
			}else{
				control.simulationKey(KeyCode.UpArrow);
			}
		};

		activetext = c.GetChild("activ");
		list = c.GetChild("list").asList;

		// When focus returns to the box controller, the box visuals are re-evaluated; this can
		// follow a draw made in LuckDrawPanel.
		btncontrol.onPanelBack = RefreshStat;
	}

	private void onActivBtn1()
	{
		// State 0 means the box has not been opened. Reaching the threshold moves it to 1 and
		// saves before the draw panel opens, so a later click reopens the draw instead of checking
		// the threshold again. Any state other than 0 or 1 only shows the already-claimed notice.
		if (GameManager.savedata.dailytaskprogress.drawboxstat1 == 0) {
			if (GameManager.savedata.dailytaskprogress.activecount >= rewardActivCount[0]) {
				GameManager.savedata.dailytaskprogress.drawboxstat1 = 1;
				GameManager.savedata.SaveDailyTaskProgress();
				LuckDrawPanel.GetInstance().Open(1);
			} else {
				NoticePanel.GetInstance().Refresh("活跃度达到" + rewardActivCount[0] + "开启");
			}
		}else if(GameManager.savedata.dailytaskprogress.drawboxstat1 == 1){
			LuckDrawPanel.GetInstance().Open(1);
		}else{
			NoticePanel.GetInstance().Refresh("奖励已领取");
		}
	}

	/// <summary>
	/// Same flow as box 1, using threshold index 1 and drawboxstat2.
	/// </summary>
	private void onActivBtn2()
	{
		if (GameManager.savedata.dailytaskprogress.drawboxstat2 == 0) {
			if (GameManager.savedata.dailytaskprogress.activecount >= rewardActivCount[1]) {
				GameManager.savedata.dailytaskprogress.drawboxstat2 = 1;
				GameManager.savedata.SaveDailyTaskProgress();
				LuckDrawPanel.GetInstance().Open(2);
			} else {
				NoticePanel.GetInstance().Refresh("活跃度达到" + rewardActivCount[1] + "开启");
			}
		}else if (GameManager.savedata.dailytaskprogress.drawboxstat2 == 1) {
			LuckDrawPanel.GetInstance().Open(2);
		}else{
			NoticePanel.GetInstance().Refresh("奖励已领取");
		}
	}

	/// <summary>
	/// Same flow as box 1, using threshold index 2 and drawboxstat3.
	/// </summary>
	private void onActivBtn3()
	{
		if (GameManager.savedata.dailytaskprogress.drawboxstat3 == 0) {
			if (GameManager.savedata.dailytaskprogress.activecount >= rewardActivCount[2]) {
				GameManager.savedata.dailytaskprogress.drawboxstat3 = 1;
				GameManager.savedata.SaveDailyTaskProgress();
				LuckDrawPanel.GetInstance().Open(3);
			} else {
				NoticePanel.GetInstance().Refresh("活跃度达到" + rewardActivCount[2] + "开启");
			}
		}else if (GameManager.savedata.dailytaskprogress.drawboxstat3 == 1) {
			LuckDrawPanel.GetInstance().Open(3);
		}else{
			NoticePanel.GetInstance().Refresh("奖励已领取");
		}
	}

	public void Open(){
		Show(true);	
		// An empty save list means no tasks were generated for today yet, so a fresh set is
		// created before drawing.
		if (GameManager.savedata.dailytasksaves.Count == 0) {
			initData();
		}
		RefreshUi();
	}

	private void RefreshUi()
	{
		// list2 is the save list itself, not a copy, so the sort also reorders
		// GameManager.savedata.dailytasksaves.
		List<DailyTaskSave> list2 = GameManager.savedata.dailytasksaves;
		// Sort order is task level ascending, then id ascending. For example, ids 9 (lv 2), 3 (lv
		// 1) and 5 (lv 1) become 3, 5, 9.
		list2.Sort((DailyTaskSave a, DailyTaskSave b) =>
		{
			if (a.GetInfo().lv > b.GetInfo().lv)
			{
				return 1;
			}
			if (a.GetInfo().lv < b.GetInfo().lv)
			{
				return -1;
			}
			if (a.id > b.id)
			{
				return 1;
			}
			if (a.id < b.id)
			{
				return -1;
			}
			return 0;
		});
		for (int i = 0; i < tasklist.Count; i++)
		{
			if (tasklist[i] != null)
			{
				tasklist[i].Dispose();
			}
		}
		// Setting numItems makes the GList hold exactly one child per save; each child is then
		// wrapped in a new TaskItem.
		list.numItems = list2.Count;
		tasklist.Clear();

		List<TVBtnG> listbtn = new List<TVBtnG>();
		for (int j = 0; j < list.numItems; j++)
		{
			TaskItem icon = new TaskItem();
			// tvIndex is 1-based, which chooseItem undoes with pos-1 when scrolling.
			icon.tvIndex = j + 1;
			icon.Init(list.GetChildAt(j).asCom);

			icon.gcom.displayObject.gameObject.name = "TaskItem"+icon.tvIndex;
			
			icon.Refresh(list2[j]);
			tasklist.Add(icon);

			listbtn.Add(icon.tvbtn);
			// Scrolls the list to keep whichever item gains focus in view.
			icon.onchoose = delegate
			{
				chooseItem(icon, true);
			};
			// The first click on an item that is not focused only moves focus to it. A click on
			// the item that already has focus, or one made while nothing is focused, acts on the
			// task.
			icon.onclick = delegate
			{
				oldSaveID = icon.tasksave.id;
				if (control.nowBtn != null && control.nowBtn != icon.tvbtn) {
					control.ChangeChooseBtn(icon.tvbtn);
				}else{
					OnClickTask(icon);
				}
			};
		}

		// Lays the items out two per row. The up and down handlers in Init rely on IndexY and
		// btnIndex from this layout.
		control.refreshButtonsTable(listbtn, listbtn.Count, 2, 0, 0, 0);
		// Assumes refreshButtonsTable has set nowBtn, which needs at least one task button.
		control.nowBtn.ChooseNow(true);
		
		//选择上次id位置
		for(int i = 0; i < tasklist.Count;i++){
			if(tasklist[i].tasksave.id == oldSaveID){
				control.ChangeChooseBtn(tasklist[i].tvbtn);
			}
		}

		refreshActive();
	}

	private void refreshActive()
	{
		activetext.text = string.Empty + GameManager.savedata.dailytaskprogress.activecount;
		// The bar is piecewise linear so that the 30, 60 and 100 thresholds sit at about 33, 66
		// and 100 percent. For example, 45 gives 45/30*33 = 49.5, and 80 gives 66 + 20/40*34 = 83.
		starSlider.max = maxactiv;
		float poi = 0;
		// The literals 60, 30 and 40 repeat the default rewardActivCount values, so changing the
		// thresholds does not move the bar.
		if (GameManager.savedata.dailytaskprogress.activecount < 60) {
			poi = (GameManager.savedata.dailytaskprogress.activecount / 30f) * 33;
		} else {
			poi = GameManager.savedata.dailytaskprogress.activecount - 60;
			poi = 66 + (poi / 40f) * 34;
		}
		starSlider.value = poi;
		// The hint shows the points left to the next unreached threshold. For example, 45 activity
		// gives 60 - 45 = 15; at 100 or more the text is cleared.
		if (GameManager.savedata.dailytaskprogress.activecount < rewardActivCount[0]) {
			nextdes.text = string.Format("再获得  [color=#03F7D6]{0}[/color]  点即可领取奖励", rewardActivCount[0] - GameManager.savedata.dailytaskprogress.activecount);
		} else if (GameManager.savedata.dailytaskprogress.activecount < rewardActivCount[1]) {
			nextdes.text = string.Format("再获得  [color=#03F7D6]{0}[/color]  点即可领取奖励", rewardActivCount[1] - GameManager.savedata.dailytaskprogress.activecount);
		} else if (GameManager.savedata.dailytaskprogress.activecount < rewardActivCount[2]) {
			nextdes.text = string.Format("再获得  [color=#03F7D6]{0}[/color]  点即可领取奖励", rewardActivCount[2] - GameManager.savedata.dailytaskprogress.activecount);
		} else {
			nextdes.text = string.Empty;
		}

		RefreshStat();
	}

	private void RefreshStat(){
		// Controller state 1 marks a box as actionable: it is either open for drawing or unopened
		// with the threshold reached. The condition matches hasLuckDrawBoxRedPoint, so the badge
		// and the panel agree.
		if(GameManager.savedata.dailytaskprogress.drawboxstat1 == 1 ||(GameManager.savedata.dailytaskprogress.drawboxstat1 == 0 && GameManager.savedata.dailytaskprogress.activecount >= rewardActivCount[0])){
			SetControllerState("c1", 1);
		}else{
			SetControllerState("c1", 0);
			// Only state 2 greys a button; this method never clears grayed.
			if(GameManager.savedata.dailytaskprogress.drawboxstat1 == 2){
				ActivBtn1.grayed = true;
			}
		}
		if(GameManager.savedata.dailytaskprogress.drawboxstat2 == 1 ||(GameManager.savedata.dailytaskprogress.drawboxstat2 == 0 && GameManager.savedata.dailytaskprogress.activecount >= rewardActivCount[1])){
			SetControllerState("c2", 1);
		}else{
			SetControllerState("c2", 0);
			if(GameManager.savedata.dailytaskprogress.drawboxstat2 == 2){
				ActivBtn2.grayed = true;
			}
		}
		if(GameManager.savedata.dailytaskprogress.drawboxstat3 == 1 ||(GameManager.savedata.dailytaskprogress.drawboxstat3 == 0 && GameManager.savedata.dailytaskprogress.activecount >= rewardActivCount[2])){
			SetControllerState("c3", 1);
		}else{
			SetControllerState("c3", 0);
			if(GameManager.savedata.dailytaskprogress.drawboxstat3 == 2){
				ActivBtn3.grayed = true;
			}
		}
	}

	public void OnClickTask(TaskItem item)
	{
		// Only state 0 tasks react: a met condition is claimed and an unmet one navigates. A state
		// 1 task does nothing here.
		if (item.tasksave.state == 0) {
			if (item.tasksave.GetProgress() >= item.tasksave.GetInfo().GetCondition()) {
				// Claiming persists the change and returns the rewards to present, or null when
				// there is nothing to show.
				var toprocesslist = GameManager.savedata.FinishDailyTask(item.tasksave);
				item.Refresh(GameManager.savedata.GetDailyTaskSave(item.tasksave.id));
                // The rebuild disposes item along with every other TaskItem, so item must not be
                // used after this call.
                RefreshUi();
                if(toprocesslist != null){
					ShowAllRewardManager.GetInstance().BeginShow(toprocesslist);
				}
			} else {
				// The returned action is invoked at once, which closes the open panels and jumps
				// to the feature for this task type.
				GetDailyTaskWayAction(item.tasksave.GetInfo().type)();
			}
		} else if (item.tasksave.state == 1) {
			
		} 
	}

    public void chooseItem(TaskItem icon,bool anim)
    {
		chooseItem(icon.tvIndex,anim);
    }

    public void chooseItem(int pos, bool anim)
    {
		// Converts the 1-based tvIndex back to the list's 0-based child index.
		list.ScrollToView(pos-1, anim,true);
    }

    public Action GetDailyTaskWayAction(DailyTaskType type)
    {
		// Types without a case leave fritem null, so the action only closes panels.
		Action fritem = null;
		switch (type)
		{
			case DailyTaskType.ArenaFight:

				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().arenabtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().arenabtn.onClick.Call();
				};

				break;
			case DailyTaskType.ArenaVictory:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().arenabtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().arenabtn.onClick.Call();
				};
				break;
			case DailyTaskType.CountryVictory:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
					CountryPanel.GetInstance().Open(true);
                    if(!UIControlG.IsOnGuideControl && CountryPanel.GetInstance().transform != null){
						// Skipped while guide control is active, or when CountryPanel has no
						// transform, so only the panel opens. Otherwise focus moves to the fight
						// button and it is clicked.
						CountryPanel.GetInstance().transform.GetComponent<ControlUITVG>().ChangeChooseBtn(CountryPanel.GetInstance().fightBtn.displayObject.gameObject.GetComponent<TVBtnG>());
						CountryPanel.GetInstance().fightBtn.onClick.Call();
                    }
				};
				break;
			case DailyTaskType.MysteryBuyTimes:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().mysterybtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().mysterybtn.onClick.Call();
				};
				break;
			case DailyTaskType.SpecialHeroUpLvTimes:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().specialHerobtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().specialHerobtn.onClick.Call();
				};
				break;
			case DailyTaskType.TrainTimes:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().trainbtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().trainbtn.onClick.Call();
				};
				break;
			case DailyTaskType.CountryMissionSuccessTimes:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
					CountryPanel.GetInstance().Open(true);
                    if(!UIControlG.IsOnGuideControl && CountryPanel.GetInstance().transform != null){
						CountryPanel.GetInstance().transform.GetComponent<ControlUITVG>().ChangeChooseBtn(CountryPanel.GetInstance().sendBtn.displayObject.gameObject.GetComponent<TVBtnG>());
						CountryPanel.GetInstance().sendBtn.onClick.Call();
					}
				};
				break;
			case DailyTaskType.CountryMissionSendTimes:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
					CountryPanel.GetInstance().Open(true);
                    if(!UIControlG.IsOnGuideControl && CountryPanel.GetInstance().transform != null){
						CountryPanel.GetInstance().transform.GetComponent<ControlUITVG>().ChangeChooseBtn(CountryPanel.GetInstance().sendBtn.displayObject.gameObject.GetComponent<TVBtnG>());
						CountryPanel.GetInstance().sendBtn.onClick.Call();
					}
				};
				break;
			case DailyTaskType.TreasureTimes:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().treasurebtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().treasurebtn.onClick.Call();
				};
				break;
			case DailyTaskType.PubTimes:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().pubbtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().pubbtn.onClick.Call();
				};
				break;
			case DailyTaskType.BattleMopUpTimes:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().battlebtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().battlebtn.onClick.Call();
				};
				break;
			case DailyTaskType.RankShopBuyTimes:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().arenabtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().arenabtn.onClick.Call();
					if(!UIControlG.IsOnGuideControl && ArenaPanel.GetInstance().transform != null){
						// Opens the arena and only focuses its rank shop button; the shop is not
						// clicked.
						ArenaPanel.GetInstance().transform.GetComponent<ControlUITVG>().ChangeChooseBtn(ArenaPanel.GetInstance().RankShopBtn.displayObject.gameObject.GetComponent<TVBtnG>());
					}
				};
				break;
			case DailyTaskType.ChallengeDiffOnce:
				fritem = delegate {
					MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().dailybtn.displayObject.gameObject.GetComponent<TVBtnG>());
					MainMenu.GetInstance().dailybtn.onClick.Call();
				};
				break;
			case DailyTaskType.GodEquipUpLvTimes:
				// For this case and the next, the main-menu focus change runs when the action is
				// built, before the closing loop. Only the button click is deferred.
				MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().bagbtn.displayObject.gameObject.GetComponent<TVBtnG>());
				fritem = delegate {
					MainMenu.GetInstance().bagbtn.onClick.Call();
				};
				break;
			case DailyTaskType.EquipUpLvTimes:
				MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().herobtn.displayObject.gameObject.GetComponent<TVBtnG>());
				fritem = delegate {
					MainMenu.GetInstance().herobtn.onClick.Call();
				};
				break;
		}

        // Every open controller except the main menu is closed first, so the target feature opens
        // from the main menu. Each is closed through its backAction, or, when that is null, by
        // firing its back button.
        Action action = delegate{
			// Walking from the end closes the newest panel first and keeps the lower indexes valid
			// if a close removes its own entry. A controller without a backAction must have a
			// backBtn.
			for(int i = UIControlG.controlList.Count-1;i>=0;i--){
                if(UIControlG.controlList[i] != MainMenu.GetInstance().control){
                    if(UIControlG.controlList[i].backAction != null){
                        UIControlG.controlList[i].backAction.Invoke();
                    }else{
                        UIControlG.controlList[i].backBtn.gobj.asButton.FireClick(false);  
                        UIControlG.controlList[i].backBtn.gobj.onClick.Call();
                    }
                }
            }
            if (fritem != null) fritem();
        };

        return action;
    }

    /// <summary>
    /// Gives the route hint text for a task type, with the same type-to-destination mapping as
    /// GetDailyTaskWayAction; unknown types give an empty string.
    /// </summary>
    public string GetDailyTaskWay(DailyTaskType type)
    {
        string tmpstr = string.Empty;
        switch (type)
        {
            case DailyTaskType.ArenaFight:
                tmpstr = "前往比武场参加战斗";
                break;
            case DailyTaskType.ArenaVictory:
                tmpstr = "前往比武场参加战斗";
                break;
            case DailyTaskType.CountryVictory:
                tmpstr = "前往主公府争夺";
                break;
            case DailyTaskType.MysteryBuyTimes:
                tmpstr = "前往神秘商店购买";
                break;
            case DailyTaskType.SpecialHeroUpLvTimes:
                tmpstr = "前往支援兵升级";
                break;
            case DailyTaskType.TrainTimes:
                tmpstr = "前往训练场训练";
                break;
            case DailyTaskType.CountryMissionSuccessTimes:
                tmpstr = "前往主公府派遣";
                break;
            case DailyTaskType.CountryMissionSendTimes:
                tmpstr = "前往主公府派遣";
                break;
            case DailyTaskType.TreasureTimes:
                tmpstr = "前往寻宝";
                break;
            case DailyTaskType.PubTimes:
                tmpstr = "前往酒馆招募";
                break;
            case DailyTaskType.BattleMopUpTimes:
                tmpstr = "前往征战扫荡";
                break;
            case DailyTaskType.RankShopBuyTimes:
                tmpstr = "前往官阶商店";
                break;
            case DailyTaskType.ChallengeDiffOnce:
                tmpstr = "前往挑战";
                break;
            case DailyTaskType.GodEquipUpLvTimes:
                tmpstr = "前往背包";
                break;
            case DailyTaskType.EquipUpLvTimes:
                tmpstr = "前往装备升级";
                break;
            default:
                break;
        }
        return tmpstr;
    }

	/// <summary>
	/// True when any box can act: it is open for drawing, or unopened with its threshold reached.
	/// </summary>
	public bool hasLuckDrawBoxRedPoint()
	{
		bool hasback = false;
        if(GameManager.savedata.dailytaskprogress.drawboxstat1 == 1 ||(GameManager.savedata.dailytaskprogress.drawboxstat1 == 0 && GameManager.savedata.dailytaskprogress.activecount >= rewardActivCount[0])){
            hasback = true;
        }
        if(GameManager.savedata.dailytaskprogress.drawboxstat2 == 1 ||(GameManager.savedata.dailytaskprogress.drawboxstat2 == 0 && GameManager.savedata.dailytaskprogress.activecount >= rewardActivCount[1])){
            hasback = true;
        }
        if(GameManager.savedata.dailytaskprogress.drawboxstat3 == 1 ||(GameManager.savedata.dailytaskprogress.drawboxstat3 == 0 && GameManager.savedata.dailytaskprogress.activecount >= rewardActivCount[2])){
            hasback = true;
        }
        return hasback;
	}

	/// <summary>
	/// True when any task is unclaimed (state 0) and its progress has reached its condition, the
	/// same test OnClickTask uses before claiming.
	/// </summary>
	public bool hasDailyTaskFinish(){
		for(int i = 0;i < GameManager.savedata.dailytasksaves.Count;i++){
			if (GameManager.savedata.dailytasksaves[i].state == 0 && GameManager.savedata.dailytasksaves[i].GetProgress() >= GameManager.savedata.dailytasksaves[i].GetInfo().GetCondition()) {
				return true;
			}
		}
		return false;
	}

    public void onNextDay()
    {
		// Progress and the task list are reset before initData runs, because initData filters
		// candidates against the saves already present.
		GameManager.savedata.ResetDailyTaskProgress();

		GameManager.savedata.ClearAllDailyTask();
		initData();

        // Redraws only when the panel exists and is visible; otherwise the new tasks appear on the
        // next Open.
        if (transform != null && transform.gameObject.activeInHierarchy)
        {
			RefreshUi();
        }
    }

	public void initData()
    {
		// A drawLuck action value of 0 selects a fixed six-task set. Any other value draws a
		// random set. The stored value must parse as an integer.
		if( int.Parse(GameManager.savedata.GetAction("drawLuck")) == 0){
            int[] idlist = new int[]{2,5,8,9,16,21};
            for(int i = 0;i < idlist.Length;i++){
			    var tmpsave = CreatOneDailyTask(GameManager.localdata.GetDailyTaskInfo(idlist[i]));
			    GameManager.savedata.SaveDailyTask(tmpsave); 
            }
        }else{
			var tmpInfos = new List<DailyTaskInfo>();
			var tmpInfos2 = new List<DailyTaskInfo>();
			var tmpInfos3 = new List<DailyTaskInfo>();

			for (int i = 0; i < GameManager.localdata.dailytasklist.Count; i++)
			{
                DailyTaskInfo tmpinfo = GameManager.localdata.dailytasklist[i];
                // Counts the levels left across special heroes 1 to 3, capped at 30 each, with a
                // missing hero counting 30. For example, levels 10 and 25 plus one missing hero
                // give 20 + 5 + 30 = 55, so a condition of 60 drops the task.
                if(tmpinfo.type == DailyTaskType.SpecialHeroUpLvTimes){
                    int tmplv = 0;
                    for(int j = 0;j < 3;j++){
                        var tmpsave = GameManager.savedata.GetSpecialHeroSave(j+1);
                        if(tmpsave != null){
                            tmplv+=30 - tmpsave.lv;
                        }else{
                            tmplv+=30;
                        }
                    }
                    if(tmpinfo.GetCondition() > tmplv){
                        continue;
                    }
                }else if(tmpinfo.type == DailyTaskType.TrainTimes){
                    // Counts the sessions still possible across all heroes: ceil((100 - lv) / 6)
                    // each, and 17 for a hero with no save. For example, lv 88 gives 2 and lv 90
                    // gives 1 + 1 = 2.
                    int tmplv = 0;
                    for(int j = 0;j < GameManager.localdata.herolist.Count;j++){
                        var tmpsave = GameManager.savedata.GetHeroSave(GameManager.localdata.herolist[j].id);
                        if(tmpsave != null){
                            tmplv += (100 - tmpsave.lv) / 6;
                            if((100 - tmpsave.lv) % 6 > 0){
                                tmplv++;
                            }
                        }else{
                            tmplv+=17;
                        }
                    }
                    if(tmpinfo.GetCondition() > tmplv){
                        continue;
                    }
                }else if(tmpinfo.type == DailyTaskType.ChallengeDiffOnce){
					// These task types are offered only once the matching guide step flag is
					// nonzero.
					if(GameManager.savedata.account.guide[4] == 0){
						continue;
					}
				}else if(tmpinfo.type == DailyTaskType.CountryVictory || tmpinfo.type == DailyTaskType.CountryMissionSuccessTimes || tmpinfo.type == DailyTaskType.CountryMissionSendTimes){
					if(GameManager.savedata.account.guide[5] == 0){
						continue;
					}
				}
				// Candidates are bucketed by level; any level other than 1 to 3 is never offered.
				if (tmpinfo.lv == 1)
				{
					tmpInfos.Add(tmpinfo);
				}
				else if (tmpinfo.lv == 2)
				{
					tmpInfos2.Add(tmpinfo);
				}
				else if (tmpinfo.lv == 3)
				{
					tmpInfos3.Add(tmpinfo);
				}
			}
			// Picks up to two level-1 tasks at random without repeats; Random.Range with int
			// bounds excludes the upper bound, so index is always valid. A short pool yields fewer
			// tasks.
			for(int i = 0;i<2;i++){
				if(tmpInfos.Count > 0){
					int index = UnityEngine.Random.Range(0, tmpInfos.Count);
					var tmpsave = CreatOneDailyTask(tmpInfos[index]);
					tmpInfos.RemoveAt(index);
					GameManager.savedata.SaveDailyTask(tmpsave);
				}
			}
			// Drops level-2 candidates whose type is already among the saved tasks. The loop walks
			// backwards so that RemoveAt does not skip entries.
			for (int j = tmpInfos2.Count - 1; j >= 0; j--)
			{
				for (int k = 0; k < GameManager.savedata.dailytasksaves.Count; k++)
				{
					if (GameManager.savedata.dailytasksaves[k].GetInfo().type == tmpInfos2[j].type)
					{
						tmpInfos2.RemoveAt(j);
						break;
					}
				}
			}
			for(int i = 0;i<2;i++){
				if (tmpInfos2.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, tmpInfos2.Count);
					var tmpsave = CreatOneDailyTask(tmpInfos2[index]);
					tmpInfos2.RemoveAt(index);
					GameManager.savedata.SaveDailyTask(tmpsave);
				}
			}

			// The same type filter for level 3, now checked against both the level-1 and level-2
			// picks. This gives at most six tasks in total.
			for (int l = tmpInfos3.Count - 1; l >= 0; l--)
			{
				for (int n = 0; n < GameManager.savedata.dailytasksaves.Count; n++)
				{
					if (GameManager.savedata.dailytasksaves[n].GetInfo().type == tmpInfos3[l].type)
					{
						tmpInfos3.RemoveAt(l);
						break;
					}
				}
			}
			for(int i = 0;i<2;i++){
				if (tmpInfos3.Count > 0)
				{
					int index3 = UnityEngine.Random.Range(0, tmpInfos3.Count);
					var tmpsave2 = CreatOneDailyTask(tmpInfos3[index3]);
					tmpInfos3.RemoveAt(index3);
					GameManager.savedata.SaveDailyTask(tmpsave2);
				}
			}
        }
    }

    /// <summary>
    /// Builds an unclaimed save stamped with the current time. The caller must pass it to
    /// SaveDailyTask to persist it.
    /// </summary>
    public DailyTaskSave CreatOneDailyTask(DailyTaskInfo info)
	{
		DailyTaskSave dailyTaskSave = null;
		dailyTaskSave = new DailyTaskSave();
		dailyTaskSave.id = info.id;
		dailyTaskSave.state = 0;
		dailyTaskSave.begintime = DateTime.Now;
		
		return dailyTaskSave;
	}

    public override void Show(bool b)
	{
		// Builds the UI from the dailytask package whenever gcom or transform is null, which
		// covers the first open.
		if (gcom == null || transform == null)
		{
			UIPackage.AddPackage("ui/dailytask");
			GComponent com = UIPackage.CreateObject("dailytask", "DailyTaskPanel").asCom;
			GRoot.inst.AddChild(com);
			Init(com);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen();
            needFirstOpen = false;
		}
		base.Show(b);
		if(b){
			// Each open starts with no remembered task, so RefreshUi does not jump to an old
			// selection.
			oldSaveID = -1;
			UIControlG.GetInstance().addUI(transform.gameObject);
		}else{
			// Hiding unregisters the panel from focus handling, unloads the package and disposes
			// the panel. Hide and reopen rather than reuse widgets after Show(false).
			UIControlG.GetInstance().closeUI(transform.gameObject);
			UIPackage.RemovePackage("ui/dailytask");
			Dispose();
		}
	}
}
