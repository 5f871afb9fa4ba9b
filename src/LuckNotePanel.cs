/*
 * Shows a note panel whose two buttons both close it. Only the lower button is in the TV
 * navigation table; CloseBtn is the back button. Closing runs closeAct, which releases the UI and
 * disposes the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
public class LuckNotePanel: GPanelBase{
	private static LuckNotePanel _instance;
	public static LuckNotePanel GetInstance(){
		if(_instance==null){
			_instance = new LuckNotePanel();
		}
		return _instance;
	}
	public override void Init(FairyGUI.GComponent c){
		base.Init(c);
		ControlUITVG control=c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject closeObj=c.GetChild("CloseBtn");
		closeObj.onClick.Add(Close);
		control.backBtn=UIManager.GetInstance().AddTvBtnG(closeObj);
		GObject closeBtnObj=c.GetChild("button");
		closeBtnObj.onClick.Add(Close);
		List<TVBtnG> buttonslist=new List<TVBtnG>();
		buttonslist.Add(UIManager.GetInstance().AddTvBtnG(closeBtnObj));
		control.refreshButtonsTable(buttonslist,1,1,0,0,0);
	}
	public override void Show(bool b)
	{
		if(gcom==null||transform==null){
			GComponent com=UIPackage.CreateObject("luckdraw","LuckNotePanel").asCom;
			GRoot.inst.AddChild(com);
			Init(com);
			gcom.fairyBatching=true;
			gcom.MakeFullScreen();
			// Closing goes through closeAct, so Show(b) itself only registers the panel when b is
			// true.
			closeAct=()=>{
				UIControlG.GetInstance().closeUI(transform.gameObject);
				Dispose();
			};
		}
		base.Show(b);
		if(b){
			UIControlG.GetInstance().addUI(transform.gameObject);
		}
	}
}
