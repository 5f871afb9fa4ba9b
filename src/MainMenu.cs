/*
 * Drives the main menu panel. Show(true) loads the FairyGUI package and calls Init to wire the
 * buttons, the door soldiers, the TVBtnG focus grid and the per-frame hooks. It then replays
 * unlock progress and returns the player to the panel named by backtype. A MonoComponent forwards
 * Update and FixedUpdate, and these run timed work off shared counters: the autosave and login
 * check, red points, scrolling announcements, random hero parades and the send-hero countdown. The
 * "c2" controller records whether the send-hero offer is showing, and several methods read it
 * before acting. Show(false) stops coroutines and the tween, unloads the package and disposes the
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;
using GSDKUnityLib;
using LitJson;
using UnityEngine;

public class MainMenu : GPanelBase
{
	/// <summary>
	/// Created on first use by GetInstance, so every caller reaches the menu through this one
	/// object.
	/// </summary>
	private static MainMenu _instance;

	/// <summary>
	/// RefreshRedPoint turns the settings red point on only while this is true and the button is
	/// active in the hierarchy. SettingBtn clears both the flag and the red point.
	/// </summary>
	public bool saveRedPoint;

	public GObject dailybtn;

	public GObject battlebtn;

	public GObject dicbtn;

	public GObject giftbtn;

	public GObject pubbtn;

	public GObject shopbtn;

	public GObject trainbtn;

	public GObject arenabtn;

	public GObject treasurebtn;

	public GObject bagbtn;

	public GObject specialHerobtn;

	public GObject herobtn;

	public GObject teambtn;

	public GObject countrybtn;

	public GObject mysterybtn;

	public GObject flashSalebtn;

	public GObject taskbtn;

	public GObject settingbtn;

	public TVBtnG settingBtnTV;

	private GObject timeText;

	private GTextField announceText;

	public bool guideBattle;

	/// <summary>
	/// Holds the team's best hero drawn in the "hero01" slot. RandHeroEvent reads the first entry's
	/// roleid so the team parade does not show that hero twice.
	/// </summary>
	private System.Collections.Generic.List<MainHero> mainherolist = new System.Collections.Generic.List<MainHero>();

	public ControlUITVG control;

	/// <summary>
	/// Minutes between automatic saves, compared in doSaveUpdate with the time elapsed since
	/// autoSaveTime.
	/// </summary>
	private int saveSpace = 20;

	/// <summary>
	/// Seconds the player must stay idle on the menu before Update sets the "guideBattle"
	/// controller. OnPanelBack restarts it at 5.
	/// </summary>
	private float guideBattleTimer = 5f;

	/// <summary>
	/// Characters of the current parade. RandHeroEvent disposes and clears them before it builds
	/// the next parade.
	/// </summary>
	private System.Collections.Generic.List<MainHero> heroeventlist = new System.Collections.Generic.List<MainHero>();

	/// <summary>
	/// Seconds of focused menu time between parades. It starts at 20, and RandHeroEvent sets it to
	/// 40 or 80 depending on which parade it chose.
	/// </summary>
	private float checkEventTime = 20f;

	/// <summary>
	/// Announcement countdown. It starts at 3 and counts down while the menu has focus. The value
	/// -20 marks an announcement in progress, and the tween's completion restores
	/// checkAnnounceTimeConst (60).
	/// </summary>
	private float checkAnnounceTime = 3f;

	private int checkAnnounceTimeConst = 60;

	/// <summary>
	/// Stays -1 until the first announcement. That one starts at a random entry, and later ones
	/// cycle on from there.
	/// </summary>
	private int announceIndex = -1;

	private MonoComponent mono;

	/// <summary>
	/// The order is fixed: indices 0–8 are hero, train, bag, dic, shop, gift, specialHero, mystery
	/// and task. SetBtn, SetUnlockProcess and UnlockAni all address buttons by these positions.
	/// </summary>
	public System.Collections.Generic.List<GObject> unlockBtnList = new System.Collections.Generic.List<GObject>();

	/// <summary>
	/// Indices 0–6 are battle, pub, treasure, arena, daily, country and setting. SetUnlockProcess
	/// locks these by index range.
	/// </summary>
	public System.Collections.Generic.List<GComponent> unlockBuildingList = new System.Collections.Generic.List<GComponent>();

	/// <summary>
	/// Tells Show(true) which sub-panel to reopen and which button to focus when the player comes
	/// back to the menu.
	/// </summary>
	public BackMainType backtype = BackMainType.ROOT;

	/// <summary>
	/// Countdown to the next red-point refresh. Update resets it to 3 seconds.
	/// </summary>
	private float timer;

	/// <summary>
	/// Grows only while no guide holds input and this control has key focus, so parades never fire
	/// behind other panels.
	/// </summary>
	private float eventtimer;

	/// <summary>
	/// Starts at 0, so the first Update already runs the autosave check and Login. After that both
	/// repeat every 60 seconds.
	/// </summary>
	private float checkMinuteTime;

	private GTweener announceTween;

	private Coroutine announceCoroutine;

	public bool nowDecorate;

	/// <summary>
	/// Focus grid of 33 slots. The comment in Init traces its layout.
	/// </summary>
	private System.Collections.Generic.List<TVBtnG> btns;

	/// <summary>
	/// Three rows of eleven: btnsCount / 3 is 11, and btnsCount / 3 * 2 is 22, the first index of
	/// the bottom bar. Appoint values and ChangeChooseBtn(int) are given 1-based positions, so
	/// position p means btns[p - 1].
	/// </summary>
	private int btnsCount = 33;

	private GGraph doorManLeft;

	private GGraph doorManRight;

	/// <summary>
	/// Creates the menu on first call. Init does not run here; Show(true) runs it when gcom or
	/// transform is null.
	/// </summary>
	public static MainMenu GetInstance()
	{
		if (MainMenu._instance == null)
		{
			MainMenu._instance = new MainMenu();
		}
		return MainMenu._instance;
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
		// The ControlUITVG added to the view's GameObject holds focus for this panel. The close
		// button becomes its back button, so pressing back runs Quit.
		this.control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject closeBtn = c.GetChild("CloseBtn");
		closeBtn.onClick.Add(new EventCallback0(this.Quit));
		this.control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
		// The announcement text sits three components deep. ShowAnnounce writes to this field and
		// scrolls it.
		this.announceText = c.GetChild("announce").asCom.GetChild("n4").asCom.GetChild("title").asTextField;
		this.doorManLeft = c.GetChild("doorManLeft").asGraph;
		this.doorManRight = c.GetChild("doorManRight").asGraph;
		// Two copies of the same soldier prefab flank the door. For each copy, the "skeleton"
		// child is wrapped in a GoWrapper inside its graph holder, and only after that is the
		// instantiated root destroyed.
		GameObject leftObject = UnityEngine.Object.Instantiate(Resources.Load("sgry/soldier02")) as GameObject;
		SkeletonAnimation leftSoldier = leftObject.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
		leftSoldier.transform.localScale = new Vector3(150f, 150f, 150f);
		leftSoldier.state.SetAnimation(0, "idle", true);
		leftSoldier.timeScale = 0.5f;
		GoWrapper leftWrapper = new GoWrapper(leftSoldier.gameObject);
		this.doorManLeft.SetNativeObject(leftWrapper);
		UnityEngine.Object.Destroy(leftObject);
		GameObject rightObject = UnityEngine.Object.Instantiate(Resources.Load("sgry/soldier02")) as GameObject;
		SkeletonAnimation rightSoldier = rightObject.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
		// The negative x scale mirrors the right soldier so the pair face each other.
		rightSoldier.transform.localScale = new Vector3(-150f, 150f, 150f);
		rightSoldier.state.SetAnimation(0, "idle", true);
		// DefaultMix is set on the skeleton data asset that both soldiers load from the same path.
		// A 0.25 s crossfade therefore applies when either soldier switches between idle and
		// victory.
		rightSoldier.skeletonDataAsset.GetAnimationStateData().DefaultMix = 0.25f;
		rightSoldier.timeScale = 0.5f;
		GoWrapper rightWrapper = new GoWrapper(rightSoldier.gameObject);
		this.doorManRight.SetNativeObject(rightWrapper);
		UnityEngine.Object.Destroy(rightObject);
		leftSoldier.Reset();
		rightSoldier.Reset();
		GList btnList = c.GetChild("btnList").asList;
		// With foldInvisibleItems set, the list closes the gaps left by buttons that
		// SetUnlockProcess and SetBtn hide. The fixed child indices below decide which button is
		// which.
		btnList.foldInvisibleItems = true;
		this.giftbtn = btnList.GetChildAt(0);
		this.mysterybtn = btnList.GetChildAt(1);
		this.specialHerobtn = btnList.GetChildAt(2);
		this.bagbtn = btnList.GetChildAt(3);
		this.herobtn = btnList.GetChildAt(4);
		this.teambtn = btnList.GetChildAt(5);
		this.trainbtn = btnList.GetChildAt(6);
		this.taskbtn = btnList.GetChildAt(7);
		this.dicbtn = btnList.GetChildAt(8);
		this.shopbtn = btnList.GetChildAt(9);
		// unlockBtnList uses a different order from the list's child order; its field comment
		// gives that order.
		this.unlockBtnList.Clear();
		this.unlockBtnList.Add(this.herobtn);
		this.unlockBtnList.Add(this.trainbtn);
		this.unlockBtnList.Add(this.bagbtn);
		this.unlockBtnList.Add(this.dicbtn);
		this.unlockBtnList.Add(this.shopbtn);
		this.unlockBtnList.Add(this.giftbtn);
		this.unlockBtnList.Add(this.specialHerobtn);
		this.unlockBtnList.Add(this.mysterybtn);
		this.unlockBtnList.Add(this.taskbtn);
		this.dailybtn = c.GetChild("DailyBtn");
		this.battlebtn = c.GetChild("BattleBtn");
		this.pubbtn = c.GetChild("PubBtn");
		this.arenabtn = c.GetChild("ArenaBtn");
		this.treasurebtn = c.GetChild("TreasureBtn");
		this.countrybtn = c.GetChild("CountryBtn");
		this.settingbtn = c.GetChild("SettingBtn");
		this.unlockBuildingList.Clear();
		this.unlockBuildingList.Add(this.battlebtn.asCom);
		this.unlockBuildingList.Add(this.pubbtn.asCom);
		this.unlockBuildingList.Add(this.treasurebtn.asCom);
		this.unlockBuildingList.Add(this.arenabtn.asCom);
		this.unlockBuildingList.Add(this.dailybtn.asCom);
		this.unlockBuildingList.Add(this.countrybtn.asCom);
		this.unlockBuildingList.Add(this.settingbtn.asCom);
		GObject testBtn = c.GetChild("TestBtn");
		this.flashSalebtn = c.GetChild("FlashSaleBtn");
		this.timeText = this.flashSalebtn.asCom.GetChild("timeLeft");
		this.dailybtn.onClick.Add(new EventCallback0(this.DailyBtn));
		this.battlebtn.onClick.Add(new EventCallback0(this.BattleBtn));
		this.giftbtn.onClick.Add(new EventCallback0(this.GiftBtn));
		this.dicbtn.onClick.Add(new EventCallback0(this.DicBtn));
		this.pubbtn.onClick.Add(new EventCallback0(this.PubBtn));
		this.shopbtn.onClick.Add(new EventCallback0(this.ShopBtn));
		this.trainbtn.onClick.Add(new EventCallback0(this.TrainBtn));
		this.arenabtn.onClick.Add(new EventCallback0(this.ArenaBtn));
		this.treasurebtn.onClick.Add(new EventCallback0(this.TreasureBtn));
		this.taskbtn.onClick.Add(new EventCallback0(this.TaskBtn));
		this.bagbtn.onClick.Add(new EventCallback0(this.BagBtn));
		this.specialHerobtn.onClick.Add(new EventCallback0(this.SpecialHeroBtn));
		// The test button is wired and focusable only when the game type is not Normal. In Normal
		// games it is hidden and its focus slot goes to the daily button.
		if (GameManager.GetInstance().gameType != GameType.Normal)
		{
			testBtn.onClick.Add(new EventCallback0(this.TestBtn));
		}
		else
		{
			testBtn.visible = false;
		}
		this.mysterybtn.onClick.Add(new EventCallback0(this.MysteryBtn));
		this.flashSalebtn.onClick.Add(new EventCallback0(this.FlashSaleBtn));
		this.herobtn.onClick.Add(new EventCallback0(this.HeroBtn));
		this.teambtn.onClick.Add(new EventCallback0(this.TeamBtn));
		this.countrybtn.onClick.Add(new EventCallback0(this.CountryBtn));
		// Each Add fills one slot, so a building added several times fills several slots. Row one
		// (indices 0–10) is settings, country ×5, daily ×4, then test or daily. Row two (11–21) is
		// arena ×3, treasure ×3, pub ×2, battle ×3. Row three (22–32) is flash sale, gift,
		// mystery, specialHero, bag, hero, team, train, task, dic, shop.
		this.btns = new System.Collections.Generic.List<TVBtnG>();
		this.settingBtnTV = UIManager.GetInstance().AddTvBtnG(this.settingbtn);
		this.btns.Add(this.settingBtnTV);
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.countrybtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.countrybtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.countrybtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.countrybtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.countrybtn));
		// Pressing down from country leads to position 15, which is btns[14], the first treasure
		// slot.
		UIManager.GetInstance().AddTvBtnG(this.countrybtn).AppointDownBtn = this.btnsCount / 3 + 4;
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.dailybtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.dailybtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.dailybtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.dailybtn));
		if (GameManager.GetInstance().gameType != GameType.Normal)
		{
			this.btns.Add(UIManager.GetInstance().AddTvBtnG(testBtn));
			UIManager.GetInstance().AddTvBtnG(testBtn).noAniFlag = true;
		}
		else
		{
			this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.dailybtn));
			// In Normal games daily's right neighbour is position 20 (btns[19], battle). Its down
			// neighbour is position 18 (btns[17], pub).
			UIManager.GetInstance().AddTvBtnG(this.dailybtn).AppointRightBtn = this.btnsCount / 3 + 9;
			UIManager.GetInstance().AddTvBtnG(this.dailybtn).AppointDownBtn = this.btnsCount / 3 + 7;
		}
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.arenabtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.arenabtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.arenabtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.treasurebtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.treasurebtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.treasurebtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.pubbtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.pubbtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.battlebtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.battlebtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.battlebtn));
		// While the battle button holds focus, both door soldiers loop "victory". When it loses
		// focus, they return to "idle".
		UIManager.GetInstance().AddTvBtnG(this.battlebtn).tvonchoose = delegate
		{
			leftSoldier.state.SetAnimation(0, "victory", true);
			rightSoldier.state.SetAnimation(0, "victory", true);
		};
		UIManager.GetInstance().AddTvBtnG(this.battlebtn).tvchoosefalse = delegate
		{
			leftSoldier.state.SetAnimation(0, "idle", true);
			rightSoldier.state.SetAnimation(0, "idle", true);
		};
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.flashSalebtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.giftbtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.mysterybtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.specialHerobtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.bagbtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.herobtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.teambtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.trainbtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.taskbtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.dicbtn));
		this.btns.Add(UIManager.GetInstance().AddTvBtnG(this.shopbtn));
		this.control.refreshButtonsTable(this.btns, this.btnsCount, 11, 0, 9, 1);
		UIManager.GetInstance().AddBtnChooseFx(this.settingbtn, "mainchoose4", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.countrybtn, "mainchoose3", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.arenabtn, "mainchoose3", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.treasurebtn, "mainchoose3", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.pubbtn, "mainchoose3", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.battlebtn, "mainchoose3", "fx");
		// Battle is the only button given two choose effects: "fx" and "fx2".
		UIManager.GetInstance().AddBtnChooseFx(this.battlebtn, "mainchoose2", "fx2");
		UIManager.GetInstance().AddBtnChooseFx(this.dailybtn, "mainchoose3", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.flashSalebtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.giftbtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.mysterybtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.specialHerobtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.bagbtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.herobtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.teambtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.trainbtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.dicbtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.shopbtn, "mainchoose", "fx");
		UIManager.GetInstance().AddBtnChooseFx(this.taskbtn, "mainchoose", "fx");
		// The account bar is registered in UIManager.accountlist, so the RefreshAccount call in
		// OnPanelBack updates it too.
		AccountUI accountUI = new AccountUI();
		accountUI.Init(this.gcom.GetChild("account").asCom);
		accountUI.SetControllerState("c1", 1);
		UIManager.GetInstance().accountlist.Add(accountUI);
		accountUI.Refresh();
		// The panel gets its per-frame calls through this MonoComponent. SendHeroWait and
		// ShowUnlockSave also run on it, and Show(false) ends them with StopAllCoroutines.
		this.mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
		this.mono.OnUpdate = delegate()
		{
			this.Update();
		};
		this.mono.OnFixedUpdate = delegate()
		{
			this.FixedUpdate();
		};
		// OnPanelBack is reachable through the control's onPanelBack callback as well as the
		// direct call in Show(true).
		this.control.onPanelBack = delegate()
		{
			this.OnPanelBack();
		};
		// The id stays 0 when GetTeamBest returns null. Any id above 0 gets a MainHero in
		// "hero01"; otherwise that slot is hidden.
		int bestHeroId = 0;
		if (GameManager.GetInstance().GetTeamBest() != null)
		{
			bestHeroId = GameManager.GetInstance().GetTeamBest().id;
		}
		if (bestHeroId > 0)
		{
			MainHero mainHero = new MainHero();
			mainHero.Init(bestHeroId, this.gcom.GetChild("hero01").asGraph);
			this.mainherolist.Add(mainHero);
		}
		else
		{
			this.gcom.GetChild("hero01").visible = false;
		}
		c.GetChild("SettingBtn").onClick.Add(new EventCallback0(this.SettingBtn));
	}

	/// <summary>
	/// Replaces the current parade using a roll from 0 to 99. Below 30 gives an unused hero with
	/// four soldiers, 30–59 gives every special hero, 60–89 gives the team minus the best hero, and
	/// 90–99 gives nothing. The roll is tested before appoint, so a roll of 10 with appoint 2 still
	/// takes the first branch. Update always passes 0.
	/// </summary>
	private void RandHeroEvent(int appoint)
	{
		for (int i = 0; i < this.heroeventlist.Count; i++)
		{
			this.heroeventlist[i].Dispose();
		}
		this.heroeventlist.Clear();
		// The first two branches always set checkEventTime, even when their lists are empty. A
		// roll of 90–99, or a team of two or fewer, leaves the previous interval in place.
		int roll = UnityEngine.Random.Range(0, 100);
		MainHero mainHero = new MainHero();
		if (roll < 30 || appoint == 1)
		{
			System.Collections.Generic.List<int> unUsedHeroList = GameManager.GetInstance().GetUnUsedHeroList();
			if (unUsedHeroList.Count > 0)
			{
				int id = unUsedHeroList[UnityEngine.Random.Range(0, unUsedHeroList.Count)];
				HeroInfo heroInfo = GameManager.localdata.GetHeroInfo(id);
				mainHero = new MainHero();
				// Parade members spawn at negative x and y 554. They are inserted just above
				// "hero01" in draw order.
				mainHero.Init(UnityEngine.Resources.Load("sgry/hero0" + heroInfo.id) as GameObject, Vector3.one * 75f, new Vector3(-150f, 554f, 0f), 1300, this.gcom.GetChildIndex(this.gcom.GetChild("hero01")) + 1, MainHeroType.RUNHERO, 0);
				this.heroeventlist.Add(mainHero);
				// The four soldiers trail the hero at x −250, −285, −320 and −355, each passed its
				// place 1–4.
				for (int i = 0; i < 4; i++)
				{
					mainHero = new MainHero();
					mainHero.Init(UnityEngine.Resources.Load("sgry/soldier0" + heroInfo.soldierid) as GameObject, Vector3.one * 105f, new Vector3((float)(-250 - i * 35), 554f, 0f), 1300, this.gcom.GetChildIndex(this.gcom.GetChild("hero01")) + 1, MainHeroType.RUNSOLDIER, i + 1);
					this.heroeventlist.Add(mainHero);
				}
			}
			this.checkEventTime = 40f;
		}
		else if (roll < 60 || appoint == 2)
		{
			for (int j = 0; j < GameManager.savedata.specialherolist.Count; j++)
			{
				int id2 = GameManager.GetInstance().GetSpecialHeroID(GameManager.savedata.specialherolist[j].step);
				mainHero = new MainHero();
				// Special heroes line up 100 apart: x −150, −250 and −350 for the first three.
				mainHero.Init(UnityEngine.Resources.Load("sgry/hero0" + id2) as GameObject, Vector3.one * 100f, new Vector3((float)(-150 - j * 100), 554f, 0f), 1300, this.gcom.GetChildIndex(this.gcom.GetChild("hero01")) + 1, MainHeroType.RUNSPECIAL, 0);
				this.heroeventlist.Add(mainHero);
			}
			this.checkEventTime = 80f;
		}
		else if (roll < 90 || appoint == 3)
		{
			// Slots holding 0 or the best hero's roleid are skipped. placed counts only heroes
			// actually added, so positions stay packed at −150, −250 and so on.
			if (GameManager.savedata.GetTeamCount() > 2)
			{
				int placed = 0;
				int roleid = 0;
				if (this.mainherolist.Count > 0)
				{
					roleid = this.mainherolist[0].roleid;
				}
				for (int k = 0; k < GameManager.savedata.account.teamlist.Count; k++)
				{
					if (GameManager.savedata.account.teamlist[k] > 0 && GameManager.savedata.account.teamlist[k] != roleid)
					{
						mainHero = new MainHero();
						mainHero.Init(UnityEngine.Resources.Load("sgry/hero0" + GameManager.savedata.account.teamlist[k]) as GameObject, Vector3.one * 75f, new Vector3((float)(-150 - placed * 100), 554f, 0f), 1300, this.gcom.GetChildIndex(this.gcom.GetChild("hero01")) + 1, MainHeroType.DONOTHING, 0);
						this.heroeventlist.Add(mainHero);
						placed++;
					}
				}
				this.checkEventTime = 40f;
			}
		}
	}

	/// <summary>
	/// Runs on return to the menu and from Show(true). It sets "c3", resets the battle hint timer,
	/// and refreshes red points and the account bar. It then takes one of four branches: advance
	/// guide 0 from 4 to 5, advance guide 2 from 3 to 4, replay a pending send-hero offer, or show
	/// the menu and the save unlock.
	/// </summary>
	public void OnPanelBack()
	{
		// "c3" goes to 1 while the offer is up ("c2" = 1) and the task button is visible. It goes
		// back to 0 only while the menu is hidden.
		if (this.taskbtn.visible && this.GetControllerIndex("c2") == 1)
		{
			this.SetControllerState("c3", 1);
		}
		else if (!this.gcom.visible)
		{
			this.SetControllerState("c3", 0);
		}
		this.guideBattleTimer = 5f;
		this.RefreshRedPoint();
		if (UIManager.GetInstance())
		{
			UIManager.GetInstance().RefreshAccount();
		}
		// Both guide advances apply only when backtype is ROOT. SetUnlockProcess reveals what the
		// new step opens before CheckGuide runs.
		if (this.backtype == BackMainType.ROOT && GameManager.savedata.account.guide[0] == 4)
		{
			GameManager.savedata.account.guide[0] = 5;
			this.SetUnlockProcess();
			GameManager.GetInstance().CheckGuide();
			this.gcom.visible = true;
		}
		else if (this.backtype == BackMainType.ROOT && GameManager.savedata.account.guide[2] == 3 && this.backtype != BackMainType.Equip)
		{
			GameManager.savedata.account.guide[2] = 4;
			this.SetUnlockProcess();
			GameManager.GetInstance().CheckGuide();
			this.gcom.visible = true;
		}
		else if (!this.gcom.visible && !UIControlG.IsOnGuideControl && UIControlG.NowShowControlUITV == this.control && UIControlG.CanResponseKeyControlUITV && int.Parse(GameManager.savedata.GetAction("sendherotoday")) == 1 && int.Parse(GameManager.savedata.GetAction("sendherocount")) != 0 && this.GetControllerIndex("c2") == 0)
		{
			this.gcom.visible = true;
			this.mono.StartCoroutine(this.SendHeroWait());
		}
		else
		{
			this.gcom.visible = true;
			// While saveUnlock equals 1, this branch starts the save unlock every time it runs.
			// The unlock's completion passes 2 to UpdateSaveUnlock.
			if (GameManager.savedata.account.saveUnlock == 1)
			{
				this.mono.StartCoroutine(this.ShowUnlockSave());
			}
		}
	}

	/// <summary>
	/// Waits for two end-of-frame points, then checks visibility, guide, focus and key state again,
	/// since any of them may change in between. Only then does it call SendHeroAction.
	/// </summary>
	private System.Collections.IEnumerator SendHeroWait()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (this.gcom.visible && !UIControlG.IsOnGuideControl && UIControlG.NowShowControlUITV == this.control && UIControlG.CanResponseKeyControlUITV)
		{
			this.SendHeroAction();
		}
		yield break;
	}

	/// <summary>
	/// Uses the same two-frame wait and recheck as SendHeroWait, then plays the save unlock. If the
	/// check fails nothing is recorded, so a later OnPanelBack tries again.
	/// </summary>
	private System.Collections.IEnumerator ShowUnlockSave()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (this.gcom.visible && !UIControlG.IsOnGuideControl && UIControlG.NowShowControlUITV == this.control && UIControlG.CanResponseKeyControlUITV)
		{
			UnlockBuildingPanel.GetInstance().Unlock(UnlockBuildingType.Save, null, delegate
			{
				GameManager.savedata.UpdateSaveUnlock(2);
			});
		}
		yield break;
	}

	/// <summary>
	/// Sets "c2" from saved actions. When "canshow" is "1", the offer is forced off. Otherwise the
	/// offer shows if under 30 minutes have passed since "sendherodate". If neither holds, "c2"
	/// keeps its state.
	/// </summary>
	private void SetFlashSale()
	{
		if (GameManager.savedata.GetAction("canshow").Equals("1"))
		{
			this.SetControllerState("c2", 0);
		}
		else
		{
			// Remaining time is sendherodate plus 30 minutes minus now. For example, a date 10
			// minutes ago leaves 20 minutes, which is positive.
			TimeSpan timeSpan = DateTime.Parse(GameManager.savedata.GetAction("sendherodate")).Add(TimeSpan.FromMinutes(30.0)) - DateTime.Now;
			if (timeSpan.TotalSeconds > 0.0)
			{
				this.SetControllerState("c2", 1);
			}
		}
	}

	/// <summary>
	/// Ticks the send-hero countdown while the offer shows. On expiry it hides the offer and
	/// rebuilds links with SetBtn. If focus was on the offer or its panel is open, focus moves to
	/// the first active bottom-bar button after it.
	/// </summary>
	private void FixedUpdate()
	{
		if (this.GetController("c2").selectedIndex == 1 && !GameManager.savedata.GetAction("sendherodate").Equals("0"))
		{
			TimeSpan timeSpan = DateTime.Parse(GameManager.savedata.GetAction("sendherodate")).Add(TimeSpan.FromMinutes(30.0)) - DateTime.Now;
			if (timeSpan.TotalSeconds < 0.0)
			{
				this.SetControllerState("c2", 0);
				this.SetBtn();
				if (this.control.nowBtn == this.flashSalebtn.displayObject.gameObject.GetComponent<TVBtnG>() || (SendHeroPanel.GetInstance().gcom != null && SendHeroPanel.GetInstance().gcom.visible))
				{
					// The loop starts at index 23, the slot after flash sale. ChangeChooseBtn
					// receives the 1-based position i + 1.
					for (int i = this.btnsCount / 3 * 2 + 1; i < this.btnsCount; i++)
					{
						if (this.btns[i].gameObject.activeSelf)
						{
							this.control.ChangeChooseBtn(i + 1);
							break;
						}
					}
				}
			}
			else
			{
				// Each part is padded to two digits, so 19 minutes 5 seconds left shows as
				// 00:19:05 between the color tags.
				this.timeText.text = string.Concat(new string[]
				{
					"[color=#FFFFFF,#FFD500]",
					(timeSpan.Hours < 10) ? ("0" + timeSpan.Hours) : (string.Empty + timeSpan.Hours),
					":",
					(timeSpan.Minutes < 10) ? ("0" + timeSpan.Minutes) : (string.Empty + timeSpan.Minutes),
					":",
					(timeSpan.Seconds < 10) ? ("0" + timeSpan.Seconds) : (string.Empty + timeSpan.Seconds),
					"[/color]"
				});
			}
		}
	}

	/// <summary>
	/// The first call picks a random start in AnnounceList; later calls step forward and wrap, so
	/// with three entries index 2 becomes 0. CheckAnnounce starts announcements only when the list
	/// is non-empty.
	/// </summary>
	private void SetAnnounceIndex()
	{
		if (this.announceIndex == -1)
		{
			this.announceIndex = UnityEngine.Random.Range(0, GameManager.GetInstance().AnnounceList.Count);
		}
		else
		{
			this.announceIndex++;
			if (this.announceIndex >= GameManager.GetInstance().AnnounceList.Count)
			{
				this.announceIndex = 0;
			}
		}
	}

	/// <summary>
	/// Sets the text and waits until the menu is visible. It shows the banner for 3 seconds, then
	/// slides the text left by its own width at 80 pixels per second, so a 400-pixel text takes 5
	/// seconds. The tween's completion hides the banner and restarts the 60-second countdown.
	/// </summary>
	private System.Collections.IEnumerator ShowAnnounce()
	{
		this.SetAnnounceIndex();
		this.announceText.text = GameManager.GetInstance().AnnounceList[this.announceIndex];
		do
		{
			yield return new WaitForEndOfFrame();
		}
		while (!this.gcom.visible);
		this.SetControllerState("announce", 1);
		yield return new WaitForSeconds(3f);
		this.announceTween = this.announceText.TweenMoveX(-this.announceText.width, this.announceText.width / 80f).SetEase(EaseType.Linear).OnComplete(delegate()
		{
			this.SetControllerState("announce", 0);
			this.checkAnnounceTime = (float)this.checkAnnounceTimeConst;
		});
		yield break;
	}

	/// <summary>
	/// checkAnnounceTime works as a state machine. At 0 or above, it counts down only while this
	/// control has focus. Once it falls just below 0 (above −10), it is set to −20 and one
	/// ShowAnnounce starts. At −20 nothing happens until the tween completes or Show(false) resets
	/// it.
	/// </summary>
	private void CheckAnnounce()
	{
		if (GameManager.GetInstance().AnnounceList.Count > 0)
		{
			if (this.checkAnnounceTime >= 0f && UIControlG.NowShowControlUITV == this.control)
			{
				this.checkAnnounceTime -= Time.deltaTime;
			}
			else if (this.checkAnnounceTime < 0f && this.checkAnnounceTime > -10f)
			{
				this.checkAnnounceTime = -20f;
				// The coroutine runs on GameManager rather than mono, so Show(false) has to stop
				// it separately through announceCoroutine.
				this.announceCoroutine = GameManager.GetInstance().StartCoroutine(this.ShowAnnounce());
			}
		}
	}

	/// <summary>
	/// Saves when the player has paid, a save account and id are set, and at least saveSpace (20)
	/// minutes have passed since autoSaveTime. SaveGame repeats the first two checks.
	/// </summary>
	private void doSaveUpdate()
	{
		if (int.Parse(GameManager.savedata.GetAction("pay")) == 0)
		{
			return;
		}
		if (GameManager.savedata.account.saveaccount == "0" || GameManager.savedata.account.saveid == 0)
		{
			return;
		}
		if ((DateTime.Now - GameManager.savedata.account.autoSaveTime).TotalMinutes >= (double)this.saveSpace)
		{
			this.SaveGame();
		}
	}

	public void SaveGame()
	{
		if (int.Parse(GameManager.savedata.GetAction("pay")) == 0)
		{
			return;
		}
		if (GameManager.savedata.account.saveaccount == "0" || GameManager.savedata.account.saveid == 0)
		{
			return;
		}
		// The callback ignores a result equal to "Error". Otherwise it parses the JSON, logs
		// success when "status" is 0 and logs the status code otherwise.
		ServerSaveData.GetInstance().UpdateSaveData(delegate(string result)
		{
			if (!result.Equals("Error"))
			{
				Debug.Log("存档时间：" + DateTime.Now.ToString());
				JsonData jsonData = JsonMapper.ToObject(result);
				if ((int)jsonData["status"] == 0)
				{
					Debug.Log("存档成功！");
				}
				else
				{
					Debug.LogError("存档失败！错误码：" + (int)jsonData["status"]);
				}
			}
		});
	}

	/// <summary>
	/// Per-frame work, with each timer running on its own. The minute check also calls Login, and
	/// the red-point pass also refreshes TrainPanel. The parade fires once eventtimer passes
	/// checkEventTime, and then eventtimer restarts at 0.
	/// </summary>
	private void Update()
	{
		this.checkMinuteTime -= Time.deltaTime;
		if (this.checkMinuteTime < 0f)
		{
			this.checkMinuteTime = 60f;
			this.doSaveUpdate();
			GameManager.savedata.Login();
		}
		this.CheckAnnounce();
		this.timer -= Time.deltaTime;
		if (this.timer < 0f)
		{
			TrainPanel.GetInstance().RefreshRedPoint();
			this.RefreshRedPoint();
			this.timer = 3f;
		}
		if (!UIControlG.IsOnGuideControl && UIControlG.NowShowControlUITV == this.control && UIControlG.CanResponseKeyControlUITV)
		{
			this.eventtimer += Time.deltaTime;
		}
		if (this.eventtimer > this.checkEventTime)
		{
			this.RandHeroEvent(0);
			this.eventtimer = 0f;
		}
		// The battle hint counts down only while guide 0 is past 5 and NewLevelID is below 7, and
		// only while the hint is still off.
		if (!UIControlG.IsOnGuideControl && UIControlG.NowShowControlUITV == this.control && this.GetControllerIndex("guideBattle") == 0 && GameManager.savedata.account.guide[0] > 5 && GameManager.savedata.NewLevelID < 7)
		{
			this.guideBattleTimer -= Time.deltaTime;
			if (this.guideBattleTimer <= 0f)
			{
				this.SetControllerState("guideBattle", 1);
			}
		}
	}

	/// <summary>
	/// If GSDK offers its own exit dialog, the game uses it and quits only when that dialog reports
	/// true. Otherwise a local notice quits on confirm, with the default choice taken from
	/// PlatformConfig.isQuitDefaultNo.
	/// </summary>
	private void Quit()
	{
		if (GSDK.Instance.hasPlatformExitGame())
		{
			GSDK.Instance.platformExitGame(delegate(bool exit)
			{
				if (exit)
				{
					GameManager.GetInstance().QuitGame();
				}
			});
		}
		else
		{
			NoticePanel.GetInstance().Refresh("是否退出游戏？", true, delegate
			{
				GameManager.GetInstance().QuitGame();
			}, PlatformConfig.isQuitDefaultNo(), false, null);
		}
	}

	/// <summary>
	/// Returns true when a special hero can advance a step with materials the player owns. A
	/// missing save or step 3 gives false. Otherwise lv must be a multiple of 10 with lv / 10 + 1
	/// above step. For example, lv 20 at step 2 gives 3 &gt; 2, so step 2's material count is
	/// checked, while lv 15 fails. The local table is indexed by id − 1.
	/// </summary>
	public bool SpecialHeroRedPoint(int specialHeroId)
	{
		SpecialHeroSave specialHeroSave = GameManager.savedata.GetSpecialHeroSave(specialHeroId);
		if (specialHeroSave == null || specialHeroSave.step == 3)
		{
			return false;
		}
		if (specialHeroSave.lv % 10 == 0 && specialHeroSave.lv / 10 + 1 > specialHeroSave.step)
		{
			int materialID = GameManager.localdata.specialherolist[specialHeroId - 1].GetMaterialID(specialHeroSave.step);
			int materialNum = GameManager.localdata.specialherolist[specialHeroId - 1].GetMaterialNum(specialHeroSave.step);
			MaterialInfo materialById = GameManager.localdata.GetMaterialById(materialID);
			int ownedCount = 0;
			if (GameManager.savedata.GetMaterialSave(materialID) != null)
			{
				ownedCount = GameManager.savedata.GetMaterialSave(materialID).count;
			}
			if (ownedCount >= materialNum)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs once guide 2 has reached 3. It lights the hero red point when an item has host 0 and
	/// some team slot's hero has no equipment. Only the first such item is examined, because the
	/// outer loop stops after it. The result goes to HeroPanel when its transform exists.
	/// </summary>
	public void RefreshHeroRedPoint()
	{
		if (GameManager.savedata.account.guide[2] >= 3)
		{
			this.herobtn.asCom.GetController("redpoint").selectedIndex = 0;
			bool hasFreeEquip = false;
			System.Collections.Generic.List<EquipSave> equipSaveList = GameManager.savedata.GetEquipSaveList();
			for (int i = 0; i < equipSaveList.Count; i++)
			{
				if (equipSaveList[i].host == 0)
				{
					for (int j = 0; j < GameManager.savedata.account.teamlist.Count; j++)
					{
						if (GameManager.savedata.GetEquipSaveByHero(GameManager.savedata.account.teamlist[j]) == null)
						{
							this.herobtn.asCom.GetController("redpoint").selectedIndex = 1;
							hasFreeEquip = true;
							break;
						}
					}
					break;
				}
			}
			if (HeroPanel.GetInstance().transform != null)
			{
				HeroPanel.GetInstance().RefreshEquipRedpoint(hasFreeEquip);
			}
		}
	}

	/// <summary>
	/// Update calls this every 3 seconds. Bag, special hero, country, team and task are each
	/// switched on or off every time. The settings point is only switched on here; SettingBtn
	/// clears it.
	/// </summary>
	public void RefreshRedPoint()
	{
		if (this.settingbtn != null && this.settingbtn.displayObject.gameObject.activeInHierarchy && this.saveRedPoint)
		{
			this.settingbtn.asCom.GetController("redpoint").selectedIndex = 1;
		}
		if (GameManager.savedata.hasChest() || BagPanel.GetInstance().equipPieceRedPoint || BagPanel.GetInstance().heroPieceRedPoint)
		{
			this.bagbtn.asCom.GetController("redpoint").selectedIndex = 1;
		}
		else
		{
			this.bagbtn.asCom.GetController("redpoint").selectedIndex = 0;
		}
		this.specialHerobtn.asCom.GetController("redpoint").selectedIndex = 0;
		// Special hero ids 1–3 are checked; the first one able to advance lights the point.
		for (int i = 1; i < 4; i++)
		{
			if (this.SpecialHeroRedPoint(i))
			{
				this.specialHerobtn.asCom.GetController("redpoint").selectedIndex = 1;
				break;
			}
		}
		// Country is lit while guide 5 has started and guide 8 is below 3, or when CountryPanel
		// reports a mine or mission red point.
		if ((GameManager.savedata.account.guide[8] < 3 && GameManager.savedata.account.guide[5] > 0) || CountryPanel.GetInstance().RefreshMineRedPointOut() || CountryPanel.GetInstance().RefreshMissionredpoint())
		{
			this.countrybtn.asCom.GetController("redpoint").selectedIndex = 1;
		}
		else
		{
			this.countrybtn.asCom.GetController("redpoint").selectedIndex = 0;
		}
		if (GameManager.GetInstance().GetTeamRedPoint())
		{
			this.teambtn.asCom.GetController("redpoint").selectedIndex = 1;
		}
		else
		{
			this.teambtn.asCom.GetController("redpoint").selectedIndex = 0;
		}
		// Task has three states: 2 before the daily task panel's first open, 1 for a finished task
		// or a lucky-draw box, and 0 otherwise.
		if (DailyTaskPanel.GetInstance().needFirstOpen)
		{
			this.taskbtn.asCom.GetController("redpoint").selectedIndex = 2;
		}
		else if (DailyTaskPanel.GetInstance().hasDailyTaskFinish() || DailyTaskPanel.GetInstance().hasLuckDrawBoxRedPoint())
		{
			this.taskbtn.asCom.GetController("redpoint").selectedIndex = 1;
		}
		else
		{
			this.taskbtn.asCom.GetController("redpoint").selectedIndex = 0;
		}
	}

	/// <summary>
	/// Settings opens when a save account and id are set or the player has paid. Otherwise only a
	/// notice is shown.
	/// </summary>
	private void SettingBtn()
	{
		if ((GameManager.savedata.account.saveaccount != "0" && GameManager.savedata.account.saveid != 0) || int.Parse(GameManager.savedata.GetAction("pay")) != 0)
		{
			SettingPanel.GetInstance().Show(true);
			this.settingbtn.asCom.GetController("redpoint").selectedIndex = 0;
			this.saveRedPoint = false;
		}
		else
		{
			NoticePanel.GetInstance().Refresh("充值任意金额开启存档功能!", false, null, false, false, null);
		}
	}

	/// <summary>
	/// A "lock" index of 0 means unlocked, as SetUnlockProcess sets it. A locked building shows a
	/// notice built by GetUnlockTips instead of opening.
	/// </summary>
	private void CountryBtn()
	{
		if (this.countrybtn.asCom.GetController("lock").selectedIndex == 0)
		{
			CountryPanel.GetInstance().Open(true, true);
		}
		else
		{
			NoticePanel.GetInstance().Refresh(GameManager.GetInstance().GetUnlockTips(UnlockModelType.Bag, UnlockBuildingType.Country, true), false, null, false, false, null);
		}
	}

	/// <summary>
	/// Hides the choose marker before opening the panel; SpecialHeroBtn does the same.
	/// </summary>
	public void TrainBtn()
	{
		this.control.showChooseBtn(false);
		TrainPanel.GetInstance().Show(true);
	}

	private void ShopBtn()
	{
		ShopPanel.GetInstance().Show(true);
	}

	public void PubBtn()
	{
		if (this.pubbtn.asCom.GetController("lock").selectedIndex == 0)
		{
			PubPanel.GetInstance().Show(true);
		}
		else
		{
			NoticePanel.GetInstance().Refresh("酒馆未开启！", false, null, false, false, null);
		}
	}

	public void TeamBtn()
	{
		TeamPanel.GetInstance().Show(true);
	}

	public void HeroBtn()
	{
		HeroPanel.GetInstance().Open(0, false, false);
	}

	private void FlashSaleBtn()
	{
		SendHeroPanel.GetInstance().Show(true);
	}

	private void MysteryBtn()
	{
		MysteryPanel.GetInstance().Show(true);
	}

	private void TestBtn()
	{
		TestPanel.GetInstance().Show(true);
	}

	private void BagBtn()
	{
		BagPanel.GetInstance().Open();
	}

	public void SpecialHeroBtn()
	{
		this.control.showChooseBtn(false);
		SpecialHeroPanel.GetInstance().Open();
	}

	public void TaskBtn()
	{
		DailyTaskPanel.GetInstance().Open();
	}

	public void TreasureBtn()
	{
		if (this.treasurebtn.asCom.GetController("lock").selectedIndex == 0)
		{
			TreasurePanel.GetInstance().Show(true);
		}
		else
		{
			NoticePanel.GetInstance().Refresh(GameManager.GetInstance().GetUnlockTips(UnlockModelType.Bag, UnlockBuildingType.Treasure, true) + "后开启！", false, null, false, false, null);
		}
	}

	private void ArenaBtn()
	{
		if (this.arenabtn.asCom.GetController("lock").selectedIndex == 0)
		{
			ArenaPanel.GetInstance().Open();
		}
		else
		{
			NoticePanel.GetInstance().Refresh(GameManager.GetInstance().GetUnlockTips(UnlockModelType.Bag, UnlockBuildingType.Arena, true), false, null, false, false, null);
		}
	}

	private void GiftBtn()
	{
		GiftPanel.GetInstance().Show(true);
	}

	private void DicBtn()
	{
		DicPanel.GetInstance().Refresh();
	}

	private void DailyBtn()
	{
		if (this.dailybtn.asCom.GetController("lock").selectedIndex == 0)
		{
			ChooseDailyPanel.GetInstance().Open();
		}
		else
		{
			NoticePanel.GetInstance().Refresh(GameManager.GetInstance().GetUnlockTips(UnlockModelType.Bag, UnlockBuildingType.Daily, true), false, null, false, false, null);
		}
	}

	/// <summary>
	/// Plays the cloud transition, and its callback opens level selection at NewLevelID.
	/// </summary>
	public void BattleBtn()
	{
		CloudPanel.GetInstance().Refresh(delegate
		{
			ChooseLevelPanel.GetInstance().RefreshWithLevelID(GameManager.savedata.NewLevelID);
		});
	}

	/// <summary>
	/// Hides the offer and moves focus to the first active bottom-bar button after flash sale, the
	/// same way expiry does in FixedUpdate.
	/// </summary>
	public void BuyFlashSale()
	{
		this.SetControllerState("c2", 0);
		for (int i = this.btnsCount / 3 * 2 + 1; i < this.btnsCount; i++)
		{
			if (this.btns[i].gameObject.activeSelf)
			{
				this.control.ChangeChooseBtn(i + 1);
				break;
			}
		}
	}

	/// <summary>
	/// Blocks input, sets "unlock" to modType and flies UnlockBtn over 1 second to the button at
	/// unlockBtnList index modType + 1. On completion, input returns and that button's alpha goes
	/// to 1, undoing the zero alpha that SetUnlockProcess sets at guide 0 = 4. Then action runs.
	/// </summary>
	public void UnlockAni(UnlockModelType modType, System.Action action)
	{
		this.control.showChooseBtn(false);
		UIControlG.CanResponseKeyControlUITV = false;
		this.SetControllerState("unlock", (int)modType);
		this.gcom.GetChild("UnlockBtn").visible = true;
		Transform target = this.unlockBtnList[(int)(modType + 1)].displayObject.gameObject.transform;
		this.gcom.GetChild("UnlockBtn").displayObject.gameObject.transform.DOMove(new Vector3(target.position.x, target.position.y, target.position.z), 1f, false).SetEase(Ease.Linear).OnComplete(delegate()
		{
			UIControlG.CanResponseKeyControlUITV = true;
			this.gcom.GetChild("UnlockBtn").visible = false;
			this.unlockBtnList[(int)(modType + 1)].alpha = 1f;
			// Focus moves to the new button only for Dic when items are unpaid, Shop on internal
			// network platforms, or Gift.
			if ((modType == UnlockModelType.Dic && !GameManager.GetInstance().itempay) || (modType == UnlockModelType.Shop && GSDK.Instance.IsInternalNetworkPlatform()) || modType == UnlockModelType.Gift)
			{
				this.control.ChangeChooseBtn(target.GetComponent<TVBtnG>());
			}
			if (action != null)
			{
				action();
			}
		});
	}

	/// <summary>
	/// In the editor the show branch always runs. In the hidden branch, settings cannot take focus,
	/// country's left link goes to position 13 (btns[12], arena) and arena's up link to position 2
	/// (country). In the shown branch, arena's up link goes to position 1 (settings) and country's
	/// left link gets −1.
	/// </summary>
	public void SetSaveBtn()
	{
		if (Application.platform != RuntimePlatform.WindowsEditor && (GSDK.Instance.IsInternalNetworkPlatform() || PlatformConfig.isNoServerSaveData()))
		{
			UIManager.GetInstance().AddTvBtnG(this.countrybtn).AppointLeftBtn = this.btnsCount / 3 + 2;
			this.settingBtnTV.canchoose = false;
			UIManager.GetInstance().AddTvBtnG(this.arenabtn).AppointUpBtn = 2;
		}
		else
		{
			this.settingBtnTV.canchoose = true;
			this.SetControllerState("save", 1);
			UIManager.GetInstance().AddTvBtnG(this.arenabtn).AppointUpBtn = 1;
			UIManager.GetInstance().AddTvBtnG(this.countrybtn).AppointLeftBtn = -1;
			// Any saveUnlock of 1 or more clears the lock. Otherwise the lock is set and
			// transition "t0" stops. UnlockSaveBtn clears the lock directly.
			if (GameManager.savedata.account.saveUnlock >= 1)
			{
				this.settingbtn.asCom.GetController("lock").selectedIndex = 0;
			}
			else
			{
				this.settingbtn.asCom.GetController("lock").selectedIndex = 1;
				this.settingbtn.asCom.GetTransition("t0").Stop();
			}
		}
	}

	public void UnlockSaveBtn()
	{
		this.settingbtn.asCom.GetController("lock").selectedIndex = 0;
	}

	/// <summary>
	/// Applies payment rules, then recomputes down links to the bottom bar from the slots that are
	/// active. Without item payment, shop and gift (indices 4 and 5) are hidden. On internal
	/// networks without local gift codes, only gift is hidden.
	/// </summary>
	private void SetBtn()
	{
		this.SetSaveBtn();
		bool giftShown = false;
		if (!GameManager.GetInstance().itempay)
		{
			this.unlockBtnList[4].visible = false;
			this.unlockBtnList[5].visible = false;
		}
		else if (GSDK.Instance.IsInternalNetworkPlatform() && !PlatformConfig.isLocalGiftCode())
		{
			this.unlockBtnList[5].visible = false;
		}
		else
		{
			giftShown = true;
		}
		// Battle's down link goes to the rightmost active bottom slot, checking positions 33 down
		// to 23.
		for (int i = this.btnsCount; i > this.btnsCount / 3 * 2; i--)
		{
			if (this.btns[i - 1].gameObject.activeSelf)
			{
				UIManager.GetInstance().AddTvBtnG(this.battlebtn).AppointDownBtn = i;
				break;
			}
		}
		// Treasure's down link goes to the first active of positions 27–32, bag through dic.
		for (int j = this.btnsCount / 3 * 2 + 5; j < this.btnsCount; j++)
		{
			if (this.btns[j - 1].gameObject.activeSelf)
			{
				UIManager.GetInstance().AddTvBtnG(this.treasurebtn).AppointDownBtn = j;
				break;
			}
		}
		// Arena's down link goes to flash sale (position 23) when it is active. Otherwise it goes
		// to the first active slot from position 25 (mystery) when gift is hidden, or from 24
		// (gift) when it is shown.
		if (!giftShown)
		{
			if (this.btns[this.btnsCount / 3 * 2].gameObject.activeSelf)
			{
				UIManager.GetInstance().AddTvBtnG(this.arenabtn).AppointDownBtn = this.btnsCount / 3 * 2 + 1;
				return;
			}
			for (int k = this.btnsCount / 3 * 2 + 3; k < this.btnsCount; k++)
			{
				if (this.btns[k - 1].gameObject.activeSelf)
				{
					UIManager.GetInstance().AddTvBtnG(this.arenabtn).AppointDownBtn = k;
					break;
				}
			}
		}
		else
		{
			if (this.btns[this.btnsCount / 3 * 2].gameObject.activeSelf)
			{
				UIManager.GetInstance().AddTvBtnG(this.arenabtn).AppointDownBtn = this.btnsCount / 3 * 2 + 1;
				return;
			}
			for (int l = this.btnsCount / 3 * 2 + 2; l < this.btnsCount; l++)
			{
				if (this.btns[l - 1].gameObject.activeSelf)
				{
					UIManager.GetInstance().AddTvBtnG(this.arenabtn).AppointDownBtn = l;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Replays tutorial progress onto the menu. With skipguide, every loadingBoolList flag is set
	/// and only SetBtn runs. Otherwise guide 0 sets visibility and locks, and later guide entries
	/// open more buildings. SetBtn runs last, so payment rules can still hide shop and gift.
	/// </summary>
	public void SetUnlockProcess()
	{
		if (GameManager.GetInstance().skipguide)
		{
			for (int i = 0; i < GameManager.GetInstance().loadingBoolList.Length; i++)
			{
				GameManager.GetInstance().loadingBoolList[i] = true;
			}
			this.SetBtn();
		}
		else
		{
			this.SetControllerState("c1", 0);
			if (GameManager.savedata.account.guide[0] < 3)
			{
				this.teambtn.visible = false;
			}
			else
			{
				this.teambtn.visible = true;
			}
			switch (GameManager.savedata.account.guide[0])
			{
			// Steps 0 and 1 hide all nine menu buttons and lock every building except battle. "c1"
			// goes to 1 only while guidestep 0 is 0.
			case 0:
			case 1:
				if (GameManager.savedata.account.guidestep[0] == 0)
				{
					this.SetControllerState("c1", 1);
				}
				for (int j = 0; j < this.unlockBtnList.Count; j++)
				{
					this.unlockBtnList[j].visible = false;
				}
				for (int k = 1; k < this.unlockBuildingList.Count; k++)
				{
					this.unlockBuildingList[k].GetController("lock").selectedIndex = 1;
				}
				break;
			// Step 2 shows only hero and locks treasure onward. The lock states of battle and pub
			// are left unchanged.
			case 2:
				for (int l = 0; l < 1; l++)
				{
					GameManager.GetInstance().loadingBoolList[l] = true;
				}
				this.unlockBtnList[0].visible = true;
				for (int m = 1; m < this.unlockBtnList.Count; m++)
				{
					this.unlockBtnList[m].visible = false;
				}
				for (int n = 2; n < this.unlockBuildingList.Count; n++)
				{
					this.unlockBuildingList[n].GetController("lock").selectedIndex = 1;
				}
				break;
			// Step 3 adds train.
			case 3:
				for (int i = 0; i < 2; i++)
				{
					GameManager.GetInstance().loadingBoolList[i] = true;
				}
				this.unlockBtnList[0].visible = true;
				this.unlockBtnList[1].visible = true;
				for (int i = 2; i < this.unlockBtnList.Count; i++)
				{
					this.unlockBtnList[i].visible = false;
				}
				for (int i = 2; i < this.unlockBuildingList.Count; i++)
				{
					this.unlockBuildingList[i].GetController("lock").selectedIndex = 1;
				}
				break;
			// From step 4 on, hero through gift are shown and special hero, mystery and task are
			// hidden. Pub is unlocked and every building after it is locked. At exactly step 4,
			// bag through gift start transparent so UnlockAni can reveal them.
			default:
				for (int i = 0; i < 3; i++)
				{
					GameManager.GetInstance().loadingBoolList[i] = true;
				}
				this.unlockBtnList[6].visible = false;
				this.unlockBtnList[7].visible = false;
				this.unlockBtnList[8].visible = false;
				for (int i = 0; i < 6; i++)
				{
					this.unlockBtnList[i].visible = true;
				}
				if (GameManager.savedata.account.guide[0] == 4)
				{
					for (int i = 2; i < 6; i++)
					{
						this.unlockBtnList[i].alpha = 0f;
					}
				}
				this.unlockBuildingList[1].GetController("lock").selectedIndex = 0;
				for (int i = 2; i < this.unlockBuildingList.Count; i++)
				{
					this.unlockBuildingList[i].GetController("lock").selectedIndex = 1;
				}
				// guide 1 reveals special hero, and guide 2 unlocks treasure, then at 3 mystery,
				// task and arena. guide 4 unlocks daily and guide 5 unlocks country. Each also
				// sets loadingBoolList flags at the thresholds shown.
				if (GameManager.savedata.account.guide[1] >= 1)
				{
					this.specialHerobtn.visible = true;
					if (GameManager.savedata.account.guide[1] >= 2)
					{
						GameManager.GetInstance().loadingBoolList[4] = true;
					}
				}
				if (GameManager.savedata.account.guide[2] >= 1)
				{
					this.treasurebtn.asCom.GetController("lock").selectedIndex = 0;
					if (GameManager.savedata.account.guide[2] >= 3)
					{
						GameManager.GetInstance().loadingBoolList[3] = true;
						this.mysterybtn.visible = true;
						this.taskbtn.visible = true;
						this.arenabtn.asCom.GetController("lock").selectedIndex = 0;
						if (GameManager.savedata.account.guide[2] >= 5)
						{
							GameManager.GetInstance().loadingBoolList[5] = true;
						}
					}
				}
				if (GameManager.savedata.account.guide[4] >= 1)
				{
					this.dailybtn.asCom.GetController("lock").selectedIndex = 0;
					if (GameManager.savedata.account.guide[4] >= 1)
					{
						GameManager.GetInstance().loadingBoolList[6] = true;
					}
				}
				if (GameManager.savedata.account.guide[5] >= 1)
				{
					this.countrybtn.asCom.GetController("lock").selectedIndex = 0;
					if (GameManager.savedata.account.guide[5] >= 2)
					{
						GameManager.GetInstance().loadingBoolList[7] = true;
					}
				}
				break;
			}
			this.SetBtn();
		}
	}

	/// <summary>
	/// Rolls for an offer after a loss. There is no offer while one is already showing, and at most
	/// two are made per day. Paying players pass the roll 6 times in 10, non-paying players always.
	/// Thanks to &amp;&amp; order, SendHeroAction, which changes state, runs only after the other
	/// checks pass.
	/// </summary>
	private bool CheckSendHero()
	{
		if (this.GetControllerIndex("c2") == 1)
		{
			return false;
		}
		int chance = 6;
		int pay = 0;
		// A pay value that fails to parse leaves pay at 0, so that player counts as non-paying.
		int.TryParse(GameManager.savedata.GetAction("pay"), out pay);
		if (pay == 0)
		{
			chance = 10;
		}
		return int.Parse(GameManager.savedata.GetAction("sendherotoday")) < 2 && UnityEngine.Random.Range(0, 10) < chance && this.SendHeroAction();
	}

	/// <summary>
	/// Picks a random hero from GetSendHero, records it with AddSendHeroCount, sets "c2" (and "c3"
	/// when task is visible) and plays "t1" with key input off. The completion restores input and
	/// focuses position 23, flash sale. Returns false when no hero is available, or when an offer
	/// already shows before guide 0 reaches 5.
	/// </summary>
	private bool SendHeroAction()
	{
		if (this.GetControllerIndex("c2") == 1 && GameManager.savedata.account.guide[0] < 5)
		{
			return false;
		}
		System.Collections.Generic.List<HeroInfo> sendHero = GameManager.GetInstance().GetSendHero();
		if (sendHero.Count == 0)
		{
			return false;
		}
		this.control.nowBtn.ChooseNow(false, false);
		this.SetControllerState("c2", 1);
		if (this.taskbtn.visible)
		{
			this.SetControllerState("c3", 1);
		}
		this.flashSalebtn.asCom.GetController("c1").selectedIndex = 1;
		UIControlG.CanResponseKeyControlUITV = false;
		GameManager.savedata.AddSendHeroCount(sendHero[UnityEngine.Random.Range(0, sendHero.Count)].id);
		this.gcom.GetTransition("t1").Play(delegate()
		{
			UIControlG.CanResponseKeyControlUITV = true;
			this.control.ChangeChooseBtn(this.btnsCount / 3 * 2 + 1);
			this.flashSalebtn.asCom.GetController("c1").selectedIndex = 0;
		});
		return true;
	}

	/// <summary>
	/// Clears mainherolist after the base dispose.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		this.mainherolist.Clear();
	}

	/// <summary>
	/// When gcom or transform is missing, the "ui/main" package is added and Init runs on a fresh
	/// full-screen component.
	/// </summary>
	public override void Show(bool b)
	{
		if (this.gcom == null || this.transform == null)
		{
			UIPackage.AddPackage("ui/main");
			GComponent view = UIPackage.CreateObject("main", "MainMenu").asCom;
			GRoot.inst.AddChild(view);
			this.Init(view);
			GComponent gcom = this.gcom;
			gcom.fairyBatching = true;
			gcom.MakeFullScreen();
		}
		base.Show(b);
		if (b)
		{
			this.SetControllerState("announce", 0);
			AudioManager.GetInstance().ChangeBGM("main");
			UIControlG.GetInstance().changeUIImmediatly(this.transform.gameObject);
			this.SetFlashSale();
			// OnPanelBack runs before CheckGuide, so any guide step it advances is seen there.
			this.OnPanelBack();
			// When no guide takes over, backtype picks the panel to reopen and the button to
			// focus. The lose cases call CheckSendHero first and skip reopening when an offer
			// appears. When CheckGuide returns true, the menu is hidden and disposed instead.
			if (!GameManager.GetInstance().CheckGuide())
			{
				switch (this.backtype)
				{
				case BackMainType.ROOT:
					break;
				case BackMainType.LEVELWIN:
					ChooseLevelPanel.GetInstance().RefreshWithLevelID(BattleManager.GetInstance().currentlevel.id);
					break;
				case BackMainType.LEVELLOSE:
					if (!this.CheckSendHero())
					{
						ChooseLevelPanel.GetInstance().RefreshWithLevelID(BattleManager.GetInstance().currentlevel.id);
					}
					break;
				case BackMainType.AIWIN:
					this.control.ChangeChooseBtn(this.gcom.GetChild("ArenaBtn").displayObject.gameObject.GetComponent<TVBtnG>());
					ArenaPanel.GetInstance().OpenByBackType();
					break;
				case BackMainType.AILOSE:
					if (!this.CheckSendHero())
					{
						this.control.ChangeChooseBtn(this.gcom.GetChild("ArenaBtn").displayObject.gameObject.GetComponent<TVBtnG>());
						ArenaPanel.GetInstance().OpenByBackType();
					}
					break;
				case BackMainType.TRAIN:
					this.control.ChangeChooseBtn(this.trainbtn.displayObject.gameObject.GetComponent<TVBtnG>());
					this.TrainBtn();
					break;
				case BackMainType.PubEquip:
					this.control.ChangeChooseBtn(this.treasurebtn.displayObject.gameObject.GetComponent<TVBtnG>());
					this.TreasureBtn();
					TreasurePanel.GetInstance().control.ChangeChooseBtn(3);
					TreasurePanel.GetInstance().refreshBtn();
					break;
				case BackMainType.GUIDE:
					// Coming back from the guide battle resets starLevelID to −1.
					BattleManager.GetInstance().starLevelID = -1;
					break;
				case BackMainType.PubHero:
					this.control.ChangeChooseBtn(this.pubbtn.displayObject.gameObject.GetComponent<TVBtnG>());
					this.PubBtn();
					PubPanel.GetInstance().control.ChangeChooseBtn(3);
					PubPanel.GetInstance().refreshBtn();
					break;
				case BackMainType.EquipNotIn:
					break;
				case BackMainType.Equip:
					this.control.ChangeChooseBtn(this.herobtn.displayObject.gameObject.GetComponent<TVBtnG>());
					HeroPanel.GetInstance().OpenByBackType();
					break;
				case BackMainType.SpecialHero:
					this.control.ChangeChooseBtn(this.specialHerobtn.displayObject.gameObject.GetComponent<TVBtnG>());
					SpecialHeroPanel.GetInstance().OpenByBackType();
					break;
				case BackMainType.AiCountryWin:
					this.control.ChangeChooseBtn(this.countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
					CountryPanel.GetInstance().Open(false, false);
					CountryPanel.GetInstance().control.ChangeChooseBtn(5);
					CountryFightPanel.GetInstance().Open(true);
					break;
				case BackMainType.AiCountryLose:
					if (!this.CheckSendHero())
					{
						this.control.ChangeChooseBtn(this.countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
						CountryPanel.GetInstance().Open(false, false);
						CountryPanel.GetInstance().control.ChangeChooseBtn(5);
						CountryFightPanel.GetInstance().Open(true);
					}
					break;
				case BackMainType.AiCountryBackWin:
					this.control.ChangeChooseBtn(this.countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
					CountryPanel.GetInstance().Open(false, false);
					CountryHistoryPanel.GetInstance().Open(true);
					break;
				case BackMainType.AiCountryBackLose:
					if (!this.CheckSendHero())
					{
						this.control.ChangeChooseBtn(this.countrybtn.displayObject.gameObject.GetComponent<TVBtnG>());
						CountryPanel.GetInstance().Open(false, false);
						CountryHistoryPanel.GetInstance().Open(true);
					}
					else
					{
						// When the offer replaces the history panel, its backID is set to −1.
						CountryHistoryPanel.GetInstance().backID = -1;
					}
					break;
				case BackMainType.DailyLose:
					if (!this.CheckSendHero())
					{
						this.control.ChangeChooseBtn(this.dailybtn.displayObject.gameObject.GetComponent<TVBtnG>());
						ChooseDailyPanel.GetInstance().OpenByBackType();
					}
					break;
				case BackMainType.DailyWin:
					this.control.ChangeChooseBtn(this.dailybtn.displayObject.gameObject.GetComponent<TVBtnG>());
					ChooseDailyPanel.GetInstance().OpenByBackType();
					break;
				case BackMainType.BagEquip:
					this.control.ChangeChooseBtn(this.bagbtn.displayObject.gameObject.GetComponent<TVBtnG>());
					BagPanel.GetInstance().OpenByBackType();
					break;
				}
				// Unlock states and "c3" are applied again after routing.
				this.SetUnlockProcess();
				if (this.taskbtn.visible && this.GetControllerIndex("c2") == 1)
				{
					this.SetControllerState("c3", 1);
				}
				else if (!this.gcom.visible)
				{
					this.SetControllerState("c3", 0);
				}
			}
			else
			{
				base.Show(false);
				this.Dispose();
			}
		}
		else
		{
			// Hiding kills the announcement tween and its coroutines (the next announcement then
			// comes 60 seconds after the menu is back), then unloads the UI package and disposes
			// this panel; Show(true) later rebuilds it through Init.
			if (this.announceTween != null)
			{
				this.announceTween.Kill(true);
				this.announceTween = null;
			}
			this.mono.StopAllCoroutines();
			if (this.announceCoroutine != null)
			{
				GameManager.GetInstance().StopCoroutine(this.announceCoroutine);
				this.announceCoroutine = null;
			}
			if (this.checkAnnounceTime < 0f)
			{
				this.checkAnnounceTime = (float)this.checkAnnounceTimeConst;
			}
			UIPackage.RemovePackage("ui/main");
			this.Dispose();
		}
	}
}
