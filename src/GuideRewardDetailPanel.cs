/*
 * Shows the reward preview reached during the guide. Nine reward cells are filled from three
 * preset lists, three cells per list. Its single button closes the panel and moves on to the
 * guided country fight. The panel is built on first Show and disposed when hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using System;
public class GuideRewardDetailPanel: GPanelBase{
	private static GuideRewardDetailPanel _instance;
	public static GuideRewardDetailPanel GetInstance(){
		if(_instance==null){
			_instance = new GuideRewardDetailPanel();
		}
		return _instance;
	}

	public override void Init(FairyGUI.GComponent c){
		base.Init(c);
		ControlUITVG control=c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject splitBtn=c.GetChild("button");
		splitBtn.onClick.Add(GoOnGuide);
		List<TVBtnG> buttonslist=new List<TVBtnG>();
		buttonslist.Add(UIManager.GetInstance().AddTvBtnG(splitBtn));
		control.refreshButtonsTable(buttonslist,1,1,0,0,0);

		// Cells reward1-3 use countryBoxRewardList[0], reward4-6 use [1] and reward7-9 use [2]. A
		// list shorter than three hides the spare cells, and all three lists must exist.
		for(int r=0;r<3;r++){
			RewardItem ri=new RewardItem();
			ri.Init(gcom.GetChild("reward"+(r+1)).asCom);
			if(r<GameManager.localdata.countryBoxRewardList[0].Count){			
				ri.Refresh(GameManager.localdata.countryBoxRewardList[0][r],2);
			}else{
				ri.gcom.visible=false;
			}
		}

		for(int r=0;r<3;r++){
			RewardItem ri=new RewardItem();
			ri.Init(gcom.GetChild("reward"+(r+4)).asCom);
			if(r<GameManager.localdata.countryBoxRewardList[1].Count){			
				ri.Refresh(GameManager.localdata.countryBoxRewardList[1][r],2);
			}else{
				ri.gcom.visible=false;
			}
		}
		for(int r=0;r<3;r++){
			RewardItem ri=new RewardItem();
			ri.Init(gcom.GetChild("reward"+(r+7)).asCom);
			if(r<GameManager.localdata.countryBoxRewardList[2].Count){			
				ri.Refresh(GameManager.localdata.countryBoxRewardList[2][r],2);
			}else{
				ri.gcom.visible=false;
			}
		}
	}
	/// <summary>
	/// Closing first lets the guided fight panel take over the UI stack.
	/// </summary>
	void GoOnGuide(){
		Close();
		GuideCountryFight.GetInstance().Show (true);
	}
	public override void Show(bool b)
	{
		if(gcom==null||transform==null){
			GComponent com=UIPackage.CreateObject("guide","GuideRewardDetailPanel").asCom;
			GRoot.inst.AddChild(com);
			Init(com);
			gcom.fairyBatching=true;
			gcom.MakeFullScreen();
		}
		base.Show(b);
		if(b){
			// This clears the guide-control flag each time the preview opens.
			UIControlG.IsOnGuideControl=false;
			UIControlG.GetInstance().addUI(transform.gameObject);
		}else{
			UIControlG.GetInstance().closeUI(transform.gameObject);
			Dispose();
		}
	}
}
