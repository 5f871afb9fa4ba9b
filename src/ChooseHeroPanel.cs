/*
 * Singleton hero picker that is rebuilt from its FairyGUI package each time it is shown after
 * being hidden and disposed. One of three entry points fills it: RefreshByTeam for a team slot,
 * RefreshByTrain for training and RefreshByMissionSend for a country mission. Each one filters the
 * saved heroes and stores the mode in type, and the last two also store a callback in action. Init
 * creates a pool of ChooseHeroBtn entries; a refresh fills the first ones, hides the rest and
 * selects button 0. ChooseHero redraws the detail view, the current-hero view and the scroll
 * arrows, and ClickHero confirms the pick according to the stored mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChooseHeroPanel : GPanelBase
{

	FairyGUI.GList list;
	/// <summary>
	/// Mode of the last refresh. ClickHero branches on it, and any value other than TEAM or
	/// MissionSend is handled as training.
	/// </summary>
	ChooseHeroType type;
	/// <summary>
	/// teamlast shows the hero already in the slot being replaced; teamcurrent shows the hero being
	/// browsed and is redrawn by RefreshCurrentHero.
	/// </summary>
	FairyGUI.GComponent teamlast;
	FairyGUI.GComponent teamcurrent;
	HeroDetail teamdetail = new HeroDetail ();
	/// <summary>
	/// Callback set by RefreshByTrain and RefreshByMissionSend and called with the picked hero id;
	/// team mode goes to TeamPanel instead.
	/// </summary>
	Action<int> action;
	private static ChooseHeroPanel _instance;

	/// <summary>
	/// Button pool built by Init. Init clears it first because Show(false) disposes the panel and
	/// the next Show builds it again.
	/// </summary>
	public List<ChooseHeroBtn> btnlist = new List<ChooseHeroBtn>();

	public ChooseHeroPanel () {
	}

	public static ChooseHeroPanel GetInstance () {
		if (_instance == null) {
			_instance = new ChooseHeroPanel ();
		}
		return _instance;
	}

	public override void Init (FairyGUI.GComponent c)
	{
		base.Init (c);
		btnlist.Clear ();

		var trans = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		var back = c.GetChild ("CloseBtn");
		back.onClick.Add (this.Close);
		trans.backBtn = UIManager.GetInstance ().AddTvBtnG (back);
		teamdetail.Init (c.GetChild("teamdetail").asCom);
		teamlast = c.GetChild("teamlast").asCom;
		teamcurrent = c.GetChild("teamcurrent").asCom;

		List<TVBtnG> tvlist = new List<TVBtnG>();

		List<HeroSave> l = GameManager.savedata.herolist;

		list = gcom.GetChild ("herolist").asList;
		// Slot count rounds the hero count up to a multiple of 6, with a floor of 12. For example,
		// 7 heroes give 7 + (6 - 1) = 12, 13 give 18, and 0 gives 0, which is then raised to 12.
		int p = l.Count % 6 == 0 ? l.Count : l.Count + (6 - l.Count % 6);
		if (p < 12) {
			p = 12;
		}
		for (int i = 0; i < p; i++) {
			FairyGUI.GObject obj = FairyGUI.UIPackage.CreateObject ("main", "herochoose");
			tvlist.Add (UIManager.GetInstance ().AddTvBtnG (obj));
			list.AddChild (obj);
			ChooseHeroBtn btn = new ChooseHeroBtn ();
			btn.Init (obj.asCom);
			btnlist.Add (btn);
		}
		list.scrollItemToViewOnClick = true;
		list.foldInvisibleItems = true;
		trans.refreshButtonsTable (tvlist, p, p, 1, 0, 0);
	}

	/// <summary>
	/// Loads the hero prefab by id, scales its skeleton child by 100 and wraps it in a GoWrapper
	/// that replaces the icon graph's previous display object, then destroys the instantiated root;
	/// RefreshByTeam repeats these steps for teamlast.
	/// </summary>
	void RefreshCurrentHero(int choosehid){
		HeroInfo heroInfo = GameManager.localdata.GetHeroInfo (choosehid);
		HeroSave heroSave = GameManager.savedata.GetHeroSave (choosehid);
		teamcurrent.GetController ("quality").selectedIndex = (int)heroInfo.quality;
		FairyGUI.GGraph hero = teamcurrent.GetChild ("icon").asGraph;
		GameObject herogo = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + heroInfo.id)) as GameObject;
		SkeletonAnimation anim = herogo.transform.FindChild ("skeleton").GetComponent<SkeletonAnimation> ();
		anim.transform.localScale = new Vector3(100,100,100);
		FairyGUI.GoWrapper wrapper = new FairyGUI.GoWrapper(anim.gameObject);
		if (hero.displayObject != null) {
			hero.displayObject.Dispose ();
		}
		hero.SetNativeObject (wrapper);
		UnityEngine.Object.Destroy (herogo);
		teamcurrent.GetChild ("Name").text = heroInfo.name;
	}

	public void RefreshByTeam(int choosepos,int choosehid){
		this.type = ChooseHeroType.TEAM;
		List<HeroSave> tmplist = null;
		Show (true);

		// A zero id means an empty slot, which lists all TEAM candidates with controller state 3;
		// otherwise the TEAMAlreadyHave list is used with state 0.
		if (choosehid == 0) {
			SetControllerState ("c1",3);
			tmplist = GameManager.GetInstance().GetMyHeroList (type,Country.All);
		} else {
			tmplist = GameManager.GetInstance().GetMyHeroList (ChooseHeroType.TEAMAlreadyHave,Country.All);
			SetControllerState ("c1",0);
		}

		// With a team in place, one or fewer candidates means the only one is the hero already in
		// the slot, so the picker closes and the player is offered recruiting instead.
		if (tmplist.Count <= 1 && GameManager.savedata.GetTeamCount () > 0) {//没有其他可以上阵的武将
			Show (false);
			NoticePanel.GetInstance().Refresh ("没有其他武将可以上阵,是否前往招募?", true, delegate() {
				PubPanel.GetInstance().Show(true);
			});
			return;
		}

		// index counts filled buttons separately from i, so skipping the hero already in the slot
		// shifts later heroes one button left. For example, with [A, B, C] and B in the slot, A
		// goes to button 0, C to button 1, and the trailing loop hides the rest.
		int index = 0;
		for (int i = 0; i < btnlist.Count; i++) {
			if (i < tmplist.Count) {
				if(choosehid == tmplist[i].id){
					btnlist[index].Show(false);
					continue;
				}
				btnlist [index].Refresh (tmplist [i], type);
			} else {
				btnlist [index].Show (false);
			}
			index++;
		}
		for (int i = index; i < btnlist.Count; i++) {
			btnlist [i].Show (false);
		}
		// When the slot is occupied, teamlast's c1 goes to 1 and it shows that hero, built the
		// same way as RefreshCurrentHero; state 0 is used for an empty slot.
		if (choosehid > 0) {
			teamlast.GetController("c1").SetSelectedIndex (1);
			HeroInfo heroInfo = GameManager.localdata.GetHeroInfo (choosehid);
			HeroSave heroSave = GameManager.savedata.GetHeroSave (choosehid);
			teamlast.GetController ("quality").selectedIndex = (int)heroInfo.quality;
			FairyGUI.GGraph hero = teamlast.GetChild ("icon").asGraph;
			GameObject herogo = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + heroInfo.id)) as GameObject;
			SkeletonAnimation anim = herogo.transform.FindChild ("skeleton").GetComponent<SkeletonAnimation> ();
			anim.transform.localScale = new Vector3(100,100,100);
			FairyGUI.GoWrapper wrapper = new FairyGUI.GoWrapper(anim.gameObject);
			if (hero.displayObject != null) {
				hero.displayObject.Dispose ();
			}
			hero.SetNativeObject (wrapper);
			UnityEngine.Object.Destroy (herogo);
			teamlast.GetChild ("Name").text = heroInfo.name;
		} else {
			teamlast.GetController("c1").SetSelectedIndex (0);
		}
		// Every refresh ends by scrolling the list to item 1 and selecting button 0, which exists
		// because Init always makes at least 12 buttons.
		list.ScrollToView (1);
		btnlist [0].OnChoose ();
	}

	public void RefreshByTrain(Action<int> act,int trainpos){
		this.type = ChooseHeroType.TRAIN;
		this.action = act;
		List<HeroSave> tmplist = GameManager.GetInstance().GetMyHeroList (type,Country.All);
		// The loop runs backward so RemoveAt does not shift items not yet visited; heroes already
		// training are dropped.
		for (int i = tmplist.Count - 1; i >= 0; i--) {
			if (GameManager.savedata.IsOnTrain (tmplist [i].id)) {
				tmplist.RemoveAt (i);
			}
		}

		// With nobody to train, the panel is never shown, and the notice opens PubPanel when
		// confirmed.
		if (tmplist.Count == 0) {
			NoticePanel.GetInstance().Refresh ("没有其他武将可以训练,是否前往召唤?", true, delegate() {
				PubPanel.GetInstance().Show(true);
			});
			return;
		}
		Show (true);
		SetControllerState ("c1",1);
		for (int i = 0; i < btnlist.Count; i++) {
			if (i < tmplist.Count) {
				btnlist [i].Refresh (tmplist [i], type);
			} else {
				btnlist [i].Show (false);
			}
		}
		list.ScrollToView (1);
		btnlist [0].OnChoose ();
	}

	public void RefreshByMissionSend(Action<int> act,CountryMissionSave misssave){
		this.type = ChooseHeroType.MissionSend;
		this.action = act;
		// The list is fetched for the mission's camp and then filtered again by camp, gender,
		// quality and soldier type. Country.All, HeroSex.All, HeroQuality.NORMAL and
		// SoldierType.ALL each mean no constraint.
		List<HeroSave> tmplist = GameManager.GetInstance().GetMyHeroList (type,misssave.GetInfo().heroCamp);

		// Every removal in this backward loop is followed by continue or break, so tmplist[i] is
		// never read after its item is removed. Heroes on any country mission, or already in this
		// mission's heroIdList, are also dropped.
		for (int i = tmplist.Count - 1; i >= 0; i--) {
			if(misssave.GetInfo().heroCamp != Country.All && tmplist[i].GetInfo().country != misssave.GetInfo().heroCamp){
				tmplist.RemoveAt (i);
				continue;
			}
			if(misssave.GetInfo().heroGender!=HeroSex.All && tmplist[i].GetInfo().gender != misssave.GetInfo().heroGender){
				tmplist.RemoveAt (i);
				continue;
			}
			if(misssave.GetInfo().heroQuality!=HeroQuality.NORMAL && tmplist[i].GetInfo().quality != misssave.GetInfo().heroQuality){
				tmplist.RemoveAt (i);
				continue;
			}
			if(misssave.GetInfo().heroSoldierType != SoldierType.ALL){
				SoldierInfo soldierInfo = GameManager.localdata.GetSoldierInfo(tmplist[i].GetInfo().soldierid);
				if(soldierInfo.type != misssave.GetInfo().heroSoldierType){
					tmplist.RemoveAt (i);
					continue;
				}
			}

			if (GameManager.savedata.IsOnCountryMission (tmplist [i].id)) {
				tmplist.RemoveAt (i);
			} else {

				for(int j=0;j<misssave.heroIdList.Count;j++ ){
					if(tmplist[i].id == misssave.heroIdList[j]){
						tmplist.RemoveAt(i);
						break;
					}
				}
			}
		}

		// An empty result shows a notice with no follow-up action, and the panel stays closed.
		if (tmplist.Count == 0) {
			NoticePanel.GetInstance().Refresh ("没有符合条件的武将。");
			return;
		}

		Show (true);
		SetControllerState ("c1",2);

		for (int i = 0; i < btnlist.Count; i++) {
			if (i < tmplist.Count) {
				btnlist [i].Refresh (tmplist [i], type);
			} else {
				btnlist [i].Show (false);
			}
		}
		list.ScrollToView (1);
		btnlist [0].OnChoose ();
	}
	/// <summary>
	/// Scans buttons in order. The first button without a hero ends the scan with the default 1; on
	/// a match, it selects that button without animation and returns its TVBtnG index.
	/// </summary>
	public int ChooseHero(int heroid){
		for (int i = 0; i < btnlist.Count; i++) {
			if (btnlist [i].herosave == null) {
				return 1;
			}
			if (btnlist [i].herosave.id == heroid) {
				ChooseHero (btnlist [i].transform.GetComponent<TVBtnG> ().btnIndex,false,heroid);
				return btnlist [i].transform.GetComponent<TVBtnG> ().btnIndex;
			}
		}
		return 1;
	}

	public void ChooseHero (int pos,bool anim,int heroid)
	{
		// pos is a TVBtnG index; the list item scrolled into view is pos - 1.
		list.ScrollToView (pos - 1,anim,true);
		teamdetail.Refresh (heroid,true);
		RefreshCurrentHero (heroid);


		FairyGUI.GObject leftbtn = gcom.GetChild ("leftarrow");
		FairyGUI.GObject rightbtn = gcom.GetChild ("rightarrow");
		FairyGUI.ScrollPane pane = list.scrollPane;
		// temp is half the first item's width as a fraction of the content width, used as a margin
		// on the 0..1 scroll percentage. With items 200 wide and content 2000 wide, temp is 0.05:
		// percX at or below 0.05 shows only the right arrow, and at or above 0.95 only the left.
		float temp = list.GetChildAt (0).actualWidth / 2f / pane.contentWidth;
		// Arrows appear only when the scrollable distance exceeds half an item; otherwise both
		// stay hidden.
		if (pane.contentWidth - pane.viewWidth > list.GetChildAt (0).actualWidth / 2f) {
			//正常滑动
			if (pane.percX <= temp) {
				//右边
				leftbtn.visible = false;
				rightbtn.visible = true;
			} else if (pane.percX >= 1 - temp) {
				//左边
				leftbtn.visible = true;
				rightbtn.visible = false;
			} else {
				leftbtn.visible = true;
				rightbtn.visible = true;
			}
		} else {
			//不够滑
			leftbtn.visible = false;
			rightbtn.visible = false;
		}
	}

	/// <summary>
	/// Each branch closes the panel only when the pick goes ahead, so a refused pick leaves the
	/// panel open for another choice.
	/// </summary>
	public void ClickHero (HeroSave save)
	{
		if(type == ChooseHeroType.TEAM){
			if(GameManager.savedata.IsOnCountryMission (save.id)) {
				NoticePanel.GetInstance().Refresh (save.GetInfo().name+"正在主公府派遣中，不能参加战斗。");
			} else {
				Show (false);
				TeamPanel.GetInstance ().ClickHero (save.id);
				AudioManager.GetInstance ().PlaySound ("ui/z_jz_chuzheng");
			}
		} else if (type == ChooseHeroType.MissionSend) {
			//如果正在战斗中
			if (GameManager.savedata.IsOnBattle (save.id) > 0 && !UIControlG.IsOnGuideControl) {
				NoticePanel.GetInstance().Refresh ("派遣中的武将不能参加战斗，是否继续？", true , delegate() {
					Show (false);
					action (save.id);
				});
			} else {
				Show (false);
				action (save.id);
			}
		} else {
			
			// Heroes below the max level can train. The confirmation is skipped until Guide03
			// reports guideOver, so during that guide the callback runs at once.
			if (save.lv < GameManager.GetInstance().HeroMaxLevel) {
				if (Guide03.GetInstance ().guideOver) {
					NoticePanel.GetInstance().Refresh ("是否开始训练" + save.GetInfo().name + "？", true, delegate() {
						Show (false);
						action (save.id);
					});
				} else {
					Show (false);
					action (save.id);
				}
			} else {
				NoticePanel.GetInstance().Refresh ("武将已经满级");
			}
			
		}
	}

	public override void Show (bool b)
	{
		// Builds the panel lazily: it loads the package, creates the component on the root, runs
		// Init and makes it full screen.
		if (gcom == null || transform == null) {
			FairyGUI.UIPackage.AddPackage ("ui/choosehero");
			var c = FairyGUI.UIPackage.CreateObject ("choosehero", "ChooseHeroPanel").asCom;
			FairyGUI.GRoot.inst.AddChild (c);
			Init (c);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen ();
		}
		base.Show (b);
		if (b) {
			// While open, it hides the team panel, and also the country and mission detail panels
			// when the mission detail panel exists. Closing shows those two panels again and then
			// disposes this one.
			if (TeamPanel.GetInstance ().transform != null) {
				TeamPanel.GetInstance ().gcom.visible = false;
			}
			if (MissionDetailPanel.GetInstance ().transform != null) {
				CountryPanel.GetInstance().gcom.visible = false;
				MissionDetailPanel.GetInstance().gcom.visible = false;
			}
			UIControlG.GetInstance().addUI(transform.gameObject);
		} else {
			if(MissionDetailPanel.GetInstance ().transform != null) {
				CountryPanel.GetInstance().gcom.visible = true;
				MissionDetailPanel.GetInstance().gcom.visible = true;
			}
			UIControlG.GetInstance().closeUI(transform.gameObject);
			Dispose ();
		}
	}

}
