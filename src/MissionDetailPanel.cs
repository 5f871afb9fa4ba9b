/*
 * Lets the player staff a country mission and send it. Open copies the given mission save into a
 * working copy along with a confirm callback. RefreshUi shows the mission info, four hero slots,
 * the success rate and the rewards from that copy. Hero changes go through ChooseHeroPanel or
 * DirChoosePanel and refresh the view. Confirming passes the copy, with its start time set, to the
 * callback once and then clears it. Unfinished guide steps reopen the country guide when this
 * panel opens or closes.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using System;
public class MissionDetailPanel: GPanelBase{
	private System.Action<CountryMissionSave> onSureAct;
	private CountryMissionSave missionsave;
	/// <summary>
	/// The mission passed to Open is kept unchanged. Edits go to missionsave, which only reaches
	/// the caller through onSureAct.
	/// </summary>
	private CountryMissionSave infacemissionsave;
	public GObject nametext;
	public GObject destext;
	public GObject timetext;
	public GObject successtext;
	public GObject sureBtn;
	public GObject rewardListObj;
	public GObject rewardListBaseObj;
	public GObject conditiontext;
	public GObject fightpowertext;
	private static MissionDetailPanel _instance;
	public List<HeroIcon> heroiconlist=new List<HeroIcon>();
	List<RewardItem> rewardlistBase=new List<RewardItem>();
	List<RewardItem> rewardlist=new List<RewardItem>();
	public static MissionDetailPanel GetInstance(){
		if(_instance==null){
			_instance = new MissionDetailPanel();
		}
		return _instance;
	}
	public override void Init(FairyGUI.GComponent c){
		base.Init(c);
		ControlUITVG control=c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject closeObj=c.GetChild("CloseBtn");
		closeObj.onClick.Add(onCancel);
		control.backBtn=UIManager.GetInstance().AddTvBtnG(closeObj);

		sureBtn=c.GetChild("scaler").asCom.GetChild("SureBtn");
		nametext=c.GetChild("scaler").asCom.GetChild("nametext");
		destext=c.GetChild("scaler").asCom.GetChild("destext");
		timetext=c.GetChild("scaler").asCom.GetChild("timetext");
		conditiontext=c.GetChild("scaler").asCom.GetChild("conditiontext");
		fightpowertext=c.GetChild("scaler").asCom.GetChild("fightpowertext");
		successtext=c.GetChild("scaler").asCom.GetChild("successtext");
		rewardListObj=c.GetChild("scaler").asCom.GetChild("rewardList");
		rewardListBaseObj=c.GetChild("scaler").asCom.GetChild("rewardListBase");
		rewardListObj.asList.foldInvisibleItems = true;
		// Init runs on each rebuild, so the icon and reward wrappers are cleared first.
		heroiconlist.Clear();
		for(int d=0;d<4;d++){
			HeroIcon heroicon=new HeroIcon();
			heroicon.Index=d+1;
			heroicon.Init(c.GetChild("scaler").asCom.GetChild("heroicon"+(d+1)).asCom);
			heroiconlist.Add(heroicon);
		}
		rewardlist.Clear();
		for(int h=0;h<rewardListObj.asList.GetChildren().Length;h++){
			RewardItem ri=new RewardItem();
			ri.Init(rewardListObj.asList.GetChildAt(h).asCom);
			rewardlist.Add(ri);
		}
		rewardlistBase.Clear();
		for(int h=0;h<rewardListBaseObj.asList.GetChildren().Length;h++){
			RewardItem ri=new RewardItem();
			ri.Init(rewardListBaseObj.asList.GetChildAt(h).asCom);
			rewardlistBase.Add(ri);
		}
		sureBtn.onClick.Add(onSureBtn);
		List<TVBtnG> buttonslist=new List<TVBtnG>();
		for(int i=0;i<heroiconlist.Count;i++){
			buttonslist.Add(heroiconlist[i].tvbtnG);
		}
		buttonslist.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
		UIManager.GetInstance().AddTvBtnG(sureBtn).noAniFlag=true;
		control.refreshButtonsTable(buttonslist,buttonslist.Count,buttonslist.Count,0,0,0);

	}
	void onCancel(){
		Close();
	}
	void onSureBtn(){
		// An unqualified team only gets a notice naming the condition. A qualified one starts at
		// once when the success rate is 100, and otherwise after the player confirms a warning.
		if(missionsave.GetQualified()){
			if(onSureAct!=null){
				if(missionsave.GetSuccessRate()==100){

					StartMission();
				}else{
					NoticePanel.GetInstance().Refresh("战力未达到目标要求，有可能任务失败，是否继续?",true,StartMission);
				}

			}
		}else{
			NoticePanel.GetInstance().Refresh("需要"+missionsave.GetInfo().GetConditionDes()+".",false,null);
		}
	}
	void StartMission()
	{
		AudioManager.GetInstance().PlaySound("ui/getNeeded");
		Close();
		missionsave.beginTime=DateTime.Now;
		onSureAct(missionsave);
		// Clearing the callback keeps a second confirmation from sending the same mission twice.
		onSureAct=null;
	}
	public void guideSend(){
		Close();
		AudioManager.GetInstance().PlaySound("ui/getNeeded");
		if(onSureAct!=null){
			Debug.Log("guideSend Now:"+DateTime.Now);
			Debug.Log("guideSend beginTime:"+DateTime.Now.AddSeconds(missionsave.GetInfo().needTime*60-10));
			// Backdates the start by needTime minutes minus 10 seconds, so the guided mission
			// finishes 10 seconds after sending. For needTime 30, beginTime is now minus 1790
			// seconds.
			missionsave.beginTime=DateTime.Now.AddSeconds(-(missionsave.GetInfo().needTime*60-10));
			onSureAct(missionsave);
			onSureAct=null;
		}
	}
	public void Open(CountryMissionSave _missionsave,System.Action<CountryMissionSave> _onSureAct=null)
	{
		onSureAct=_onSureAct;
		infacemissionsave=_missionsave;
		// The working copy lets slot changes be discarded by closing without confirming.
		missionsave=new CountryMissionSave(infacemissionsave);
		Show(true);
		RefreshUi();
	}

	void RefreshUi()
	{
		CountryMissionInfo info=missionsave.GetInfo();
		nametext.text="[color=#FFFFFF,#FFD500]"+info.name+"[/color]";
		destext.text="任务描述："+info.des;
		// Before the guide is over, a fixed time text replaces the real duration.
		if(GuideCountry.GetInstance().guideOver){
			if(info.needTime>=60){
				// needTime is in minutes. For example, 90 shows as 1 hour and 30 minutes.
				timetext.text=(info.needTime/60)+"小时"+info.needTime%60+"分钟";
			}else{
				timetext.text=info.needTime+"分钟";
			}
		}else{
			timetext.text="任务时间:10秒钟";
		}
		conditiontext.text="任务要求：[color=#FF9C00]"+info.GetConditionDes()+"[/color]";
		int hpower=missionsave.GetHeroListPower();
		int rate=missionsave.GetSuccessRate();
		// Any rate below 100 shows red and a low-rate label. Only 100 turns both lines green.
		if(rate<100){
			fightpowertext.text="推荐战力：[color=#F75659]"+hpower+"[/color]/"+info.fightPower;
			successtext.text="成功率：[color=#F75659]低[/color]";
		}else{
			fightpowertext.text="推荐战力：[color=#00FF00]"+hpower+"[/color]/"+info.fightPower;
			successtext.text="成功率：[color=#00FF00]高[/color]";
		}
		for(int i=0;i<heroiconlist.Count;i++){
			HeroSave save=null;
			if(i<missionsave.heroIdList.Count&&missionsave.heroIdList[i]>0){
				save =GameManager.savedata.GetHeroSave(missionsave.heroIdList[i]);
			}
			HeroIcon heroicon=heroiconlist[i];
			heroicon.Refresh(save);
			// heroicon is declared inside the loop, so each click handler keeps its own slot. An
			// empty slot opens hero selection; a filled one offers change or removal by its
			// 1-based Index.
			heroicon.onclick=()=>{
				if(heroicon.herosave==null){
					ChangeHero(heroicon);
				}else{
					DirChoosePanel.GetInstance().Refresh(()=>{
						ChangeHero(heroicon);
					},()=>{
						missionsave.SetHeroOff(heroicon.Index);
						heroicon.Refresh(null);
						RefreshUi();
					},null,null,heroicon.herosave.id,DirChooseType.HERO);
				}
			};
		}
		// Index 0 is skipped in both the chest swap and the display. The first cell is kept for
		// the experience reward, and later rewards line up with cells 1 and up.
		for(int r=1;r<info.rewardList.Count;r++){
			if(info.rewardList[r].type==RewardType.Chest){
				ChestInfo infoc=GameManager.localdata.GetChestById(info.rewardList[r].id);
				// The same swap as on the special fight panel: a fully owned equipment-piece
				// quality becomes chest 1, 2 or 3. It edits the mission info's reward list
				// directly.
				if(infoc.chestType==ChestType.EquipPiece&&GameManager.savedata.HasAllEquipByQuality(infoc.quality)){
					Debug.Log("全满了 换成铜钱宝箱");
					switch(infoc.quality){
					case Quality.Blue:
						info.rewardList[r].id=1;
						break;
					case Quality.Purple:
						info.rewardList[r].id=2;
						break;
					case Quality.Orange:
						info.rewardList[r].id=3;
						break;
					default:
						break;
					}
				}
			}
		}
		for(int a=1;a<rewardlist.Count;a++){
			if(a<info.rewardList.Count)
			{
				rewardlist[a].Refresh(info.rewardList[a],2);
				rewardlist[a].gcom.visible=true;
			}else{
				rewardlist[a].gcom.visible=false;
			}
		}
		// Cell 0 of each list always shows experience: rewardExp on success and failExp in the
		// base list.
		rewardlist[0].Refresh(new Reward(RewardType.Exp,0,info.rewardExp),2);
		rewardlistBase[0].Refresh(new Reward(RewardType.Exp,0,info.failExp),2);
	}
	void ChangeHero(HeroIcon heroChoose){
		// The selection panel receives the working copy, and the chosen hero goes into the clicked
		// slot's Index before the view is redrawn.
		ChooseHeroPanel.GetInstance().RefreshByMissionSend(
			(int selectid)=>{
				missionsave.SetHeroId(heroChoose.Index,selectid);
				heroChoose.Refresh(GameManager.savedata.GetHeroSave(selectid));
				RefreshUi();
			}
			,missionsave);
	}
	public override void Show(bool b)
	{
		if(gcom==null||transform==null){
			GComponent com=UIPackage.CreateObject("country","MissionDetailPanel").asCom;
			GRoot.inst.AddChild(com);
			Init(com);
			gcom.fairyBatching=true;
			gcom.MakeFullScreen();
			// Closing releases the UI, reopens the country guide if it is unfinished, and then
			// disposes the panel.
			closeAct=()=>{
				UIControlG.GetInstance().closeUI(transform.gameObject);
				if(!GuideCountry.GetInstance().guideOver){
					GuideCountry.GetInstance().Show(true);
				}
				Dispose();
			};
			openAct=()=>{
				if(!GuideCountry.GetInstance().guideOver){
					GuideCountry.GetInstance().Show(true);
				}
			};
		}
		base.Show(b);
		if(b){
			// The mission list is hidden while this detail panel is open.
			MissionPanel.GetInstance().gcom.visible=false;
			UIControlG.GetInstance().addUI(transform.gameObject);
		}
	}

}
