/*
 * Shows the detail screen before a special city battle, comparing the player's team with the
 * city's AI team and listing the rewards. Open stores the city and shows the panel. Show builds
 * the UI on first use, and Init wires the close, team and fight buttons into a TV navigation
 * table. RefreshUi fills every field from the city's saved fight data. It runs again through
 * onPanelBack when the team screen returns. Closing disposes the panel, so the next Show rebuilds
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using System;
public class CountrySpecialFightPanel: GPanelBase{
	private SpecialCity city;
	private static CountrySpecialFightPanel _instance;
	public static CountrySpecialFightPanel GetInstance(){
		if(_instance==null){
			_instance = new CountrySpecialFightPanel();
		}
		return _instance;
	}
	ControlUITVG control;
	List<RewardItem> rewardList=new List<RewardItem>();
	/// <summary>
	/// Init runs on each rebuild, so rewardList is cleared before the reward cells are wrapped
	/// again.
	/// </summary>
	public override void Init(FairyGUI.GComponent c){
		base.Init(c);
		control=c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject closeObj=c.GetChild("CloseBtn");
		closeObj.onClick.Add(Close);
		control.backBtn=UIManager.GetInstance().AddTvBtnG(closeObj);
		GObject teamBtnObj=c.GetChild("teamBtn");
		teamBtnObj.onClick.Add(TeamBtn);
		GObject fightBtnObj=c.GetChild("fightBtn");
		fightBtnObj.onClick.Add(Fight);
		List<TVBtnG> buttonslist=new List<TVBtnG>();
		rewardList.Clear();
		GList rewardListObj=gcom.GetChild("rewardList").asList;
		// Reward cells hidden by RefreshUi collapse instead of leaving gaps.
		rewardListObj.foldInvisibleItems = true;
		for(int n=0;n<rewardListObj.GetChildren().Length;n++){
			rewardList.Add(new RewardItem());
			rewardList[n].Init(rewardListObj.GetChildAt(n).asCom);
			buttonslist.Add(UIManager.GetInstance().AddTvBtnG(rewardListObj.GetChildAt(n).asCom));
		}
		buttonslist.Add(UIManager.GetInstance().AddTvBtnG(teamBtnObj));
		buttonslist.Add(UIManager.GetInstance().AddTvBtnG(fightBtnObj));
		buttonslist.Add(UIManager.GetInstance().AddTvBtnG(closeObj));
		control.refreshButtonsTable(buttonslist,buttonslist.Count,3,0,1,1);
		// Brings team or hero changes made on another screen back into this view when it becomes
		// active again.
		control.onPanelBack=()=>{
			RefreshUi();
		};
	}
	void TeamBtn(){
		// Both country panels are only hidden, not disposed, so onPanelBack can refresh this view
		// on return.
		CountryFightPanel.GetInstance().gcom.visible=false;
		gcom.visible=false;
		TeamPanel.GetInstance().Show(true);
	}
	public void Fight(){
		// Fighting is only possible while bad is 0, and it needs at least one hero in the team;
		// otherwise a notice is shown.
		if(city.specialfightsave.bad==0){
			if(GameManager.savedata.GetTeamCount()==0){
				NoticePanel.GetInstance().Refresh("至少上阵1个武将才能\n进入争夺！",false,null);
				return;
			}
			Show(false);
			CountryFightPanel.GetInstance().Show(false);
			CountryPanel.GetInstance().Show(false);
			// The back type decides where the main menu goes after the battle; it is set before
			// the battle starts.
			MainMenu.GetInstance().backtype=BackMainType.AiCountryWin;
			BattleManager.GetInstance().StartBattle(city.specialfightsave.GetInfo(),city.specialfightsave.id);
		}
	}
	public void Open(SpecialCity _city){
		city=_city;
		Show(true);
		RefreshUi();
	}
	public void RefreshUi(){
		if(GameManager.GetInstance().GetTeamRedPoint()){
			gcom.GetChild("teamBtn").asCom.GetController("redpoint").selectedIndex=1;
		}else{
			gcom.GetChild("teamBtn").asCom.GetController("redpoint").selectedIndex=0;
		}
		// The name fields use a two-colour FairyGUI colour tag.
		gcom.GetChild("name").text="[color=#FFFFFF,#FFD500]"+city.specialfightsave.GetInfo().name+"[/color]";
		AiInfo ai=city.specialfightsave.GetInfo().GetAiInfo();
		gcom.GetChild("myname").text="[color=#FFFFFF,#FFD500]"+GameManager.savedata.account.nickname+"[/color]";
		gcom.GetChild("nametext").text="[color=#FFFFFF,#FFD500]"+city.specialfightsave.GetInfo().name2+"[/color]";
		gcom.GetChild("myPower").text="战斗力："+GameManager.GetInstance().GetFightPower();
		gcom.GetChild("enemyPower").text="战斗力："+ai.GetFightPower();
		List<Reward> rewards=city.specialfightsave.GetInfo().rewardList;
		// There is one cell per reward slot in the layout. Cells beyond the city's reward count
		// are hidden.
		for(int r=0;r<rewardList.Count;r++){
			if(r>=rewards.Count){
				rewardList[r].gcom.visible=false;
			}else{
				if(rewards[r].type==RewardType.Chest){
					ChestInfo info=GameManager.localdata.GetChestById(rewards[r].id);
					// An equipment-piece chest whose quality the player fully owns is swapped, in
					// the city's own reward data, for chest 1, 2 or 3 (Blue, Purple or Orange).
					// The change persists beyond this screen.
					if(info.chestType==ChestType.EquipPiece&&GameManager.savedata.HasAllEquipByQuality(info.quality)){
						Debug.Log("全满了 换成铜钱宝箱");
						switch(info.quality){
						case Quality.Blue:
							rewards[r].id=1;
							break;
						case Quality.Purple:
							rewards[r].id=2;
							break;
						case Quality.Orange:
							rewards[r].id=3;
							break;
						default:
							// Other qualities have no coin chest and keep theirs.
							break;
						}
					}
				}
				rewardList[r].Refresh(rewards[r],2);
			}
		}

		// Enemy slots 1-6 come from the AI team list. Slots beyond that list's length are left
		// unchanged. An id of 0 or less gets c1 state 3.
		for(int i = 0; i < 6; i++){
			GObject n = gcom.GetChild("heroicon"+(i+1));
			if(i<ai.teamlist.Count){
				n.visible=true;
				if(ai.teamlist[i].id>0){
					HeroSave save=new HeroSave();
					save.id=ai.teamlist[i].id;
					save.lv=ai.teamlist[i].lv;
					save.star=ai.teamlist[i].star;
					HeroIcon icon=new HeroIcon();
					icon.Index=i+1;
					icon.Init(n.asCom);
					icon.Refresh(save);
					n.asCom.GetController("showName").selectedIndex=1;
					n.asCom.GetController("c1").selectedIndex=0;
				}else{
					n.asCom.GetController("c1").selectedIndex=3;
				}
			}
		}
		// Slots 7-9 show the AI's three special heroes, read from specialherolist[0..2]; the list
		// needs at least three entries. The star value serves as the step.
		for(int i = 6; i < 9; i++){
			GObject n = gcom.GetChild("heroicon"+(i+1));
			int step=ai.specialherolist[i-6].star;
			if(step>0){
				int id=GameManager.GetInstance().GetSpecialHeroID(step);			
				int lv=ai.specialherolist[i-6].lv;
				// Quality state is step plus 2, so step 1 selects state 3. The icon for steps 1-3
				// comes from hero 1001, 1002 or 1003.
				n.asCom.GetController("quality").selectedIndex=step+2;
				n.asCom.GetChild("lv").text="LV."+lv;
				switch(step){
				case 1:
					n.asCom.icon="ui://Lib/"+GameManager.localdata.GetHeroInfo(1001).icon;				
					break;
				case 2:
					n.asCom.icon="ui://Lib/"+GameManager.localdata.GetHeroInfo(1002).icon;				
					break;
				case 3:
					n.asCom.icon="ui://Lib/"+GameManager.localdata.GetHeroInfo(1003).icon;				
					break;
				}

			}else{
				n.asCom.GetController("c1").selectedIndex=3;
			}

		}




		for(int i = 0; i < 6; i++){
			GObject n = gcom.GetChild("myheroicon"+(i+1));
			// Team entries are hero ids, and 0 or less marks an empty slot. Unlike the enemy side,
			// slots beyond the list are set to state 3.
			if(i<GameManager.savedata.account.teamlist.Count){
				n.visible=true;
				if(GameManager.savedata.account.teamlist[i]>0){
					HeroSave save=GameManager.savedata.GetHeroSave(GameManager.savedata.account.teamlist[i]);
					HeroIcon icon=new HeroIcon();
					icon.Index=i+1;
					icon.Init(n.asCom);
					icon.Refresh(save);
					n.asCom.GetController("showName").selectedIndex=1;
					n.asCom.GetController("c1").selectedIndex=0;
				}else{
					n.asCom.GetController("c1").selectedIndex=3;
				}
			}else{
				n.asCom.GetController("c1").selectedIndex=3;
			}
		}

		for(int i = 6; i < 9; i++){
			GObject n = gcom.GetChild("myheroicon"+(i+1));
			// Special hero saves are looked up as 1-3. A slot shows only when its save exists and
			// is switched on.
			SpecialHeroSave save=GameManager.savedata.GetSpecialHeroSave(i-5);
			if(save!=null&&save.on){
				n.asCom.GetController("c1").selectedIndex=0;
				int id=GameManager.GetInstance().GetSpecialHeroID(save.step);			
				int lv=save.lv;
				n.asCom.GetController("quality").selectedIndex=save.step+2;
				n.asCom.GetChild("lv").text="LV."+lv;
				switch(save.step){
				case 1:
					n.asCom.icon="ui://Lib/"+GameManager.localdata.GetHeroInfo(1001).icon;				
					break;
				case 2:
					n.asCom.icon="ui://Lib/"+GameManager.localdata.GetHeroInfo(1002).icon;				
					break;
				case 3:
					n.asCom.icon="ui://Lib/"+GameManager.localdata.GetHeroInfo(1003).icon;				
					break;
				}

			}else{
				n.asCom.GetController("c1").selectedIndex=3;
			}

		}

	}
	public override void Show(bool b)
	{
		// A missing component or transform means the panel was never built or was disposed, so it
		// is created again from the country package.
		if(gcom==null||transform==null){
			GComponent com=UIPackage.CreateObject("country","CountryFightDetailPanel").asCom;
			GRoot.inst.AddChild(com);
			Init(com);
			gcom.fairyBatching=true;
			gcom.MakeFullScreen();
			SetControllerState("c1",1);
		}
		base.Show(b);
		if(b){
			UIControlG.GetInstance().addUI(transform.gameObject);
		}else{
			UIControlG.GetInstance().closeUI(transform.gameObject);
			// Hiding disposes the panel, so the whole layout is rebuilt on the next Show.
			Dispose();
		}
	}
}
